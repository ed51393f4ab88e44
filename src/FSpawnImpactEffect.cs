/*
 * Waits Delay seconds, then spawns the named impact effect at the object's position and rotation
 * and removes this component so it fires once.
 */
using UnityEngine;

public class FSpawnImpactEffect : MonoBehaviour 
{
	public float Delay = 0.0f;
	public string ImpactEffect;

	protected float mElapsed = 0.0f;

	public void Update()
	{
		mElapsed += Time.deltaTime;

		if (mElapsed < Delay)
		{
			return;
		}

		FImpactEffect effect = FImpactEffectManager.GetImpactEffect(ImpactEffect);
		effect.SpawnAtPosition(this.transform.position, this.transform.rotation);

		Destroy(this);
	}
}
