/*
 * Caches Unity layer indices for the Layers enum and, for each of the 32 layers, a bitmask of the
 * layers it collides with; Init reads both from the project settings. Every getter indexes these
 * static arrays, so Init must run before any of them is used.
 */
using UnityEngine;
using System;

public class FPhysicsLayers
{
    protected const int cLayerMax = 32;

    protected static int[] mLayerIndices;
    protected static int[] mLayerCollisionMasks;

    public static int DefaultIndex
    {
        get { return mLayerIndices[(int)Layers.Default]; }
    }

    public static int TransparentFXIndex
    {
        get { return mLayerIndices[(int)Layers.TransparentFX]; }
    }

    public static int IgnoreRaycastIndex
    {
        get { return mLayerIndices[(int)Layers.IgnoreRaycast]; }
    }

    public static int WaterIndex
    {
        get { return mLayerIndices[(int)Layers.Water]; }
    }

    public static int UIIndex
    {
        get { return mLayerIndices[(int)Layers.UI]; }
    }

    public static int GroundIndex
    {
        get { return mLayerIndices[(int)Layers.Ground]; }
    }

    public static int HeroIndex
    {
        get { return mLayerIndices[(int)Layers.Hero]; }
    }

    public static int UnitIndex
    {
        get { return mLayerIndices[(int)Layers.Unit]; }
    }

    public static int ObstaclesIndex
    {
        get { return mLayerIndices[(int)Layers.Obstacles]; }
    }

    public static int GetLayerIndex(Layers layer)
    {
        // Indexing by (int)layer assumes Layers values run 0, 1, 2 and so on, in the order
        // Enum.GetNames returns them, which is by underlying value.
        return mLayerIndices[(int)layer];
    }

    public static int GetLayerMask(Layers layer)
    {
        // For example, a layer at index 8 gives a mask of 256.
        return 1 << GetLayerIndex(layer);
    }

    public static int GetLayerCollisionMask(Layers layer)
    {
        return GetLayerCollisionMaskByIndex(GetLayerIndex(layer));
    }

    public static int GetLayerCollisionMaskByIndex(int index)
    {
        return mLayerCollisionMasks[index];
    }

    public static void Init()
    {
        string[] names = Enum.GetNames(typeof(Layers));
        int count = names.Length;
        mLayerIndices = new int[count];
        for (int i = 0; i < count; ++i)
        {
            // Each Layers enum name must match a layer name in the project settings (IgnoreRaycast
            // maps to the built-in "Ignore Raycast"); an unmatched name stores -1.
            string layerName = names[i] == Layers.IgnoreRaycast.ToString() ? "Ignore Raycast" : names[i];
            mLayerIndices[i] = LayerMask.NameToLayer(layerName);
        }

        mLayerCollisionMasks = new int[cLayerMax];
        for (int i = 0; i < cLayerMax; ++i)
        {
            int mask = 0;
            for (int j = 0; j < cLayerMax; ++j)
            {
                if (Physics.GetIgnoreLayerCollision(i, j))
                {
                    continue;
                }

                // Bit j is set unless the physics settings ignore collisions between layers i and
                // j; a layer that ignores only layer 2 gets every bit except bit 2, which is -5.
                mask |= 1 << j;
            }

            mLayerCollisionMasks[i] = mask;
        }
    }
}
