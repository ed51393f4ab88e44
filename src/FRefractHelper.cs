/*
 * Registers this object with FRefractionRenderer while it is enabled, even in edit mode, and puts
 * it on the refract layer.
 */
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class FRefractHelper : MonoBehaviour
{
    public const int cRefractLayer = 29;

    public void OnEnable()
    {
        FRefractionRenderer.AddHelper(this);
        gameObject.SetLayerRecursive(cRefractLayer);
    }

    public void OnDisable()
    {
        FRefractionRenderer.RemoveHelper(this);
    }
}
