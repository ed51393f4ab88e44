using UnityEngine;

/// <summary>
/// The FWindClothController class drives a Unity cloth component from the current wind speed
/// </summary>
public class FWindClothController : MonoBehaviour
{
	/// <summary>
	/// Reference to the unity gameobject component
	/// </summary>
	protected Cloth mCloth;
	
	/// <summary>
	/// Max wind curve thing
	/// </summary>
	public float AccelCurveMax = 50.0f;
	
	/// <summary>
	/// External acceleration on X, evaluated by wind speed
	/// </summary>
	public AnimationCurve ExternalAccelerationX = AnimationCurve.Linear(0, 0, 1, 20);
	
	/// <summary>
	/// External acceleration on Y, evaluated by wind speed
	/// </summary>
	public AnimationCurve ExternalAccelerationY = AnimationCurve.Linear(0, 0, 1, 20);
	
	/// <summary>
	/// External acceleration on Z, evaluated by wind speed
	/// </summary>
	public AnimationCurve ExternalAccelerationZ = AnimationCurve.Linear(0, 0, 1, 20);
	
	/// <summary>
	/// Random acceleration on X, evaluated by wind speed
	/// </summary>
	public AnimationCurve RandomAccelerationX = AnimationCurve.Linear(0, 0, 1, 20);
	
	/// <summary>
	/// Random acceleration on Y, evaluated by wind speed
	/// </summary>
	public AnimationCurve RandomAccelerationY = AnimationCurve.Linear(0, 0, 1, 20);
	
	/// <summary>
	/// Random acceleration on Z, evaluated by wind speed
	/// </summary>
	public AnimationCurve RandomAccelerationZ = AnimationCurve.Linear(0, 0, 1, 20);
	
	/// <summary>
	/// Initialize wind controller.
	/// </summary>
	public void Awake()
	{
		mCloth = GetComponent<Cloth>();
		
		if (mCloth == null)
		{
			FAssert.Fail("No cloth found for wind cloth controller to control.");
			// Only this component is removed, so Update never runs with a null cloth.
			GameObject.Destroy(this);
		}
	}
	
	/// <summary>
	/// Update the cloth to core data
	/// </summary>
	public void Update()
	{
		// Each curve maps wind speed to acceleration; the default linear curves give 0 at speed 0
		// and 20 at speed 1, so a speed of 0.5 gives 10 on every axis.
		float curSpeed = FWindGenerator.CurrentWindSpeed;
		mCloth.externalAcceleration = new Vector3(ExternalAccelerationX.Evaluate(curSpeed), ExternalAccelerationY.Evaluate(curSpeed), ExternalAccelerationZ.Evaluate(curSpeed));
		// Both accelerations are recomputed every frame, so any values set on the cloth elsewhere
		// are overwritten.
		mCloth.randomAcceleration = new Vector3(RandomAccelerationX.Evaluate(curSpeed), RandomAccelerationY.Evaluate(curSpeed), RandomAccelerationZ.Evaluate(curSpeed));
	}
}
