using UnityEngine;
using System.Linq;

/// <summary>
/// FVisObject is the base class for visual objects. These are lazy objects that re created
/// by clients locally from abstract data.
/// </summary>
public class FVisObject : IDelayedDispose, IAnimTagResponder, FGOTreeItemInterface
{
    /// <summary>
    /// Creates an empty visual object.
    /// </summary>
    public FVisObject()
    {
    }

    /// <summary>
    /// Creates a visual object wrapping the given game object.
    /// </summary>
    /// <param name="go">Game object.</param>
    public FVisObject(GameObject go)
    {
        GO = go;
    }

    /// <summary>
    /// Gets or sets the unity game object.
    /// </summary>
    /// <value>The go.</value>
    public GameObject GO { get; set; }

    /// <summary>
    /// Gets or sets the anim speed.
    /// </summary>
    /// <value>The anim speed.</value>
    public float AnimSpeed { get; protected set; }

    /// <summary>
    /// Gets or sets the anim def.
    /// </summary>
    /// <value>The anim def.</value>
    public FAnimDef AnimDef { get; protected set; }

    /// <summary>
    /// Overrides the anim def.
    /// </summary>
    /// <param name="animDef">Anim def.</param>
    public void OverrideAnimDef(FAnimDef animDef)
    {
        AnimDef = animDef;
    }

    /// <summary>
    /// Holds the positional value, even after our GO is destroyed
    /// </summary>
    private Vector3 mPositionCache = Vector3.zero;

    /// <summary>
    /// Gets the position.
    /// </summary>
    /// <value>The position.</value>
    public Vector3 Position
    {
        get
        {
            if (GO == null)
            {
                return this.mPositionCache;
            }

            return GO.transform.position;
        }

        set
        {
            if (GO == null)
            {
                return;
            }

            GO.transform.position = value;
            this.mPositionCache = value;
        }
    }

    /// <summary>
    /// Gets the center of the action
    /// </summary>
    /// <value>The center.</value>
    public Vector3 Center
    {
        get
        {
            if (GO == null)
            {
                return this.mPositionCache;
            }

            GameObject center = GO.FindFirstRecursive("VisualCenter");
 
            if (center != null)
            {
                return center.transform.position;
            }

            GameObject pelvis = GO.FindFirstRecursive("Bone_Pelvis");
            if(pelvis != null)
            {
                return pelvis.transform.position;
            }

            GameObject body = GO.FindFirstRecursive("Bone_Body");
            if(body != null)
            {
                return body.transform.position;
            }

            GameObject master = GO.FindFirstRecursive("Bone_Master");
            if(master != null)
            {
                return master.transform.position;
            }

            return GO.transform.position;
        }
    }

    /// <summary>
    /// Gets the position of the visual head.
    /// </summary>
    /// <value>The visual head.</value>
    public Vector3 VisualHead
    {
		get
		{
			if (GO == null)
			{
				return this.mPositionCache;
			}
			
			GameObject head = GO.FindFirstRecursive("VisualHead");
			if(head != null)
			{
				return head.transform.position;
			}
			
			return Center;
		}
    }

    /// <summary>
    /// Gets the forward.
    /// </summary>
    /// <value>The forward.</value>
    public Vector3 Forward
    {
        get
        {
            if (GO == null)
            {
                FAssert.Fail("No game object");
                return FUtil.Vec3Min;
            }

            return GO.transform.forward;
        }

        set
        {
            if (GO == null)
            {
                FAssert.Fail("No game object");
                return;
            }

            GO.transform.forward = value;
            GO.transform.rotation = Quaternion.LookRotation(Forward);
        }
    }
    
    /// <summary>
    /// Gets the rotation.
    /// </summary>
    /// <value>The rotation.</value>
    public Quaternion Rotation
    {
    	get
    	{
    		if(GO == null)
    		{
    			FAssert.Fail("No game object");
    			return Quaternion.identity;
    		}
    		
    		return GO.transform.rotation;
    	}
    	set
    	{
            if (GO == null)
            {
                FAssert.Fail("No game object");
                return;
            }
    		
    		GO.transform.rotation = value;
    	}
    }

    /// <summary>
    /// Gets a value indicating whether this instance is left facing.
    /// </summary>
    /// <value><c>true</c> if this instance is left facing; otherwise, <c>false</c>.</value>
    public virtual bool IsLeftFacing
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Gets the crystal vanity ID.
    /// </summary>
    /// <value>The crystal vanity I.</value>
    public virtual int CrystalVanityID
    {
        get
        {
            return 0;
        }
    }

    /// <summary>
    /// Gets the color of the player.
    /// </summary>
    /// <value>The color of the player.</value>
    Color FGOTreeItemInterface.PlayerColor
    {
        get
        {
            return default(Color);
        }
    }

    /// <summary>
    /// Gets the color of the player B.
    /// </summary>
    /// <value>The color of the player B.</value>
    Color FGOTreeItemInterface.PlayerColorB
    {
        get
        {
            return default(Color);
        }
    }

    /// <summary>
    /// Gets the relationship.
    /// </summary>
    /// <value>The relationship.</value>
    Relationship FGOTreeItemInterface.Relationship
    {
        get
        {
            return default(Relationship);
        }
    }

    /// <summary>
    /// Init this instance.
    /// </summary>
    public virtual void Init()
    {
        GO = null;
        AnimSpeed = 1.0f;
    }

    /// <summary>
    /// Begins the fade lifespan.
    /// </summary>
    /// <returns>The fade lifespan.</returns>
    /// <param name="delaySeconds">Delay seconds.</param>
    /// <param name="fadeSeconds">Fade seconds.</param>
    /// <param name="lingerSeconds">Linger seconds.</param>
    public FFadeLifespan BeginFadeLifespan(float delaySeconds, float fadeSeconds, float lingerSeconds)
    {
        if (GO == null)
        {
            return null;
        }

        FFadeLifespan fl = GO.AddComponent<FFadeLifespan>();

        fl.FadeDelay = delaySeconds;
        fl.FadeTime = fadeSeconds;
        fl.Linger = lingerSeconds;

        return fl;
    }

    /// <summary>
    /// Delayeds the dispose.
    /// </summary>
    public virtual void DelayedDispose()
    {
        if (GO == null)
        {
            return;
        }

        // detach from parent
        GO.transform.parent = null; 
        GameObject.Destroy(GO);
        GO = null;
    }

    /// <summary>
    /// Sets the forward.
    /// </summary>
    /// <param name="f">F.</param>
    public void SetForward(Vector3 f)
    {
        float angle = Vector3.Angle(Vector3.forward, f);
        if (Vector3.Cross(Vector3.forward, f).y < 0)
            angle = -angle;
        SetRotation(Quaternion.AngleAxis(angle, Vector3.up));
    }

    /// <summary>
    /// Sets the rotation.
    /// </summary>
    /// <param name="q">Quaternion rotation value.</param>
    public void SetRotation(Quaternion q)
    {
        if (GO == null)
        {
            return;
        }

        GO.transform.rotation = q;
    }

    /// <summary>
    /// Turns on.
    /// </summary>
    public void TurnOn()
    {
        if (GO != null)
        {
            GO.SetActive(true);
        }
    }

    /// <summary>
    /// Turns off.
    /// </summary>
    public void TurnOff()
    {
        if (GO != null)
        {
            GO.SetActive(false);
        }
    }

    /// <summary>
    /// Handles an AnimTagSpawn.
    /// </summary>
    /// <param name="spawnTag">Spawn tag.</param>
    /// <param name="source">Source.</param>
    /// <param name="target">Target.</param>
    public void ProcessSpawnTag(FAnimTagSpawn spawnTag, FVisObject source, FVisObject target)
    {
    }

    /// <summary>
    /// Processes the impact effect tag.
    /// </summary>
    /// <param name="tag">Tag.</param>
    /// <param name="source">Source.</param>
    /// <param name="target">Target.</param>
    public void ProcessImpactEffectTag(FAnimTagImpactEffect tag, FVisObject source, FVisObject target)
    {
    }

    /// <summary>
    /// Sets the animation speed.
    /// </summary>
    /// <param name="speed">Speed.</param>
    public void SetAnimSpeed(float speed)
    {
        if (GO == null)
        {
            return;
        }

        AnimSpeed = speed;
        GO.SetAnimSpeed(speed);
    }

    /// <summary>
    /// Plays the animation.
    /// </summary>
    /// <param name="animName">Anim name.</param>
    /// <param name="animSpeed">Anim speed.</param>
    /// <param name="actionID">Action ID.</param>
    /// <param name="crossfade">If set to <c>true</c> crossfade.</param>
    /// <param name="startAnimTimeNormalized">Normalized start time.</param>
    public bool PlayAnim(string animName, float animSpeed, int actionID, bool crossfade = true, float startAnimTimeNormalized = -1f)
    {
        int animType = FAnimDefManager.GetAnimTypeID(animName);
        return PlayAnim(animType, animSpeed, actionID, crossfade, startAnimTimeNormalized);
    }

    /// <summary>
    /// Plays the animation.
    /// </summary>
    public bool PlayAnim(AnimTypes animType, float animSpeed, int actionID)
    {
        return PlayAnim((int)animType, animSpeed, actionID, true);
    }
    
    /// <summary>
    /// Plays the animation.
    /// </summary>
    public bool PlayAnim(int animType, float animSpeed, int actionID, bool crossfade, float startAnimTimeNormalized = -1f)
    {
        if (GO == null || AnimDef == null)
        {
            return false;
        }

        FAnimSet animSet = AnimDef.GetAnimSet(animType);
        if (animSet == null)
        {
            return false;
        }

        FAnimRunner ar = GO.GetComponent<FAnimRunner>();
        if (ar == null)
        {
            ar = GO.AddComponent<FAnimRunner>();
            ar.AnimDef = AnimDef;
        }

        ar.TagResponder = this;

        FAnimState state = ar.PlayAnimType(animType);
        ar.SetCurrentAnimActionID(actionID);

		if (state == null || ar.AnimEntry == null)
        {
            return false;
        }

        AnimSpeed = animSpeed;

#if UNITY_5_6_OR_NEWER
        Animator animator = GO.GetComponentInChildren<Animator>();
        if (animator != null)
        {
            animator.SetTrigger(ar.AnimEntry.Name);
        }
#endif

        return true;
    }
    
    /// <summary>
    /// Handles an animation tag fired by the anim runner.
    /// </summary>
    public virtual void FireTag(FAnimTag tag, int actionID)
    {
        switch (tag.TagType)
        {
        case AnimTagTypes.Sound:
            {
                FAnimTagSound soundTag = tag as FAnimTagSound;
                if (soundTag != null)
                {
                    string soundSetName = 
                        !string.IsNullOrEmpty(soundTag.SoundSetNameVO) ?
                        soundTag.SoundSetNameVO :
                        soundTag.SoundSetName;
                        
                    if (!string.IsNullOrEmpty(soundSetName))
                    {
                        PlaySoundSet(soundSetName);
                    }
                }
            }
            break;

        case AnimTagTypes.ImpactEffect:
            {
                FAnimTagImpactEffect effectTag = tag as FAnimTagImpactEffect;
                if (effectTag != null)
                {
                    ProcessImpactEffectTag(effectTag, this, null);
                }
            }
            break;

        case AnimTagTypes.Spawn:
            {
                FAnimTagSpawn spawnTag = tag as FAnimTagSpawn;
                if (spawnTag != null)
                {
                    ProcessSpawnTag(spawnTag, this, null);
                }
            }
            break;
        }
    }

    /// <summary>
    /// Handles the loop tag fired by the anim runner.
    /// </summary>
    public virtual void FireLoopTag(int actionID)
    {
    }

    /// <summary>
    /// Handles the end tag fired by the anim runner.
    /// </summary>
    public virtual void FireEndTag(int actionID)
    {
    }

    /// <summary>
    /// Plays the sound set.
    /// </summary>
    /// <param name="soundSetName">Sound set name.</param>
    public bool PlaySoundSet(string soundSetName)
    {
        if (!soundSetName.Valid() || GO == null || GO.transform == null)
        {
            return false;
        }

        FApp.SoundManager.PlaySoundSetAtPoint(soundSetName, GO.transform.position);
        return true;
    }
}
