/*
 * Builds Unity object hierarchies from named recipes. Each recipe is a delegate registered under a
 * string with Define, usually from methods tagged GOTreeInit that Init finds by reflection. Build
 * looks up a recipe, resets the shared static state, and runs the delegate. The delegate calls
 * helpers such as Base, SkinnedAttachment, Anchor and TransformColor1 to load a prefab and record
 * settings on the temporary FGOTreeInstance. Material, texture and color changes are only queued
 * while the recipe runs; Build applies them afterwards, then chooses and starts an animation. All
 * working state is static and reset on each call, so builds must run one at a time and the helpers
 * only make sense while a recipe runs inside Build.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class FGOTreeManager
{
	/// <summary>
	/// When true, Anchor, CanonicalSize, AnimDef and the TransformColor helpers return without
	/// doing anything. Build sets it to false before running a recipe and again when it finishes.
	/// </summary>
	public static bool mAttachmentPhase = false;
	/// <summary>
	/// Recipe registry keyed by name. Define keeps the first entry for a name and rejects later
	/// ones.
	/// </summary>
	public static Dictionary<string, FGOTreeBuilder> mBuilders = new Dictionary<string, FGOTreeBuilder>();
	/// <summary>
	/// The instance being filled by the running recipe. Build sets it before the delegate runs and
	/// sets it back to null at the end, so helpers called outside Build dereference null.
	/// </summary>
	public static FGOTreeInstance mTempTreeInstance = null;
	/// <summary>
	/// World position given to Build. Base places the cloned prefab, or the mirror holder, there.
	/// </summary>
	public static Vector3 mPosition = default(Vector3);
	/// <summary>
	/// Name of the skinned mesh found by Base. SkinnedAttachment falls back to it when given no
	/// mesh name. It is cleared at the start and end of every Build.
	/// </summary>
	public static string mDefaultMeshName = null;
	/// <summary>
	/// Reset to null at the start and end of every Build.
	/// </summary>
	public static string mBaseSlotName = null;
	/// <summary>
	/// Item passed to Build, read by IsLeftFacing and by the PlayerColor names in
	/// GetColorByNameOrHex. It is null between builds.
	/// </summary>
	public static FGOTreeItemInterface mTempItem = null;
	/// <summary>
	/// Edits queued by the recipe and applied in Build after it returns: materials first, then
	/// textures, then colors. Each list is cleared after it has been applied.
	/// </summary>
	public static List<FReplaceTextureEntry> mTempReplaceTextures = new List<FReplaceTextureEntry>();
	public static List<FReplaceMaterialEntry> mTempReplaceMaterials = new List<FReplaceMaterialEntry>();
	public static List<FTransformColorEntry> mTempTransformColors = new List<FTransformColorEntry>();
	/// <summary>
	/// Cleared at the end of every Build that gets past the recipe.
	/// </summary>
	public static Dictionary<GameObject, string> mSlotPerGameObject = new Dictionary<GameObject, string>();
	/// <summary>
	/// Runs every static method of this class that carries the GOTreeInit attribute, with no
	/// arguments, so each such method registers its recipes through Define. Reflection promises no
	/// order, so no init method should depend on another having run first. Calling Init twice makes
	/// every Define report a duplicate.
	/// </summary>
	public static void Init()
	{
		// Both public and non-public static methods are scanned, so a private init method is found
		// too.
		MethodInfo[] methodInfos = typeof(FGOTreeManager).GetMethods (BindingFlags.Static|BindingFlags.Public|BindingFlags.NonPublic);
		foreach(MethodInfo methodInfo in methodInfos)
		{
			// With inherit set to false, only an attribute declared directly on the method counts.
			object[] attrs = methodInfo.GetCustomAttributes(typeof(GOTreeInit), 
			                                               false);
			
			if (attrs.Length > 0)
			{
				// The target is null because the methods are static. A tagged method that takes
				// parameters would make Invoke throw.
				methodInfo.Invoke(null, null);
			}
		}
	}
	/// <summary>
	/// Registers a recipe under a name. A second Define for the same name logs an error and leaves
	/// the first delegate in place, so the first registration wins.
	/// </summary>
	public static void Define(string name, FGOTreeBuilder.BuildMethodDelegate buildMethod)
	{
		if(mBuilders.Get(name) != null)
		{
			FLog.UnityError("duplicate GOTree define, ignoring: "+name, null);
			return;
		}
		
		mBuilders.Add(name, new FGOTreeBuilder(buildMethod));
	}
	/// <summary>
	/// Returns the registered builder, or null. An unknown name also raises an FAssert failure, and
	/// the named Build overload then logs and returns null.
	/// </summary>
	public static FGOTreeBuilder GetBuilder(string name)
	{
		FGOTreeBuilder builder = mBuilders.Get(name);
		if(builder == null)
		{
			FAssert.Fail("Could not finder GOTree builder: "+name);
		}
		return builder;
	}
	/// <summary>
	/// Reports whether the item being built faces left, or false when no item is set, as between
	/// builds. The Centurion recipe passes this to Base to mirror the model.
	/// </summary>
	public static bool IsLeftFacing()
	{
		if(mTempItem == null)
		{
			return false;
		}
		return mTempItem.IsLeftFacing;
	}
	/// <summary>
	/// Loads the prefab at name, clones it and makes it the instance's base. With mirrorX, the
	/// clone goes under a new empty holder at mPosition with its x scale negated, so Base is the
	/// holder and NonHolderBase is the flipped clone. Otherwise both refer to the same clone placed
	/// at mPosition. If attachToMeshName matches a SkinnedMeshRenderer in the prefab, that
	/// renderer's name becomes mDefaultMeshName. A prefab that fails to load throws, and Build
	/// turns that into a null result.
	/// </summary>
	public static GameObject Base(string name, bool mirrorX = false, string attachToMeshName = null)
	{		
		// Kept on the instance so Attachment can use the prefab asset after the clone exists.
		mTempTreeInstance.BasePrefab = FUtil.LoadPrefab(name) as GameObject;
		if(mTempTreeInstance.BasePrefab == null)
		{
			FAssert.Fail("Could not load prefab named '"+name+"'");
			System.Exception e = new System.Exception("Can't build GOTree with missing prefab: "+name);
			// Throwing stops the recipe here, so no later helper runs against a null Base.
			throw e;
		}
		
		if(mirrorX)
		{
			mTempTreeInstance.Base = new GameObject();
			mTempTreeInstance.Base.transform.position = mPosition;
			
			// Cloned at the origin because its world position comes from the holder. After
			// parenting, localPosition is set to zero below.
			GameObject child = mTempTreeInstance.BasePrefab.Clone(Vector3.zero) as GameObject;
			child.transform.parent = mTempTreeInstance.Base.transform;
			
			// The holder is named after the clone with " holder" appended.
			mTempTreeInstance.Base.name = child.name+" holder";
			
			mTempTreeInstance.NonHolderBase = child;
			
			// we must mirror x axis
			Vector3 oldScale = child.transform.localScale;
			// Example: a prefab scale of (1, 1, 1) becomes (-1, 1, 1). Build later checks this
			// negative x to flip box colliders.
			child.transform.localScale = new Vector3(-oldScale.x, oldScale.y, oldScale.z);
			child.transform.localPosition = Vector3.zero;
		}
		else
		{
			mTempTreeInstance.Base = mTempTreeInstance.BasePrefab.Clone(mPosition) as GameObject;
			mTempTreeInstance.NonHolderBase = mTempTreeInstance.Base;
		}
		
		// The search runs on the prefab asset, not the clone, and only the renderer's name is
		// kept. A later SkinnedAttachment looks that name up again on the clone.
		SkinnedMeshRenderer attachToMesh = mTempTreeInstance.BasePrefab.
			GetComponentInChildrenWithInactive<SkinnedMeshRenderer>(attachToMeshName);
		if(attachToMesh != null)
		{
			mDefaultMeshName = attachToMesh.name;
		}
		
		return mTempTreeInstance.Base;
	}
	/// <summary>
	/// Queues a texture swap rooted at the current Base. Build applies it after the recipe returns,
	/// so its position among the other helper calls does not matter. If Base is still null, the
	/// stored root is null and Build searches from NonHolderBase instead.
	/// </summary>
	public static void ReplaceTexture(string oldTexture, string newTexture)
	{
        GameObject root = mTempTreeInstance.Base;
		mTempReplaceTextures.Add(new FReplaceTextureEntry(root, oldTexture, newTexture, string.Empty));
	}
	/// <summary>
	/// Queues a material swap in the same way as ReplaceTexture. Build applies all material swaps
	/// before any texture swap.
	/// </summary>
	public static void ReplaceMaterial(string oldMaterial, string newMaterial)
	{
        GameObject root = mTempTreeInstance.Base;
		mTempReplaceMaterials.Add(new FReplaceMaterialEntry(root, oldMaterial, newMaterial, string.Empty));
	}

	/// <summary>
	/// Adds a named attachment at a named attach point on NonHolderBase. On a mirrored build it
	/// therefore goes under the flipped clone rather than the holder.
	/// </summary>
	public static GameObject Attachment(string attachPointName, string attachmentName)
	{
		return mTempTreeInstance.NonHolderBase.AddAttachment(attachPointName, attachmentName, 
		                                                     mTempTreeInstance.BasePrefab, false);
	}
	/// <summary>
	/// Loads attachmentName as the whole base through Base, unmirrored and with no mesh name, so
	/// mDefaultMeshName stays null for that build. Every recipe in InitParts, and the
	/// CenturionSword recipe, starts here.
	/// </summary>
	public static GameObject SkinnedAttachmentOrBase(string attachmentName, string attachToMeshName = null)
	{
		return Base(attachmentName, false, null);
	}
	/// <summary>
	/// Adds a skinned attachment to NonHolderBase, bound to attachToMeshName or, when that is null,
	/// to mDefaultMeshName from Base, and then tags it. On success, the first tag is also recorded
	/// as a slot mapped to the mesh name in FSlotBoneNames on NonHolderBase. For example, the
	/// Centurion shield call maps "Shield" to "Glad_Soldier". A missing attachment raises an assert
	/// failure and returns null without tagging.
	/// </summary>
	public static GameObject SkinnedAttachment(string attachmentName, string attachToMeshName, params string[] tags)
	{
		if(attachToMeshName == null)
		{
			attachToMeshName = mDefaultMeshName;
		}
		// Added to NonHolderBase, which is the flipped clone on a mirrored build.
		GameObject attachment = mTempTreeInstance.NonHolderBase.AddSkinnedAttachment(attachmentName, attachToMeshName);
		if(attachment == null)
		{
			FAssert.Fail("Can't find attachment: "+attachmentName);
			return null;
		}
		if(tags != null)
		{
			for(int i = 0; i < tags.Length; i++)
			{
				attachment.AddSkinnedAttachmentTag(tags[i]);
			}
			
			// Only the first tag is mapped, and only when a mesh name is available and at least
			// one tag was given.
			if(attachToMeshName.Valid() && tags.Length > 0)
			{
				string tag = tags[0];
				FSlotBoneNames slotBoneNames = mTempTreeInstance.NonHolderBase.GetOrCreateComponent<FSlotBoneNames>();
				if(slotBoneNames != null)
				{
					slotBoneNames.AddSlotMeshName(tag, attachToMeshName);
				}
			}
		}
		return attachment;
	}
	/// <summary>
	/// Records a slot and its bone names in FSlotBoneNames on Base, which is the holder when Base
	/// mirrored. It always returns null, so recipes call it only for its side effect.
	/// </summary>
	public static GameObject SlotBoneNames(string slotName, params string[] boneNameList)
	{
		
		FSlotBoneNames slotBoneNames = mTempTreeInstance.Base.GetOrCreateComponent<FSlotBoneNames>();
		if(slotBoneNames != null)
		{
			slotBoneNames.AddSlotInfo(slotName, boneNameList);
		}

		return null;
	}
	/// <summary>
	/// Stores the negated point as the instance's anchor offset. For example, Anchor(-0.2, 2.8,
	/// 0.17) stores (0.2, -2.8, -0.17), and adding the two gives zero.
	/// </summary>
	public static void Anchor(float x, float y, float z)
	{
		if(mAttachmentPhase)
		{
			return;
		}
		
		mTempTreeInstance.AnchorOffset = new Vector3(-x, -y, -z);
	}
	/// <summary>
	/// Stores the given size unchanged on the instance. The call is ignored while mAttachmentPhase
	/// is set.
	/// </summary>
	public static void CanonicalSize(float x, float y, float z)
	{
		if(mAttachmentPhase)
		{
			return;
		}
		
		mTempTreeInstance.CanonicalSize = new Vector3(x, y, z);
	}
    /// <summary>
    /// Queues a color for index 1, which Build maps to the _Xform1 material property. A null root
    /// means the whole NonHolderBase hierarchy when Build applies it.
    /// </summary>
    public static void TransformColor1(Color color, GameObject root = null)
    {
        if (mAttachmentPhase)
        {
            return;
        }

        mTempTransformColors.Add(new FTransformColorEntry(1, color, root));
    }
    /// <summary>
    /// Same as TransformColor1, but for index 2 and the _Xform2 property.
    /// </summary>
    public static void TransformColor2(Color color, GameObject root = null)
    {
        if (mAttachmentPhase)
        {
            return;
        }

        mTempTransformColors.Add(new FTransformColorEntry(2, color, root));
    }
    /// <summary>
    /// Same as TransformColor1, but for index 3 and the _Xform3 property.
    /// </summary>
    public static void TransformColor3(Color color, GameObject root = null)
    {
        if (mAttachmentPhase)
        {
            return;
        }

        mTempTransformColors.Add(new FTransformColorEntry(3, color, root));
    }
    /// <summary>
    /// Resolves a color name or hex string through GetColorByNameOrHex, then queues it like the
    /// Color overload. The flag is checked here as well, so no name is resolved when the call would
    /// be ignored anyway.
    /// </summary>
    public static void TransformColor1(string hexColor, GameObject root = null)
    {
        if (mAttachmentPhase)
        {
            return;
        }
		
		TransformColor1(GetColorByNameOrHex(hexColor), root);
    }
    public static void TransformColor2(string hexColor, GameObject root = null)
    {
        if (mAttachmentPhase)
        {
            return;
        }
		
		TransformColor2(GetColorByNameOrHex(hexColor), root);
    }
    public static void TransformColor3(string hexColor, GameObject root = null)
    {
        if (mAttachmentPhase)
        {
            return;
        }
		
		TransformColor3(GetColorByNameOrHex(hexColor), root);
    }
	/// <summary>
	/// "PlayerColor" and "PlayerColorB" read the two colors of the item being built, falling back
	/// to white when Build has no item. Any other string is parsed by FUtil.ColorFromHex. The match
	/// is exact and case-sensitive.
	/// </summary>
	public static Color GetColorByNameOrHex(string str)
	{
		if(str == "PlayerColor")
		{
			if(mTempItem != null)
			{
				return mTempItem.PlayerColor;
			}
			// White is the fallback, so a recipe that uses PlayerColor still builds without an
			// item.
			return Color.white;
		}
		else if(str == "PlayerColorB")
		{
			if(mTempItem != null)
			{
				return mTempItem.PlayerColorB;
			}
			return Color.white;
		}
		else
		{
			return FUtil.ColorFromHex(str);
		}
	}
    /// <summary>
    /// Looks up the named animation definition and stores it on the instance. Build only plays an
    /// animation when this has been set.
    /// </summary>
    public static void AnimDef(string animDefName)
    {
        if (mAttachmentPhase)
        {
            return;
        }

        mTempTreeInstance.AnimDef = FAnimDefManager.GetAnimDef(animDefName);
    }
	/// <summary>
	/// Multiplies the current scale of Base; for example, (1, 1, 1) with 2 becomes (2, 2, 2). On a
	/// mirrored build this scales the holder, so the clone keeps its negated x.
	/// </summary>
	public static void ScaleRelative(float scale)
	{
		GameObject root = mTempTreeInstance.Base;
		Vector3 scaleVec = root.transform.localScale;
		root.transform.localScale = scale*scaleVec;
	}
	/// <summary>
	/// Sets a uniform scale on Base, replacing any previous scale including its sign.
	/// </summary>
	public static void ScaleAbsolute(float scale)
	{
		GameObject root = mTempTreeInstance.Base;
		root.transform.localScale = new Vector3(scale, scale, scale);
	}
	/// <summary>
	/// Looks up a recipe by name and builds it. An unknown name logs an error and returns null
	/// instead of building.
	/// </summary>
	public static FGOTreeInstance Build(string name, FGOTreeItemInterface item, FRandom random, Vector3 position = default(Vector3), int playAnimType = 0, float startAnimTimeNormalized = 0.0f)
	{
		FGOTreeBuilder builder = GetBuilder(name);
		if(builder == null)
		{
			FLog.UnityError("could not create GOTree: "+name, null);
			return null;
		}
		
		return Build(builder, item, random, position, playAnimType, startAnimTimeNormalized);
	}
	/**
	 * If you are paranoid about typos of strings, 
	 * you can use this version of the Build function instead
	 */
	protected static FGOTreeInstance Build(FGOTreeBuilder builder, FGOTreeItemInterface item, FRandom random, Vector3 position = 
	                                       default(Vector3), int playAnimType = 0, float startAnimTimeNormalized = 0.0f)
	{
		// Runs one recipe and finishes its instance. The shared state is reset first so nothing
		// from an earlier build leaks in. The delegate then runs, and any exception from it is
		// logged and becomes a null result. After a successful recipe, colliders are flipped for
		// mirrored models, the queued material, texture and color edits are applied, and an
		// animation is chosen and started. The statics are cleared at the end, so the returned
		// instance is the only reference to what was built.
		mTempTreeInstance = new FGOTreeInstance();
		mAttachmentPhase = false;
		mDefaultMeshName = null;
		mTempItem = item;
		mPosition = position;
		mBaseSlotName = null;
		try
		{
			// The recipe receives the same item that was just stored in mTempItem.
			builder.BuildMethod(mTempItem);
		}
		catch(Exception e)
		{
			// The exception text is logged as a warning and the caller gets null.
			FLog.UnityWarning("Exception while making GOTree: "+e, null);
			return null;
		}
		// Taken before the statics are cleared below, because mTempTreeInstance is set to null at
		// the end.
		FGOTreeInstance result = mTempTreeInstance;
		
		if(result != null && result.Base != null)
		{
			// A negative x scale means Base mirrored the model, so each BoxCollider's x size is
			// negated to match; for example, (2, 1, 1) becomes (-2, 1, 1). Only active colliders
			// are found, because GetComponentsInChildren is called without the include-inactive
			// flag.
			if(mTempTreeInstance.NonHolderBase.transform.localScale.x < 0.0f)
			{
				BoxCollider[] boxColliders = mTempTreeInstance.NonHolderBase.GetComponentsInChildren<BoxCollider>();
				foreach(BoxCollider boxCollider in boxColliders)
				{
					Vector3 boxColliderScale = boxCollider.size;
					boxColliderScale.x *= -1.0f;
					boxCollider.size = boxColliderScale;
				}
			}
			
			// Runs once on the finished hierarchy, after the recipe has added its attachments.
			FTrailScalerHelper.AddTrailScalerRecursive(mTempTreeInstance.NonHolderBase);
			
			// Captured in a local because the delegate runs at the end of the frame, after
			// mTempTreeInstance has been set to null.
			GameObject baseObj = mTempTreeInstance.NonHolderBase;
			FGameUtil.ExecuteAtEndOfFrame(
				delegate() {
					baseObj.ResetParticleSystemsRecursive(false);
				});
			
			// All material swaps run before any texture swap.
			for(int i = 0; i < mTempReplaceMaterials.Count; i++)
			{
				FReplaceMaterialEntry replaceMaterial = mTempReplaceMaterials[i];
				GameObject searchRoot = replaceMaterial.Root;
				// A null root comes from a ReplaceMaterial call made before Base, and falls back
				// to NonHolderBase.
				if(searchRoot == null)
                {
					searchRoot = mTempTreeInstance.NonHolderBase;
                }
				
				searchRoot.ReplaceMaterialRecursive(replaceMaterial.OldMaterial, replaceMaterial.NewMaterial);
			}
			// Cleared here so the next build starts with an empty queue.
			mTempReplaceMaterials.Clear();

			for(int i = 0; i < mTempReplaceTextures.Count; i++)
			{
				FReplaceTextureEntry replaceTexture = mTempReplaceTextures[i];
				GameObject searchRoot = replaceTexture.Root;
				if(searchRoot == null)
                {
					searchRoot = mTempTreeInstance.NonHolderBase;
                }

				searchRoot.ReplaceTextureRecursive(replaceTexture.OldTexture, replaceTexture.NewTexture);
			}
			mTempReplaceTextures.Clear();
            for (int i = 0; i < mTempTransformColors.Count; i++)
            {
                FTransformColorEntry entry = mTempTransformColors[i];
                string propertyName;
                // Index 1, 2 or 3 selects the shader color property. Any other index is skipped
                // without touching materials.
                switch (entry.TransformIndex)
                {
                    case 1: propertyName = "_Xform1"; break;
                    case 2: propertyName = "_Xform2"; break;
                    case 3: propertyName = "_Xform3"; break;
                    default: continue;
                }

                GameObject target = entry.Root;
                // The string and Color helpers pass a null root by default, which targets the
                // whole NonHolderBase hierarchy.
                if (target == null)
                {
                    target = mTempTreeInstance.NonHolderBase;
                }

                target.SetMaterialColorRecursive(propertyName, entry.TransformColor); 
            }
            mTempTransformColors.Clear();

			if(mTempTreeInstance.AnimDef != null)
			{
                // Checked before playback. If the definition has a Summon animation, the
                // end-of-frame replay below is skipped.
                bool hasSummonAnim = mTempTreeInstance.AnimDef.HasAnim(FAnimDefManager.GetAnimTypeID("Summon"));
				FAnimEntry anim = mTempTreeInstance.AnimDef.SelectForType(playAnimType, random);
				// If no animation matches the requested type, type 0 is tried instead. When
				// playAnimType is already 0 there is nothing else to try, and no animation plays.
				if(anim == null && playAnimType != 0)
				{
					// Uses the same random source as the first selection.
					anim = mTempTreeInstance.AnimDef.SelectForType(0, random);
				}
				if(anim != null)
				{
					// Starts the chosen animation at normal speed from the requested normalized
					// time.
					mTempTreeInstance.NonHolderBase.PlayAnimRecursive(anim.Name, 1.0f, false, startAnimTimeNormalized);
					
					// Sampling applies the current animation state to the hierarchy at once, so it
					// takes the starting pose in this frame.
					Animation[] animations = mTempTreeInstance.NonHolderBase.GetComponentsInChildren<Animation>();
					foreach(Animation animation in animations)
					{
						animation.Sample();
					}

                    if (!hasSummonAnim)
                    {
						// Runs on the FPluginRelay instance because this class is not a
						// MonoBehaviour and cannot start coroutines itself. The coroutine replays
						// the same animation at the end of the frame.
						FPluginRelay.Instance.StartCoroutine(PlayAnimAtEndOfFrame(mTempTreeInstance.NonHolderBase, anim.Name, startAnimTimeNormalized));
                    }
				}
			}
		}
		else
		{
			// Raises an assert failure for a recipe that never created a base.
			FAssert.Fail("No base prefab created!");
		}
		
		// Cleared so that helper calls made outside a build cannot modify the finished instance,
		// and so the item is not kept referenced.
		mTempTreeInstance = null;
		mTempItem = null;
		mDefaultMeshName = null;
		mBaseSlotName = null;
		mAttachmentPhase = false;
		mSlotPerGameObject.Clear();
		return result;
	}
	
	/// <summary>
	/// Waits until the end of the current frame, then starts the animation again from the same
	/// normalized time. The target may have been destroyed in the meantime, which the null check
	/// catches through Unity's overloaded null comparison.
	/// </summary>
	public static IEnumerator PlayAnimAtEndOfFrame(GameObject target, string anim, float startAnimTimeNormalized)
	{
		yield return new WaitForEndOfFrame();

		if(target != null)
		{
			target.PlayAnimRecursive(anim, 1.0f, false, startAnimTimeNormalized);
		}
	}
	#region Building func definitions with reflection



	/// <summary>
	/// Registers the part recipes. Each one loads a single part prefab as the base, then records a
	/// canonical size and an anchor. The two Sword003 recipes also swap the champ_arm_yellow
	/// material.
	/// </summary>
	[GOTreeInit]
	public static void InitParts()
	{			
		// The recipe does not read its item argument, so every build of a part yields the same
		// base, size and anchor.
		Define("ChampionBody001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionBody001", "torso_LP001"); 
			// CanonicalSize and Anchor only write fields on the instance, so their order relative
			// to each other does not matter.
			CanonicalSize(2.7f, 3.9f, 2.4f); 
			Anchor(-0.2f, 2.8f, 0.17f);
		} );
		Define("ChampionBody002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionBody002", "torso_LP001"); 
			CanonicalSize(2.7f, 3.9f, 2.4f); 
			Anchor(-0.2f, 2.8f, 0.17f);
		} );
		Define("ChampionBody003", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionBody003", "torso_LP001"); 
			CanonicalSize(2.7f, 3.9f, 2.4f); 
			Anchor(-0.2f, 2.8f, 0.17f);
		} );
		Define("ChampionBody004", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionBody004", "torso_LP001"); 
			CanonicalSize(2.7f, 3.9f, 2.4f); 
			Anchor(-0.2f, 2.8f, 0.17f);
		} );
		
		Define("ChampionHead001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionHead001", "torso_LP001"); 
			CanonicalSize(1.2f, 1.2f, 1.2f); 
			Anchor(-0.1f, 1.9f, 0.3f);
		} );
		Define("ChampionHead002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionHead002", "torso_LP001"); 
			CanonicalSize(1.2f, 1.2f, 1.2f); 
			Anchor(-0.1f, 2.5f, 0.3f);
		} );
				
		Define("ChampionLegs001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionLegs001", "torso_LP001"); 
			CanonicalSize(3f, 4f, 2.5f); 
			Anchor(0f, 1f, 0.17f);
		} );
				
		Define("ChampionArmRightEmpty", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmRightEmpty", "torso_LP001"); 
			CanonicalSize(1.8f, 2.6f, 1.6f); 
			Anchor(0.5f, 1.3f, 0.17f);
		} );
		Define("ChampionArmLeftEmpty", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmLeftEmpty", "torso_LP001"); 
			CanonicalSize(1.8f, 2.6f, 1.6f);
			Anchor(-0.5f, 1.3f, 0.17f);
		} );
		
		Define("ChampionArmRightPistol001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmRightPistol001", "torso_LP001"); 
			CanonicalSize(2.58f, 3.75f, 2.3f); 
			Anchor(1.5f, 1.8f, 0.00f); 
		});
		Define("ChampionArmLeftPistol001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmLeftPistol001", "torso_LP001"); 
			CanonicalSize(2.58f, 3.75f, 2.3f); 
			Anchor(-1.25f, 1.8f, 0.00f); 
		});
		
		Define("ChampionArmRightRifle001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmRightRifle001", "torso_LP001"); 
			CanonicalSize(1.8f, 2.6f, 1.6f); 
			Anchor(1.8f, 1.2f, 0.27f); 
		});
		Define("ChampionArmRightRifle002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmRightRifle002", "torso_LP001"); 
			CanonicalSize(1.8f, 2.6f, 1.6f); 
			Anchor(1.8f, 1.6f, 0.27f); 
		});
		Define("ChampionArmRightRifle003", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmRightRifle003", "torso_LP001"); 
			CanonicalSize(1.8f, 2.6f, 1.6f); 
			Anchor(2.0f, 1.5f, 0.27f); 
		});
		Define("ChampionArmRightRifle004", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmRightRifle004", "torso_LP001"); 
			CanonicalSize(1.8f, 2.6f, 1.6f); 
			Anchor(2.0f, 1.2f, 0.27f); 
		});
		
		
		Define("ChampionArmRightMinigun001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmRightMinigun001", "torso_LP001"); 
			CanonicalSize(3.5f, 4.5f, 3.25f); 
			Anchor(2.2f, 1.5f, 0.27f); 
		});
		Define("ChampionArmRightBeamCannon001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmRightBeamCannon001", "torso_LP001");
			CanonicalSize(3.5f, 4.5f, 3.25f); 
			Anchor(2.2f, 1.5f, 0.17f); 
		});
		
		Define("ChampionArmRightSword001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmRightSword001", "torso_LP001"); 
			CanonicalSize(3f, 4.3f, 2.64f); 
			Anchor(-1.8f, 4.20f, 5.5f); 
		});
		Define("ChampionArmLeftSword001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmLeftSword001", "torso_LP001"); 
			CanonicalSize(3f, 4.3f, 2.64f); 
			Anchor(-4.3f, 4.0f, 5.5f);
		});
		
		Define("ChampionArmRightSword002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmRightSword002", "torso_LP001"); 
			CanonicalSize(3f, 4.3f, 2.64f); 
			Anchor(-1.6f, 3.70f, 5.5f); 
		});
		Define("ChampionArmLeftSword002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmLeftSword002", "torso_LP001"); 
			CanonicalSize(3f, 4.3f, 2.64f); 
			Anchor(-4.3f, 3.7f, 5.5f);
		});
		
		Define("ChampionArmRightSword003", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmRightSword003", "torso_LP001"); 
			// ReplaceMaterial runs after SkinnedAttachmentOrBase, so its root is the loaded base.
			// The swap itself happens only after the recipe ends.
			ReplaceMaterial("champ_arm_yellow", "Prefabs/BuilderChampion/ChampArms.Arms001.Standard.Thefian");
			CanonicalSize(3f, 4.3f, 2.64f); 
			Anchor(0.5f, 2.7f, 2.0f); 
		});
		Define("ChampionArmLeftSword003", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmLeftSword003", "torso_LP001"); 
			ReplaceMaterial("champ_arm_yellow", "Prefabs/BuilderChampion/ChampArms.Arms001.Standard.Thefian");
			CanonicalSize(3f, 4.3f, 2.64f); 
			Anchor(-2.4f, 2.8f, 2.0f); 
		});
		
		Define("ChampionArmRightSword004", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmRightSword004", "torso_LP001"); 
			CanonicalSize(3f, 4.3f, 2.64f); 
			Anchor(0.3f, 2.8f, 2.0f); 
		});
		Define("ChampionArmLeftSword004", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmLeftSword004", "torso_LP001"); 
			CanonicalSize(3f, 4.3f, 2.64f); 
			Anchor(-2.5f, 2.8f, 2.0f); 
		});
		
		Define("ChampionArmRightSword005", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmRightSword005", "torso_LP001"); 
			CanonicalSize(3f, 4.3f, 2.64f); 
			Anchor(0.3f, 2.8f, 2.0f); 
		});
		Define("ChampionArmLeftSword005", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmLeftSword005", "torso_LP001"); 
			CanonicalSize(3f, 4.3f, 2.64f); 
			Anchor(-2.5f, 2.8f, 2.0f); 
		});
		
		Define("ChampionArmRightSword006", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmRightSword006", "torso_LP001"); 
			CanonicalSize(3f, 4.3f, 2.64f); 
			Anchor(0.3f, 2.8f, 2.0f); 
		});
		Define("ChampionArmLeftSword006", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmLeftSword006", "torso_LP001"); 
			CanonicalSize(3f, 4.3f, 2.64f); 
			Anchor(-2.5f, 2.8f, 2.0f); 
		});
		
		Define("ChampionArmRightPiston001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmRightPiston001", "torso_LP001"); 
			CanonicalSize(3.75f, 5.35f, 3.34f); 
			Anchor(1f, 2.75f, 0.0f); 
		});
		Define("ChampionArmLeftPiston001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmLeftPiston001", "torso_LP001"); 
			CanonicalSize(3.75f, 5.35f, 3.34f); 
			Anchor(-1f, 2.75f, 0.0f); 
		});
		
		Define("ChampionArmRightDrill001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmRightDrill001", "torso_LP001"); 
			CanonicalSize(3.75f, 5.35f, 3.34f); 
			Anchor(1.5f, 2.0f, 0.0f); 
		});
		Define("ChampionArmLeftDrill001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmLeftDrill001", "torso_LP001"); 
			CanonicalSize(3.75f, 5.35f, 3.34f); 
			Anchor(-1.2f, 1.8f, 0.0f); 
		});
		
		// The registered name and the loaded prefab's name differ here. Build finds recipes by the
		// registered name only.
		Define("ChampionArmLeftDeflector001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionArmLeftShield001", "torso_LP001"); 
			CanonicalSize(3.75f, 4.2f, 3.5f); 
			Anchor(-2.0f, 2.0f, 0.17f); 
		});
		
		Define("ChampionBackRightGrenade001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionBackRightGrenade001", "torso_LP001"); 
			CanonicalSize(2.25f, 3.3f, 2f); 
			Anchor(0.1f, 3.4f, 0.17f); 
		});
		Define("ChampionBackLeftGrenade001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionBackLeftGrenade001", "torso_LP001"); 
			CanonicalSize(2.25f, 3.3f, 2f); 
			Anchor(-0.8f, 3.4f, 0.17f); 
		});
		
		Define("ChampionBackRightAmmoBox001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionBackRightAmmoBox001", "torso_LP001"); 
			CanonicalSize(2.75f, 3.3f, 2f); 
			Anchor(0.3f, 3.5f, 0.17f); 
		});
		
		Define("ChampionBackRightMissile001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionBackRightMissile001", "torso_LP001"); 
			CanonicalSize(1.35f, 1.95f, 1.2f); 
			Anchor(0f, 2f, 0.17f); 
		});
		Define("ChampionBackLeftMissile001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionBackLeftMissile001", "torso_LP001"); 
			CanonicalSize(1.35f, 1.95f, 1.2f); 
			Anchor(-0.5f, 2f, 0.17f); 
		});
		
		Define("ChampionBackRightMissile002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionBackRightMissile002", "torso_LP001"); 
			CanonicalSize(1.92f, 2.88f, 1.72f); 
			Anchor(0.25f, 4.30f, 0.17f); 
		});
		Define("ChampionBackLeftMissile002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionBackLeftMissile002", "torso_LP001"); 
			CanonicalSize(1.92f, 2.88f, 1.72f); 
			Anchor(-1.0f, 4.30f, 0.17f); 
		});
		
		Define("ChampionBackRightShield001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionBackRightShield001", "torso_LP001"); 
			CanonicalSize(2.52f, 3.29f, 2.4f); 
			Anchor(0f, 2.5f, 0f); 
		});
		Define("ChampionBackLeftShield001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderChampion/PartChampionBackLeftShield001", "torso_LP001"); 
			CanonicalSize(2.52f, 3.29f, 2.4f); 
			Anchor(-0.7f, 2.5f, 0f); 
		});
		
		
		// The Juggernaut parts follow the same pattern as the Champion parts, with their own
		// prefab folder, sizes and anchors.
		Define("JuggernautBody001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautBody001", "Juggernaut001_Torso001");
			CanonicalSize(4.0f, 5.5f, 3.6f); 
			Anchor(-0.5f, 3.4f, 0.17f);
		});
		Define("JuggernautBody002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautBody002", "Juggernaut001_Torso001");
			CanonicalSize(4.0f, 5.5f, 3.6f); 
			Anchor(-0.5f, 3.4f, 0.17f);
		});
		Define("JuggernautLegs001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautLegs001", "Juggernaut001_Torso001");
			CanonicalSize(3.6f, 5.0f, 3.0f); 
			Anchor(-0.5f, 1.5f, 0.17f);
		});
		Define("JuggernautLegs002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautLegs002", "Juggernaut001_Torso001");
			CanonicalSize(3.6f, 5.0f, 3.0f); 
			Anchor(-0.5f, 1.5f, 0.17f);
		});
		
		Define("JuggernautArmRightEmpty", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmRightEmpty", "Juggernaut001_Torso001");
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(1.5f, 3.3f, 0.17f);
		});
		Define("JuggernautArmLeftEmpty", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmLeftEmpty", "Juggernaut001_Torso001");
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.0f, 3.3f, 0.17f);
		});
		
		
		Define("JuggernautArmRightMinigun001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmRightMinigun001", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(1.4f, 3.3f, 0.17f);
		});
		Define("JuggernautArmLeftMinigun001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmLeftMinigun001", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.25f, 3.3f, 0.17f);
		});
		Define("JuggernautArmRightMinigun002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmRightMinigun002", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(1.4f, 3.3f, 0.17f);
		});
		Define("JuggernautArmLeftMinigun002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmLeftMinigun002", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.25f, 3.3f, 0.17f);
		});
		Define("JuggernautArmRightMinigun003", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmRightMinigun003", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(1.4f, 3.3f, 0.17f);
		});
		Define("JuggernautArmLeftMinigun003", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmLeftMinigun003", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.25f, 3.3f, 0.17f);
		});
		
		Define("JuggernautArmRightPiston001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmRightPiston001", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(1.5f, 3.3f, 0.17f);
		});
		Define("JuggernautArmLeftPiston001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmLeftPiston001", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.0f, 3.3f, 0.17f);
		});
		Define("JuggernautArmRightPiston002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmRightPiston002", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(1.5f, 3.3f, 0.17f);
		});
		Define("JuggernautArmLeftPiston002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmLeftPiston002", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.0f, 3.3f, 0.17f);
		});
		Define("JuggernautArmRightPiston003", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmRightPiston003", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(1.5f, 3.3f, 0.17f);
		});
		Define("JuggernautArmLeftPiston003", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmLeftPiston003", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.0f, 3.3f, 0.17f);
		});
		
		Define("JuggernautArmRightBeamCannon001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmRightBeamCannon001", "Juggernaut001_Torso001");
			CanonicalSize(3.2f, 4.1f, 2.9f); 
			Anchor(1.5f, 3.3f, 0.17f); 
		});
		Define("JuggernautArmLeftBeamCannon001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmLeftBeamCannon001", "Juggernaut001_Torso001");
			CanonicalSize(3.2f, 5.1f, 2.9f); 
			Anchor(-2.0f, 3.3f, 0.17f); 
		});
		Define("JuggernautArmRightBeamCannon002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmRightBeamCannon002", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(1.5f, 3.3f, 0.17f); 
		});
		Define("JuggernautArmLeftBeamCannon002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmLeftBeamCannon002", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.0f, 3.3f, 0.17f); 
		});
		Define("JuggernautArmRightBeamCannon003", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmRightBeamCannon003", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(1.5f, 3.3f, 0.17f); 
		});
		Define("JuggernautArmLeftBeamCannon003", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmLeftBeamCannon003", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.0f, 3.3f, 0.17f); 
		});
		Define("JuggernautArmRightBeamCannon004", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmRightBeamCannon004", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(1.5f, 3.3f, 0.17f); 
		});
		Define("JuggernautArmLeftBeamCannon004", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmLeftBeamCannon004", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.0f, 3.3f, 0.17f); 
		});
		Define("JuggernautArmRightBeamCannon005", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmRightBeamCannon005", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(1.5f, 3.3f, 0.17f); 
		});
		Define("JuggernautArmLeftBeamCannon005", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmLeftBeamCannon005", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.0f, 3.3f, 0.17f); 
		});
		
		Define("JuggernautArmRightFlameThrower001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmRightFlameThrower001", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(1.5f, 3.3f, 0.17f);
		});
		Define("JuggernautArmLeftFlameThrower001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmLeftFlameThrower001", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.0f, 3.3f, 0.17f);
		});
		Define("JuggernautArmRightFlameThrower002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmRightFlameThrower002", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(1.5f, 3.3f, 0.17f);
		});
		Define("JuggernautArmLeftFlameThrower002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmLeftFlameThrower002", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.0f, 3.3f, 0.17f);
		});
		Define("JuggernautArmRightFlameThrower003", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmRightFlameThrower003", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(1.5f, 3.3f, 0.17f);
		});
		Define("JuggernautArmLeftFlameThrower003", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautArmLeftFlameThrower003", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.0f, 3.3f, 0.17f);
		});
		
		Define("JuggernautBackRightMissile001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautBackRightMissile001", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(0f, 4.8f, 0.17f);
		});
		Define("JuggernautBackLeftMissile001", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautBackLeftMissile001", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.0f, 4.8f, 0.17f);
		});
		Define("JuggernautBackRightMissile002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautBackRightMissile002", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(0f, 4.88f, 0.17f);
		});
		Define("JuggernautBackLeftMissile002", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautBackLeftMissile002", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.0f, 4.8f, 0.17f);
		});
		Define("JuggernautBackRightMissile003", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautBackRightMissile003", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(0f, 4.8f, 0.17f);
		});
		Define("JuggernautBackLeftMissile003", delegate (FGOTreeItemInterface item) { 
			SkinnedAttachmentOrBase("Prefabs/BuilderJuggernaut/PartJuggernautBackLeftMissile003", "Juggernaut001_Torso001"); 
			CanonicalSize(3.2f, 4.6f, 2.9f); 
			Anchor(-2.0f, 4.8f, 0.17f);
		});
	}
    /// <summary>
    /// Registers unit recipes that use the item's player colors and slot bone lists.
    /// </summary>
    [GOTreeInit]
    public static void InitUnits()
    {
        // Builds the sword alone as the base prefab. No AnimDef is set, so Build plays no
        // animation for it.
        Define("CenturionSword", delegate (FGOTreeItemInterface item) {
            SkinnedAttachmentOrBase("Prefabs/Units/GladGrunt01Sword01");
			
			TransformColor2("PlayerColor"); //unit color is now used for shield
			TransformColor3("PlayerColorB");//colorB is used for the sword

			// Registers the Sword slot and its two bones on Base.
			SlotBoneNames("Sword", "Bone_Sword01", 
			              "Bone_Sword02");
        } );
		
		// Builds the full unit: the body prefab, mirrored when the item faces left, with shield
		// and sword skinned onto the Glad_Soldier mesh. The Shield and Sword tags also map those
		// slots to that mesh.
		Define("Centurion", delegate (FGOTreeItemInterface item) {
            Base("Prefabs/Units/GladGrunt01Body", IsLeftFacing());
			
			SkinnedAttachment("Prefabs/Units/GladGrunt01Shield01", 
			                  "Glad_Soldier", "Shield");
			SkinnedAttachment("Prefabs/Units/GladGrunt01Sword01", 
			                  "Glad_Soldier", "Sword");
			
			TransformColor2("PlayerColor"); //unit color is now used for shield
			TransformColor3("PlayerColorB");//colorB is used for the sword
			
			SlotBoneNames("Sword", "Bone_Sword01", 
		              "Bone_Sword02");
			// The Shield slot is stored beside the Sword slot in the same FSlotBoneNames component
			// on Base.
			SlotBoneNames("Shield", "Bone_Shield01", 
			              "Bone_Shield02");
			
			// Set last, but the order does not matter, because Build reads AnimDef only after the
			// recipe returns and then selects an animation of the requested type from it.
			AnimDef("Centurion");
        } );
    }
	#endregion
}
