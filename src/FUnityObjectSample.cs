using System.Text;
using System.Linq;
using UnityEngine;

/// <summary>
/// The FUnityObjectSample class represents a collection of each type of Unity Object
/// (AnimationClip, GameObject, Material, Mesh, ParticleSystem, Shader, Texture2D, Transform)
/// and the number of instances of each currently loaded.
/// </summary>
public class FUnityObjectSample
{
	/// <summary>
	/// Every array starts empty rather than null, so TotalObjects, ToString and CreateDiff work on
	/// a sample that was never taken.
	/// </summary>
	private string mSampleDescription = string.Empty;
	private AnimationClip[] mAnimationClips = new AnimationClip[0];
	private GameObject[] mGameObjects = new GameObject[0];
	private Material[] mMaterials = new Material[0];
	private Mesh[] mMeshes = new Mesh[0];
	private ParticleSystem[] mParticleSystems = new ParticleSystem[0];
	private Shader[] mShaders = new Shader[0];
	private Texture2D[] mTexture2Ds = new Texture2D[0];
	private Transform[] mTransforms = new Transform[0];

	/// <summary>
	/// Gets the shared string builder.
	/// SharedStringBuilder for performance.
	/// </summary>
	public static StringBuilder StringBuilder
	{
		get { return mStringBuilder; }
	}
	
	/// <summary>
	/// Gets the total number of objects sampled.
	/// </summary>
	/// <value>The total.</value>
	public int TotalObjects
	{
		get
		{
			// With the default flags a GameObject and its Transform are both found, so each scene
			// object counts at least twice in this total.
			return mAnimationClips.Length + mGameObjects.Length + mMaterials.Length +
				mMeshes.Length + mParticleSystems.Length + mShaders.Length +
				mTexture2Ds.Length + mTransforms.Length;
		}
	}
	
	/// <summary>
	/// Samples the current number of loaded/active objects.
	/// </summary>
	/// <param name="description">Description.</param>
	/// <param name="sampleAnimClip">If set to <c>true</c>, sample AnimationClip objects.</param>
	/// <param name="sampleGameObject">If set to <c>true</c>, sample GameObject objects.</param>
	/// <param name="sampleMaterial">If set to <c>true</c>, sample Material objects.</param>
	/// <param name="sampleMesh">If set to <c>true</c>, sample Mesh objects.</param>
	/// <param name="sampleParticleSystem">If set to <c>true</c>, sample ParticleSystem objects.</param>
	/// <param name="sampleShader">If set to <c>true</c>, sample Shader objects.</param>
	/// <param name="sampleTexture2D">If set to <c>true</c>, sample Texture2D objects.</param>
	/// <param name="sampleTransform">If set to <c>true</c>, sample Transform objects.</param>
	public void Sample(string description,
		bool sampleAnimClip = true, bool sampleGameObject = true, bool sampleMaterial = true, bool sampleMesh = true,
		bool sampleParticleSystem = true, bool sampleShader = true, bool sampleTexture2D = true, bool sampleTransform = true)
	{
		// A null description is stored as an empty string so the formatted headers never print the
		// word for null.
		mSampleDescription = string.IsNullOrEmpty(description) ? string.Empty : description;

		// A type that is not sampled gets an empty array, so it adds zero to the total and yields
		// an empty set in a diff.
		mAnimationClips = sampleAnimClip ? Resources.FindObjectsOfTypeAll<AnimationClip>() : new AnimationClip[0];
		mGameObjects = sampleGameObject ? Resources.FindObjectsOfTypeAll<GameObject>() : new GameObject[0];
		mMaterials = sampleMaterial ? Resources.FindObjectsOfTypeAll<Material>() : new Material[0];
		mMeshes = sampleMesh ? Resources.FindObjectsOfTypeAll<Mesh>() : new Mesh[0];
		mParticleSystems = sampleParticleSystem ? Resources.FindObjectsOfTypeAll<ParticleSystem>() : new ParticleSystem[0];
		mShaders = sampleShader ? Resources.FindObjectsOfTypeAll<Shader>() : new Shader[0];
		mTexture2Ds = sampleTexture2D ? Resources.FindObjectsOfTypeAll<Texture2D>() : new Texture2D[0];
		mTransforms = sampleTransform ? Resources.FindObjectsOfTypeAll<Transform>() : new Transform[0];
	}

	/// <summary>
	/// Creates a diff sample that is a snapshot of the difference between the objects in the previous and current samples
	/// </summary>
	/// <returns>The diff.</returns>
	/// <param name="current">Current.</param>
	/// <param name="previous">Previous.</param>
	public static FUnityObjectSample CreateDiff(FUnityObjectSample current, FUnityObjectSample previous)
	{
		// Do not used old+new or old|new combinations.
		// * Only show new instances. There shouldn't be LESS instances and the difference is probably caused by
		//   object disposal issues.
		// * Do not show duplicates. If there are two objects with the same name, it will be difficult to track
		//   which one is actually new. Once a single object with the same name is allocated, it will mask the
		//   allocation of the other.

		FUnityObjectSample diff = new FUnityObjectSample();

		// The builder is shared by every sample and by the tracker, so it must be cleared before
		// each use and read out with ToString before anyone else touches it.
		FUnityObjectSample.StringBuilder.Length = 0;
		FUnityObjectSample.StringBuilder.AppendFormat("Delta between {0} and {1}", previous.mSampleDescription, current.mSampleDescription);
		diff.mSampleDescription = FUnityObjectSample.StringBuilder.ToString();

		// first get all objects in current that are not in previous
		// then merge any duplicates in the set
		diff.mAnimationClips = current.mAnimationClips.Except(previous.mAnimationClips).ToArray();
		// Except compares by object identity and drops duplicates, so the result holds only
		// objects present now and absent before; objects that disappeared are never reported. For
		// example, current {A, B, C} against previous {A, B, D} gives {C}.
		diff.mGameObjects = current.mGameObjects.Except(previous.mGameObjects).ToArray();
		diff.mMaterials = current.mMaterials.Except(previous.mMaterials).ToArray();
		diff.mMeshes = current.mMeshes.Except(previous.mMeshes).ToArray();
		diff.mParticleSystems = current.mParticleSystems.Except(previous.mParticleSystems).ToArray();
		diff.mShaders = current.mShaders.Except(previous.mShaders).ToArray();
		diff.mTexture2Ds = current.mTexture2Ds.Except(previous.mTexture2Ds).ToArray();
		diff.mTransforms = current.mTransforms.Except(previous.mTransforms).ToArray();

		return diff;
	}

	/// <summary>
	/// Returns a string that represents the current object.
	/// </summary>
	/// <returns>A string that represents the current object.</returns>
	public override string ToString()
	{
		// This overwrites the shared builder, so callers must not be holding a half-built string
		// in it.
		FUnityObjectSample.StringBuilder.Length = 0;
		FUnityObjectSample.StringBuilder.AppendFormat("\n{0}\n", mSampleDescription);
		FUnityObjectSample.StringBuilder.AppendFormat("{0} Total\n", TotalObjects);
		FUnityObjectSample.StringBuilder.AppendFormat("\t{0} AnimationClip\n", mAnimationClips.Length);
		FUnityObjectSample.StringBuilder.AppendFormat("\t{0} GameObject\n", mGameObjects.Length);
		FUnityObjectSample.StringBuilder.AppendFormat("\t{0} Material\n", mMaterials.Length);
		FUnityObjectSample.StringBuilder.AppendFormat("\t{0} Mesh\n", mMeshes.Length);
		FUnityObjectSample.StringBuilder.AppendFormat("\t{0} ParticleSystem\n", mParticleSystems.Length);
		FUnityObjectSample.StringBuilder.AppendFormat("\t{0} Shader\n", mShaders.Length);
		FUnityObjectSample.StringBuilder.AppendFormat("\t{0} Texture2D\n", mTexture2Ds.Length);
		FUnityObjectSample.StringBuilder.AppendFormat("\t{0} Transform\n\n", mTransforms.Length);
		return FUnityObjectSample.StringBuilder.ToString();
	}

	/// <summary>
	/// Reusable StringBuilder for performance.
	/// </summary>
	static private StringBuilder mStringBuilder = new System.Text.StringBuilder(1024);
}
