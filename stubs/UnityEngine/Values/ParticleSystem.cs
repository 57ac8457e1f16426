// Stand-in for UnityEngine.ParticleSystem and its modules (holds its settings and play state on the game clock; no particles are drawn).
using System;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public sealed class ParticleSystem : Component
    {
        // Play state on Time.time: when Play started it, when Stop ended its emission; -1 = never / not yet.
        float mPlayedAt = -1f, mStoppedAt = -1f;
        bool mPlaying, mPaused;

        internal bool mEmission = true;
        internal MinMaxCurve mRate = new MinMaxCurve(10f);
        internal bool mShapeOn = true;
        internal Vector3 mShapeScale = Vector3.one;
        internal float mShapeRadius = 1f;
        internal bool mSheetOn;
        internal int mCycleCount = 1;
        internal bool mColorOn;
        internal MinMaxGradient mColorOverLifetime = new MinMaxGradient(Color.white);
        internal bool mVelocityOn;
        internal MinMaxCurve mVelX, mVelY, mVelZ;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startRotation { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float playbackSpeed { get; set; } = 1f;

        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public TextureSheetAnimationModule textureSheetAnimation { get { return new TextureSheetAnimationModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        static float Now { get { return Time.time; } }

        public bool isPlaying { get { return mPlaying && !mPaused && IsAlive(false); } }
        public bool isPaused { get { return mPaused; } }
        public bool isStopped { get { return !mPaused && !IsAlive(false); } }
        public bool isEmitting { get { return isPlaying && Emitting(Now); } }

        // Seconds the system has run since Play (its delay included), on the system's own clock.
        public float time { get { return mPlayedAt < 0f ? 0f : (Now - mPlayedAt) * playbackSpeed; } }

        bool Emitting(float now)
        {
            if (!mEmission || mRate.constantMax <= 0f && mRate.constantMin <= 0f) return false;
            float t = (now - mPlayedAt) * playbackSpeed - startDelay;
            return t >= 0f && now < EmitEnd();
        }

        // The moment emission ends (+inf while a looping system keeps emitting).
        float EmitEnd()
        {
            float end = float.PositiveInfinity;
            if (!loop) end = mPlayedAt + (startDelay + duration) / playbackSpeed;
            if (mStoppedAt >= 0f) end = Mathf.Min(end, mStoppedAt);
            return end;
        }

        void OnEnable() { if (playOnAwake) Play(false); }
        void OnDisable() { Stop(false); Clear(false); }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            // Resuming from a pause keeps the original start time, so the paused span counts
            // toward duration, emission end and time, whereas Unity freezes a paused system's
            // clock.
            if (mPaused) mPaused = false;
            else if (!isPlaying || mStoppedAt >= 0f)
            {
                mPlayedAt = Now;
                mStoppedAt = -1f;
            }
            mPlaying = true;
            if (withChildren) ForChildren(delegate (ParticleSystem p) { p.Play(false); });
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            if (mPlaying && mStoppedAt < 0f) mStoppedAt = Mathf.Min(Now, EmitEnd());
            mPlaying = false;
            mPaused = false;
            if (withChildren) ForChildren(delegate (ParticleSystem p) { p.Stop(false); });
        }

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            if (mPlaying) mPaused = true;
            if (withChildren) ForChildren(delegate (ParticleSystem p) { p.Pause(false); });
        }

        public void Clear() { Clear(true); }
        public void Clear(bool withChildren)
        {
            // Unity's Clear removes the live particles and leaves a playing system emitting. This
            // stub keeps no particles, so Clear only forgets the start time of a system that is
            // not playing or has been stopped, and IsAlive then turns false at once.
            if (!mPlaying || mStoppedAt >= 0f) mPlayedAt = -1f;
            if (withChildren) ForChildren(delegate (ParticleSystem p) { p.Clear(false); });
        }

        // Alive while it emits or while particles emitted so far still live (startLifetime after emission ended).
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            bool alive = mPlayedAt >= 0f && (mPaused || Now < EmitEnd() + startLifetime / playbackSpeed);
            if (!alive && withChildren)
                foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>(true))
                    if (p != this && p.IsAlive(false)) return true;
            return alive;
        }

        void ForChildren(Action<ParticleSystem> act)
        {
            foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>(true))
                if (p != this) act(p);
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin;
            public float constantMax;
            public float curveMultiplier;

            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = 0f; constantMax = constant; curveMultiplier = 0f; }
            public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 0f; }

            public float constant { get { return constantMax; } set { constantMax = value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color color;
            public Gradient gradient;

            public MinMaxGradient(Color color) { mode = ParticleSystemGradientMode.Color; this.color = color; gradient = null; }
            public MinMaxGradient(Gradient gradient) { mode = ParticleSystemGradientMode.Gradient; color = Color.white; this.gradient = gradient; }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m;
            internal EmissionModule(ParticleSystem ps) { m = ps; }
            public bool enabled { get { return m.mEmission; } set { m.mEmission = value; } }
            public MinMaxCurve rate { get { return m.mRate; } set { m.mRate = value; } }
            public MinMaxCurve rateOverTime { get { return m.mRate; } set { m.mRate = value; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m;
            internal ShapeModule(ParticleSystem ps) { m = ps; }
            public bool enabled { get { return m.mShapeOn; } set { m.mShapeOn = value; } }
            public Vector3 scale { get { return m.mShapeScale; } set { m.mShapeScale = value; } }
            public float radius { get { return m.mShapeRadius; } set { m.mShapeRadius = value; } }
        }

        public struct TextureSheetAnimationModule
        {
            readonly ParticleSystem m;
            internal TextureSheetAnimationModule(ParticleSystem ps) { m = ps; }
            public bool enabled { get { return m.mSheetOn; } set { m.mSheetOn = value; } }
            public int cycleCount { get { return m.mCycleCount; } set { m.mCycleCount = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m;
            internal ColorOverLifetimeModule(ParticleSystem ps) { m = ps; }
            public bool enabled { get { return m.mColorOn; } set { m.mColorOn = value; } }
            public MinMaxGradient color { get { return m.mColorOverLifetime; } set { m.mColorOverLifetime = value; } }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem m;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { m = ps; }
            public bool enabled { get { return m.mVelocityOn; } set { m.mVelocityOn = value; } }
            public MinMaxCurve x { get { return m.mVelX; } set { m.mVelX = value; } }
            public MinMaxCurve y { get { return m.mVelY; } set { m.mVelY = value; } }
            public MinMaxCurve z { get { return m.mVelZ; } set { m.mVelZ = value; } }
        }
    }
}
