/*
 * Each frame, snaps this object to a 1/16-unit grid taken from its parent's world position, with z
 * flattened, by setting its local offset.
 */
using UnityEngine;

public class LockSpriteToFauxPixels : MonoBehaviour {

	public const int PixelsPerUnit = 16;

	void Update () {
        var parent = transform.parent;

        if (parent != null) {
            var position = parent.position;
            position *= PixelsPerUnit;
            position.z = 0;
            position.x = Mathf.RoundToInt(position.x);
            position.y = Mathf.RoundToInt(position.y);
            position /= PixelsPerUnit;
            // For example, a parent x of 1.03 becomes 16.48, rounds to 16 and goes back to 1.0, so
            // the local x is -0.03.
            transform.localPosition = position - parent.position;
        }
    }
}
