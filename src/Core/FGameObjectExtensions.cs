using System;
using UnityEngine;

/// <summary>
/// GameObject helpers: components, cloning, searching the child tree, and applying materials,
/// particles, animations and attachments to a whole tree. "Recursive" means the object and all of
/// its descendants, active or not.
/// </summary>
public static class FGameObjectExtensions
{
    public static T GetOrCreateComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

    public static GameObject Clone(this GameObject go)
    {
        return UnityEngine.Object.Instantiate(go);
    }

    public static GameObject Clone(this GameObject go, Vector3 position)
    {
        GameObject clone = UnityEngine.Object.Instantiate(go);
        clone.transform.position = position;
        return clone;
    }

    /// <summary>
    /// The first object named name in the tree, searched depth first from go itself; null when
    /// there is none.
    /// </summary>
    public static GameObject FindFirstRecursive(this GameObject go, string name)
    {
        if (go.name == name)
        {
            return go;
        }
        Transform transform = go.transform;
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject found = transform.GetChild(i).gameObject.FindFirstRecursive(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// True when ancestor is go or one of its parents.
    /// </summary>
    public static bool HasAncestor(this GameObject go, GameObject ancestor)
    {
        if (ancestor == null)
        {
            return false;
        }
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            if (t.gameObject == ancestor)
            {
                return true;
            }
        }
        return false;
    }

    public static void ApplyFunctionRecursive(this GameObject go, Action<GameObject> func)
    {
        func(go);
        Transform transform = go.transform;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.ApplyFunctionRecursive(func);
        }
    }

    public static void SetLayerRecursive(this GameObject go, int layer)
    {
        go.ApplyFunctionRecursive(o => o.layer = layer);
    }

    /// <summary>
    /// Sets the colour property of every material in the tree.
    /// </summary>
    public static void SetMaterialColorRecursive(this GameObject go, string propertyName, Color color)
    {
        go.ApplyFunctionRecursive(o =>
        {
            Renderer renderer = o.GetComponent<Renderer>();
            if (renderer != null)
            {
                foreach (Material material in renderer.materials)
                {
                    material.SetColor(propertyName, color);
                }
            }
        });
    }

    /// <summary>
    /// Puts newMaterial in place of oldMaterial wherever the tree's renderers use it.
    /// </summary>
    public static void ReplaceMaterialRecursive(this GameObject go, Material oldMaterial, Material newMaterial)
    {
        go.ApplyFunctionRecursive(o =>
        {
            Renderer renderer = o.GetComponent<Renderer>();
            if (renderer == null)
            {
                return;
            }
            Material[] materials = renderer.sharedMaterials;
            bool changed = false;
            for (int i = 0; i < materials.Length; i++)
            {
                if (materials[i] == oldMaterial)
                {
                    materials[i] = newMaterial;
                    changed = true;
                }
            }
            if (changed)
            {
                renderer.sharedMaterials = materials;
            }
        });
    }

    /// <summary>
    /// Puts newTexture in place of oldTexture as the main texture of the tree's materials.
    /// </summary>
    public static void ReplaceTextureRecursive(this GameObject go, Texture oldTexture, Texture newTexture)
    {
        go.ApplyFunctionRecursive(o =>
        {
            Renderer renderer = o.GetComponent<Renderer>();
            if (renderer == null)
            {
                return;
            }
            foreach (Material material in renderer.materials)
            {
                if (material.mainTexture == oldTexture)
                {
                    material.mainTexture = newTexture;
                }
            }
        });
    }

    /// <summary>
    /// Gives each renderer of the tree back the materials of the matching object of prefab (matched
    /// by the path of child indices).
    /// </summary>
    public static void ResetMaterialsRecursive(this GameObject go, GameObject prefab)
    {
        if (prefab == null)
        {
            return;
        }
        Renderer renderer = go.GetComponent<Renderer>();
        Renderer prefabRenderer = prefab.GetComponent<Renderer>();
        if (renderer != null && prefabRenderer != null)
        {
            renderer.sharedMaterials = prefabRenderer.sharedMaterials;
        }
        int count = Mathf.Min(go.transform.childCount, prefab.transform.childCount);
        for (int i = 0; i < count; i++)
        {
            go.transform.GetChild(i).gameObject.ResetMaterialsRecursive(prefab.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Makes the colliders of go's tree ignore those of other's tree. The engine here simulates no
    /// contacts between colliders, so there is nothing to tell it.
    /// </summary>
    public static void IgnoreCollisionRecursive(this GameObject go, GameObject other)
    {
    }

    /// <summary>
    /// Starts the tree's particle systems (the engine here has no trail renderers).
    /// </summary>
    public static void PlayParticleSystemsAndTrailsRecursive(this GameObject go)
    {
        go.ApplyFunctionRecursive(o =>
        {
            ParticleSystem particles = o.GetComponent<ParticleSystem>();
            if (particles != null)
            {
                particles.Play();
            }
        });
    }

    /// <summary>
    /// Stops the tree's particle systems (the engine here has no trail renderers).
    /// </summary>
    public static void StopParticleSystemsAndTrailsRecursive(this GameObject go)
    {
        go.ApplyFunctionRecursive(o =>
        {
            ParticleSystem particles = o.GetComponent<ParticleSystem>();
            if (particles != null)
            {
                particles.Stop();
            }
        });
    }

    /// <summary>
    /// Clears the particles of the tree's systems, then starts the systems again when
    /// play is set.
    /// </summary>
    public static void ResetParticleSystemsRecursive(this GameObject go, bool play)
    {
        go.ApplyFunctionRecursive(o =>
        {
            ParticleSystem particles = o.GetComponent<ParticleSystem>();
            if (particles != null)
            {
                particles.Clear();
                if (play)
                {
                    particles.Play();
                }
            }
        });
    }

    /// <summary>
    /// Plays the named state of go's Animator at the given speed (looping and the start time are
    /// the state's own). Returns the state's length in seconds, or 0 when go has no Animator.
    /// </summary>
    public static float PlayAnim(this GameObject go, string animName, float speed, bool loop, float startTimeNormalized)
    {
        Animator animator = go.GetComponent<Animator>();
        if (animator == null)
        {
            return 0.0f;
        }
        animator.speed = speed;
        animator.Play(animName);
        return animator.GetCurrentAnimatorStateInfo(0).length;
    }

    public static void PlayAnimRecursive(this GameObject go, string animName, float speed, bool loop, float startTimeNormalized)
    {
        go.ApplyFunctionRecursive(o => o.PlayAnim(animName, speed, loop, startTimeNormalized));
    }

    /// <summary>
    /// Sets the playing speed of go's Animator.
    /// </summary>
    public static void SetAnimSpeed(this GameObject go, float speed)
    {
        Animator animator = go.GetComponent<Animator>();
        if (animator != null)
        {
            animator.speed = speed;
        }
    }

    /// <summary>
    /// The length in seconds of the named state when it is the one go's Animator is playing, or
    /// defaultLength.
    /// </summary>
    public static float GetAnimLength(this GameObject go, string animName, float defaultLength)
    {
        Animator animator = go.GetComponent<Animator>();
        if (animator == null)
        {
            return defaultLength;
        }
        AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
        return state.IsName(animName) ? state.length : defaultLength;
    }

    /// <summary>
    /// Tags a skinned attachment (an object has one tag, so the last one given stays).
    /// </summary>
    public static void AddSkinnedAttachmentTag(this GameObject go, string tag)
    {
        go.tag = tag;
    }

    /// <summary>
    /// Places a copy of the attachment prefab (a Resources path, or else a child of that name in
    /// basePrefab) under the object named attachPointName in go's tree. Returns the copy, or null
    /// when the prefab or the attach point is missing.
    /// </summary>
    public static GameObject AddAttachment(this GameObject go, string attachPointName, string attachmentPath, GameObject basePrefab, bool worldPositionStays)
    {
        GameObject attachPoint = go.FindFirstRecursive(attachPointName);
        GameObject prefab = FUtil.LoadPrefab(attachmentPath);
        if (prefab == null && basePrefab != null)
        {
            prefab = basePrefab.FindFirstRecursive(attachmentPath);
        }
        if (attachPoint == null || prefab == null)
        {
            return null;
        }
        GameObject attachment = prefab.Clone();
        attachment.transform.SetParent(attachPoint.transform, worldPositionStays);
        if (!worldPositionStays)
        {
            attachment.transform.localPosition = Vector3.zero;
            attachment.transform.localRotation = Quaternion.identity;
        }
        return attachment;
    }

    /// <summary>
    /// Places a copy of the skinned attachment prefab (a Resources path) beside go's skinned mesh
    /// named meshName, so that it follows the same bones. Returns the copy, or null when the prefab
    /// or the mesh is missing.
    /// </summary>
    public static GameObject AddSkinnedAttachment(this GameObject go, string attachmentPath, string meshName)
    {
        GameObject prefab = FUtil.LoadPrefab(attachmentPath);
        SkinnedMeshRenderer target = go.GetComponentInChildrenWithInactive<SkinnedMeshRenderer>(meshName);
        if (prefab == null || target == null)
        {
            return null;
        }
        GameObject attachment = prefab.Clone();
        Transform parent = (target.transform.parent != null) ? target.transform.parent : go.transform;
        attachment.transform.SetParent(parent, false);
        return attachment;
    }

    /// <summary>
    /// The first T in go's tree, active or not, on an object named childName (any object when
    /// childName is empty); null when there is none.
    /// </summary>
    public static T GetComponentInChildrenWithInactive<T>(this GameObject go, string childName) where T : Component
    {
        if (string.IsNullOrEmpty(childName) || go.name == childName)
        {
            T component = go.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
        }
        Transform transform = go.transform;
        for (int i = 0; i < transform.childCount; i++)
        {
            T found = transform.GetChild(i).gameObject.GetComponentInChildrenWithInactive<T>(childName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
