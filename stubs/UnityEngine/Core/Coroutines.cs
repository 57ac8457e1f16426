// Stand-in for Unity's coroutine and yield types (YieldInstruction, WaitForSeconds, Coroutine, AsyncOperation, ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Yield types and the records the engine's frame loop reads: custom instructions wait while
    /// keepWaiting holds, and an AsyncOperation completes in Tick once activation is allowed, a
    /// frame after it started.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float mUntil;
        public WaitForSecondsRealtime(float time) { mUntil = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < mUntil; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        Func<bool> mPredicate;
        public WaitUntil(Func<bool> predicate) { mPredicate = predicate; }
        public override bool keepWaiting { get { return !mPredicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        Func<bool> mPredicate;
        public WaitWhile(Func<bool> predicate) { mPredicate = predicate; }
        public override bool keepWaiting { get { return mPredicate(); } }
    }

    // A running coroutine: a stack of nested enumerators and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoot;
        internal string mMethodName;
        internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal object mWait;
        internal int mResumeFrame;
        internal float mResumeTime;
        internal bool mDone;

        internal Coroutine() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool mDone;
        internal float mProgress;
        internal bool mAllowActivation = true;
        internal Action mOnActivate;
        internal int mStartFrame;

        public bool isDone { get { return mDone; } }
        public float progress { get { return mDone ? 1f : mProgress; } }
        public bool allowSceneActivation { get { return mAllowActivation; } set { mAllowActivation = value; } }
        public int priority { get; set; }
        /// <summary>
        /// A handler added after completion is never called here, while Unity calls such a handler
        /// at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        // Called once per frame by the engine; finishes the operation when it may.
        internal virtual void Tick()
        {
            if (mDone) return;
            mProgress = 0.9f;
            if (!mAllowActivation || Time.frameCount <= mStartFrame) return;
            if (mOnActivate != null) mOnActivate();
            Complete();
        }

        internal void Complete()
        {
            mDone = true;
            mProgress = 1f;
            if (completed == null) return;
            try { completed(this); }
            catch (Exception e) { Debug.LogException(e); }   // as in Unity: logged, the frame goes on
        }
    }
}
