// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: video playback. Nothing is shown:
// a clip is a placeholder of fixed length, and a player plays it by the clock of the frame loop.
using System;

namespace UnityEngine.Video
{
    public enum VideoRenderMode
    {
        CameraFarPlane
    }

    public enum VideoAudioOutputMode
    {
        AudioSource
    }

    /// <summary>
    /// A video: a placeholder 3 seconds long at 30 frames a second.
    /// </summary>
    public class VideoClip : Object
    {
        public double length { get { return 3.0; } }
        public double frameRate { get { return 30.0; } }
    }

    /// <summary>
    /// Plays a clip for its length in unscaled time; at the end raises loopPointReached, then starts over
    /// when looping or stops.
    /// </summary>
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private bool mPlaying;
        private bool mPrepared;
        private bool mPreparing;
        private double mStartTime;
        private VideoPlayerClock mClock;

        public event EventHandler loopPointReached;
        public event EventHandler prepareCompleted;
        public event EventHandler started;

        public VideoClip clip { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public Camera targetCamera { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }

        /// <summary>
        /// The frame shown; setting it seeks.
        /// </summary>
        public long frame
        {
            get { return clip == null ? -1 : (long)(time * clip.frameRate); }
            set { time = clip == null ? 0 : value / clip.frameRate; }
        }

        public double time
        {
            get { return mPlaying ? Time.unscaledTime - mStartTime : 0; }
            set { mStartTime = Time.unscaledTime - value; }
        }

        /// <summary>
        /// Prepares the clip: prepareCompleted is raised in the next frame, as in Unity.
        /// </summary>
        public void Prepare()
        {
            if (mPrepared || mPreparing)
            {
                return;
            }
            mPreparing = true;
            EnsureClock();
        }

        public void Play()
        {
            mPrepared = true;
            if (mPlaying)
            {
                return;
            }
            mPlaying = true;
            mStartTime = Time.unscaledTime;
            EnsureClock();
            if (started != null)
            {
                started(this);
            }
        }

        private void EnsureClock()
        {
            if (mClock == null)
            {
                mClock = gameObject.AddComponent<VideoPlayerClock>();
                mClock.Player = this;
            }
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
        }

        /// <summary>
        /// Called each frame by the player's clock: the end of the clip raises loopPointReached.
        /// </summary>
        internal void Tick()
        {
            if (mPreparing)
            {
                mPreparing = false;
                mPrepared = true;
                if (prepareCompleted != null)
                {
                    prepareCompleted(this);
                }
            }
            if (!mPlaying || !enabled)
            {
                return;
            }
            double length = clip != null ? clip.length : 0;
            if (Time.unscaledTime - mStartTime < length)
            {
                return;
            }
            if (isLooping)
            {
                mStartTime += Math.Max(length, 0.001);
            }
            else
            {
                mPlaying = false;
            }
            if (loopPointReached != null)
            {
                loopPointReached(this);
            }
        }
    }

    /// <summary>
    /// Ticks a VideoPlayer in the frame loop (added beside it by Play).
    /// </summary>
    internal class VideoPlayerClock : MonoBehaviour
    {
        internal VideoPlayer Player;

        private void Update()
        {
            if (Player == null)
            {
                Destroy(this);
                return;
            }
            Player.Tick();
        }
    }
}
