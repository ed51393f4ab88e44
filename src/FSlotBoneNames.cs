using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records, on a built tree, which mesh each skinned slot is attached to and which bones each slot
/// uses.
/// </summary>
public class FSlotBoneNames : MonoBehaviour
{
    protected Dictionary<string, string> mSlotMeshNames = new Dictionary<string, string>();
    protected Dictionary<string, string[]> mSlotBoneNames = new Dictionary<string, string[]>();

    /// <summary>
    /// A later call for the same slot replaces the earlier mesh name.
    /// </summary>
    public void AddSlotMeshName(string slotName, string meshName)
    {
        mSlotMeshNames[slotName] = meshName;
    }

    public void AddSlotInfo(string slotName, string[] boneNames)
    {
        mSlotBoneNames[slotName] = boneNames;
    }
}
