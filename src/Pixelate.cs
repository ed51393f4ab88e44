/*
 * Camera image effect that blits each frame through a material built from Shader, using BlockSize
 * for both pixelate axes. TweenToBlockSize enables the effect and animates BlockSize toward a
 * target size over half a second.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(Camera))]
[AddComponentMenu("Image Effects/Pixelate")]
public class Pixelate : MonoBehaviour
{
	public Shader Shader;

	protected Material mMaterial;

	public int BlockSize {
		get;
		set;
	}

	private void OnRenderImage (RenderTexture source, RenderTexture destination)
	{
		// The material is created on first render and destroyed in OnDisable, so it is rebuilt
		// after re-enabling.
		if (mMaterial == null) {
			mMaterial = new Material (this.Shader);
		}
		this.mMaterial.SetInt ("_PixelateX", BlockSize);
		this.mMaterial.SetInt ("_PixelateY", BlockSize);
		Graphics.Blit (source, destination, this.mMaterial);
	}

	private void OnDisable ()
	{
		DestroyImmediate (this.mMaterial);
	}

	public void TweenToBlockSize (int size)
	{
		// Cancels earlier tweens on this component so that only the newest target size applies.
		Go.killAllAbstractTweensWithTarget (this);
		this.enabled = true;
		Go.to (this, 0.5f, new GoTweenConfig ()
			.intProp ("BlockSize", size, false)
			.onComplete (new Action<AbstractGoTween> (TweenComplete))
		);
	}

	protected void TweenComplete (AbstractGoTween tween)
	{
	}
}
