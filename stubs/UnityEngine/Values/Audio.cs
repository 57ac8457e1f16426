// Stand-in for UnityEngine.AudioSource, AudioClip, AudioListener (no sound: every play/stop is recorded in AudioSource.Log).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip() { }

        public float length { get; internal set; }
        public int frequency { get; internal set; } = 44100;
        public int channels { get; internal set; } = 2;
        public int samples { get { return (int)(length * frequency); } }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioSource : Behaviour
    {
        // What the game played, in order: "Play <clip> vol=<v> pitch=<p> loop=<b> mute=<b> t=<time>", "Stop <clip>".
        public static readonly List<string> Log = new List<string>();

        float mStartedAt = -1f, mStartTime;

        public AudioClip clip { get; set; }
        public float volume { get { return mVolume; } set { mVolume = Mathf.Clamp01(value); } }
        float mVolume = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float maxDistance { get; set; } = 500f;

        // Playback position in seconds: the start offset plus game time played since Play (pitch-scaled).
        public float time
        {
            get
            {
                if (mStartedAt < 0f) return mStartTime;
                float t = mStartTime + (Time.time - mStartedAt) * pitch;
                float len = clip != null ? clip.length : 0f;
                return len > 0f ? (loop ? t % len : Mathf.Min(t, len)) : t;
            }
            set { mStartTime = value; if (mStartedAt >= 0f) mStartedAt = Time.time; }
        }

        public bool isPlaying
        {
            get
            {
                if (mStartedAt < 0f || clip == null) return false;
                return loop || mStartTime + (Time.time - mStartedAt) * pitch < clip.length;
            }
        }

        void Awake() { if (playOnAwake && clip != null && enabled) Play(); }

        public void Play()
        {
            mStartedAt = Time.time;
            mHeardVolume = mLastVolume = volume;
            Record("Play " + (clip != null ? clip.name : "(none)") + " vol=" + volume.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)
                + " pitch=" + pitch.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + " loop=" + loop + " mute=" + mute
                + " t=" + mStartTime.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
        }

        // Each record also goes to the log, so a run's log shows what played.
        static void Record(string what) { Log.Add(what); Debug.Log("[AudioSource] " + what); }

        // A volume that a playing source settles on (same for a whole frame) after it started is recorded: "Volume <clip> <v>".
        float mHeardVolume, mLastVolume;
        void LateUpdate()
        {
            if (mStartedAt < 0f) return;
            if (volume != mHeardVolume && volume == mLastVolume)
            {
                mHeardVolume = volume;
                Record("Volume " + (clip != null ? clip.name : "(none)") + " " + volume.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
            }
            mLastVolume = volume;
        }

        public void Stop()
        {
            if (mStartedAt >= 0f) Record("Stop " + (clip != null ? clip.name : "(none)"));
            mStartedAt = -1f;
            mStartTime = 0f;
        }
    }
}
