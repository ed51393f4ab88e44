// Stands in for the Decal component of Unity's deferred-decals sample, whose other half is
// src/DeferredDecalSystem.cs: which buffers a decal draws into. Nothing is drawn.
using UnityEngine;

/// <summary>
/// A decal projected onto the scene by DeferredDecalSystem.
/// </summary>
public class Decal : MonoBehaviour
{
    /// <summary>
    /// Which buffers the decal writes. Nothing is drawn here, so there is one kind, every decal's.
    /// </summary>
    public enum Kind
    {
        Default
    }

    public Kind m_Kind;
}
