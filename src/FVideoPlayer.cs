/*
 * Plays a looping VideoClip from the Resources "Video/" folder on the world camera's far plane,
 * with its audio routed through an AudioSource on the same camera. PlayVideo sets the player up
 * and calls Prepare, which runs asynchronously. PrepareComplete then starts playback and a
 * coroutine that checks the frames really advance. While the video runs, effect and music volumes
 * are saved and muted. LoopPointReached restores them, raises the subscriber event and destroys
 * the VideoPlayer half a second later.
 */
using UnityEngine;
using UnityEngine.Video;
using System;

public static class FVideoPlayer
{
	public static event Action LoopPointReachedAction
	{
		add
		{
			// Removing before adding keeps each handler subscribed at most once, so adding the
			// same handler twice does not make it fire twice.
			mLoopPointReachedAction -= value;
			mLoopPointReachedAction += value;
		}
		remove
		{
			mLoopPointReachedAction -= value;
		}
	}

	static event Action mLoopPointReachedAction;

	static float mBeforeSoundVolume = 0;
	static float mBeforeMusicVolume = 0;
	/// <summary>
	/// Stops a second video start before the first ends from overwriting the saved volumes with the
	/// already zeroed ones.
	/// </summary>
	static bool mVolumesSaved = false;

	static VideoPlayer mCurrentPlayer = null;
	static string mCurrentVideoName = string.Empty;

	public static bool PlayVideo(string path)
	{
		if (FApp.World == null || !FCoreUtil.Valid(path))
            return false;


        StartVideoFromResources(path);

		return true;
	}

	static void StartVideoFromResources(string name)
	{
		var camera = FApp.GetWorldCamera();

		if(camera == null)
		{
			FLog.Warning("FVideoPlayer.StartVideoFromResources: World camera is null!");
			return;
		}

		VideoClip videoClip = Resources.Load<VideoClip>("Video/" + name);
			
		if(videoClip == null)
		{
			FLog.Warning("FVideoPlayer.StartVideoFromResources: VideoClip is null!");
			return;
		}

		mCurrentVideoName = name;

		// Reuses a VideoPlayer already on the camera if there is one, otherwise adds one.
		mCurrentPlayer = camera.gameObject.GetOrCreateComponent<VideoPlayer>();
		
		mCurrentPlayer.playOnAwake = false;
		mCurrentPlayer.clip = videoClip;
		mCurrentPlayer.targetCamera = camera;
		mCurrentPlayer.renderMode = VideoRenderMode.CameraFarPlane;
		
		// Setup audio
		var audio = camera.gameObject.GetOrCreateComponent<AudioSource>();
		
		mCurrentPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
		mCurrentPlayer.SetTargetAudioSource(0, audio);
		mCurrentPlayer.EnableAudioTrack(0, true);
		
		// With looping on, the player never stops by itself; reaching the end raises
		// loopPointReached, which is what shuts the video down.
		mCurrentPlayer.isLooping = true;

		// Video events
		mCurrentPlayer.loopPointReached += LoopPointReached;
		mCurrentPlayer.prepareCompleted += PrepareComplete;

		mCurrentPlayer.Prepare();

		// video has been started
		VideoStarted();

		FLog.Log("FVideoPlayer.StartVideoFromResources: Preparing video.");
	}

	static void VideoStarted()
	{
		// Example: volumes 0.8 and 0.5 are saved once; a repeat call only mutes again, so
		// LoopPointReached still restores 0.8 and 0.5.
		if (!mVolumesSaved)
		{
			mBeforeSoundVolume = FApp.SoundManager.EffectVolume;
			mBeforeMusicVolume = FApp.SoundManager.MusicVolume;
			mVolumesSaved = true;
		}

		FApp.SoundManager.EffectVolume = 0;
		FApp.SoundManager.MusicVolume = 0;
	}

	static void PrepareComplete(VideoPlayer vPlayer)
	{
		FLog.Log("FVideoPlayer.PrepareComplete: Prepare complete, starting video.");
		vPlayer.Play();

		FGameUtil.StartCoroutine(EnsureVideoPlays());
	}

	// Sometimes processing takes too long and the Android plugin loader times out.
	// So hacky workaround to ensure that video actually played something.
	static System.Collections.IEnumerator EnsureVideoPlays()
	{
		yield return new WaitForSeconds(0.25f);
		// The frame is sampled at 0.25s and compared at 0.5s, then Play is retried every 0.5s up
		// to five times, so a stuck video is forced to end after about 3 seconds.
		var startFrame = mCurrentPlayer.frame;
		yield return new WaitForSeconds(0.25f);

		var counter = 0;

		while(startFrame == mCurrentPlayer.frame)
		{
			// Infinite loop prevention
			if(counter >= 5)
			{
				FLog.Log ("FVideoPlayer.EnsureVideoPlays: Video wasn't playing after 5 attempts. Calling loop point.");
				LoopPointReached (mCurrentPlayer);
				break;
			}

			yield return new WaitForSeconds(0.5f);
			mCurrentPlayer.Play();
			counter++;

			FLog.Log ("FVideoPlayer.EnsureVideoPlays: Video wasn't playing. Trying to play.");
		}
	}

	static void LoopPointReached(VideoPlayer vPlayer)
	{
		FLog.Log ("FVideoPlayer.LoopPointReached: Shutting down video player.");

		// Restores the volumes saved in VideoStarted and clears the flag so the next video saves
		// fresh values.
		FApp.SoundManager.EffectVolume = mBeforeSoundVolume;
		FApp.SoundManager.MusicVolume = mBeforeMusicVolume;
		mVolumesSaved = false;

		if(mLoopPointReachedAction != null)
		{
			mLoopPointReachedAction();
		}

		// The player is destroyed after a delay rather than at once, and mCurrentPlayer stays set
		// until then.
		FGameUtil.DelayExecute(0.5f, CleanupVideoPlayer);
	}
	
	public static void EndVideo()
	{
		if(mCurrentPlayer == null)
		{
			return;
		}

		// Ending early takes the same path as reaching the end: volumes restored, event raised,
		// cleanup scheduled.
		LoopPointReached(mCurrentPlayer);
	}
	
	static void CleanupVideoPlayer()
	{
		UnityEngine.Object.Destroy(mCurrentPlayer);
		mCurrentPlayer = null;
	}
}
