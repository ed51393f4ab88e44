// Stands in for the Decal component of Unity's deferred-decals sample, whose other half is
// src/DeferredDecalSystem.cs: which buffers a decal draws into. Nothing is drawn.
using UnityEngine;

/// <summary>
/// A decal projected onto the scene by DeferredDecalSystem.
/// </summary>
public class Decal : MonoBehaviour
{
    /// <summary>
    /// The buffers the decal writes: diffuse, normals or both.
    /// </summary>
    public enum Kind
    {
        DiffuseOnly,
        NormalsOnly,
        Both
    }

    public Kind m_Kind;
}
