/*
 * Runs Job objects either on the main thread, one per Update call, or on three background worker
 * threads that sleep until woken. Each side keeps its own locked waiting list. A job is taken only
 * while HasDependency is false, and a DoWork result of false sends it to the back of its list. A
 * finished job is cleared as a dependency from every waiting job, and the workers are woken if a
 * background job became ready. Initialize must run on the main thread first, since it records that
 * thread's id and creates the lists, locks and workers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class JobQueue
{
	/// <summary>
	/// Created lazily without a lock; worker threads reach the queue only through Instance, so
	/// Initialize must be called on this same instance.
	/// </summary>
	private static JobQueue s_Instance = null;
	public static JobQueue Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new JobQueue();
			}
			return s_Instance;
		}
	}

	public JobQueue ()
	{
	}

	private const int k_NumBackGroundThreads = 3;

	public bool Initialize()
	{
		Logger.Log ("Job Queue Init.", Logger.Level.INFO);

		mMainThreadId = Thread.CurrentThread.ManagedThreadId;
		mMainThreadLockObject = new object ();
		mBackgroundThreadLockObject = new object ();

		mMainThreadWaitingJobs = new List<Job> ();
		mBackgroundThreadWaitingJobs = new List<Job> ();

		// Workers start in their constructors and read the background list under its lock at once,
		// so the lists and lock objects above must already exist.
		mBackgroundThreads = new WorkerThread[k_NumBackGroundThreads];
		for (int i = 0; i < k_NumBackGroundThreads; i++)
		{
			mBackgroundThreads [i] = new WorkerThread ();
		}

		return true;
	}

	public void Shutdown()
	{
		if (this == null) {
			return;
		}

		if (mMainThreadWaitingJobs == null || mBackgroundThreads == null) {
			return;
		}

		// Destroy all jobs left in the queue
		for (int i = mMainThreadWaitingJobs.Count, j = 0; j < i; ++j)
		{
			// Only main-thread jobs get Destroy; for a SwitchToMainThreadJob this releases the
			// thread blocked waiting on it.
			mMainThreadWaitingJobs[j].Destroy();
		}

		// Shutdown all of background threads
		for (int i = 0; i < k_NumBackGroundThreads; i++)
		{
			mBackgroundThreads[i].Terminate();
		}

		// Clear the important objects to break references
		mMainThreadLockObject = null;
		mBackgroundThreadLockObject = null;
		mMainThreadWaitingJobs = null;
		mBackgroundThreadWaitingJobs = null;
		mBackgroundThreads = null;
		mMainThreadActiveJob = null;
	}

	/// <summary>
	/// Stops every worker, then clears each job still in the background list as a dependency so
	/// jobs waiting on it can run, and empties that list.
	/// </summary>
	public void KillBackgroundThreads()
	{
		for (int i = 0; i < k_NumBackGroundThreads; i++)
		{
			mBackgroundThreads[i].Terminate();
		}
		for (int i = 0; i < mBackgroundThreadWaitingJobs.Count; i++)
		{
			ClearDependencyFromWaitingJobs(mBackgroundThreadWaitingJobs[i]);
		}
		mBackgroundThreadWaitingJobs.Clear();
		// The new array holds only nulls, which WakeUpBackgroundThreads skips; no workers are
		// started again here.
		mBackgroundThreads = new WorkerThread[k_NumBackGroundThreads];
	}

	public void Update()
	{
		if (mMainThreadWaitingJobs == null)
		{
			return;
		}

		if (mMainThreadActiveJob == null)
		{
			mMainThreadActiveJob = GetReadyMainThreadJob();
		}

		if (mMainThreadActiveJob != null)
		{
			// False means unfinished: the job goes to the back of the list so other ready jobs run
			// first on later calls; true means done and its dependents are released.
			if (mMainThreadActiveJob.DoWork() == false)
			{
				// re-enqueue at the back of the list
				AddMainThreadJob(mMainThreadActiveJob, false);
				mMainThreadActiveJob = null;
			}
			else
			{
				// move all dependencies to the next jobs in the queue
				ClearDependencyFromWaitingJobs(mMainThreadActiveJob);
				mMainThreadActiveJob = null;
			}
		}
	}

	public void AddBackgroundJob(Job job)
	{
		if (mMainThreadWaitingJobs == null)
		{
			return;
		}

		bool wakeUpNeeded = false;
		lock (mBackgroundThreadLockObject)
		{
			mBackgroundThreadWaitingJobs.Add(job);
			// Only a dependency-free job can be taken right away; a dependent one waits until
			// ClearDependencyFromWaitingJobs wakes the workers.
			if (job.HasDependency == false)
			{
				wakeUpNeeded = true;
			}
		}
		if (wakeUpNeeded)
		WakeUpBackgroundThreads();
	}

	/// <summary>
	/// Three modes: queue for a later Update; run inline when the caller is already on the main
	/// thread; or, from another thread, queue a wrapper and block the caller until the main thread
	/// finishes the job.
	/// </summary>
	public void AddMainThreadJob(Job job, bool forceSynchronous)
	{
		if (mMainThreadWaitingJobs == null)
		{
			return;
		}

		// Determine how this task should be handled
		if (forceSynchronous == false)
		{
			// add it to the main thread
			lock (mMainThreadLockObject)
			{
				mMainThreadWaitingJobs.Add(job);
			}
		}
		else if (Thread.CurrentThread.ManagedThreadId == mMainThreadId)
		{
			// somebody on the main thread wants to synchronously run a task on the main thread

			// try to do it right away until we're able to process it or we find a dependency
			while (job.DoWork() == false)
			{
				// Inline mode keeps calling DoWork while it returns false; a job reporting a
				// dependency is logged and dropped, neither finished nor queued.
				if (job.HasDependency == true)
				{
					// we won't handle going to sleep on dependencies
					Logger.Log("Job that was synchronously on the main thread attempted to wait on dependencies which is not supported");
					return;
				}
			}
		}
		else
		{
			// switch to the main thread then execute the job and let us know we're done

			SwitchToMainThreadJob switchJob = new SwitchToMainThreadJob(job);
			// After this the caller blocks until the wrapper's DoWork returns true on the main
			// thread or Shutdown destroys it; a worker thread calling here is held that whole
			// time.
			lock (mMainThreadLockObject)
			{
				mMainThreadWaitingJobs.Add(switchJob);
			}

			// wait for our turn on the main thread
			switchJob.Signal.WaitOne();
		}
	}

	/// <summary>
	/// The two locks are taken one after the other, never together. Example: if job B in the
	/// background list depends on A, finishing A flips B from dependent to free, which sets
	/// wakeUpNeeded.
	/// </summary>
	private void ClearDependencyFromWaitingJobs(Job job)
	{
		bool wakeUpNeeded = false;

		lock (mMainThreadLockObject)
		{
			for (int i = mMainThreadWaitingJobs.Count, j = 0; j < i; ++j)
			{
				mMainThreadWaitingJobs[j].ClearDependency(job);
			}
		}

		lock (mBackgroundThreadLockObject)
		{
			for (int i = mBackgroundThreadWaitingJobs.Count, j = 0; j < i; j++)
			{
				bool hadDependency = mBackgroundThreadWaitingJobs[j].HasDependency;
				mBackgroundThreadWaitingJobs[j].ClearDependency(job);
				if (hadDependency && !mBackgroundThreadWaitingJobs[j].HasDependency)
				{
					wakeUpNeeded = true;
				}
			}
		}

		if (wakeUpNeeded)
		{
			WakeUpBackgroundThreads();
		}
	}

	private void WakeUpBackgroundThreads()
	{
		for (int i = 0; i < k_NumBackGroundThreads; i++)
		{
			if (mBackgroundThreads[i] != null)
			{
				mBackgroundThreads[i].Wake();
			}
		}
	}

	private class WorkerThread
	{
		private AutoResetEvent mSignal;
		private Thread mThread;
		private bool mAlive = true;

		public WorkerThread()
		{
			mSignal = new AutoResetEvent(false);
			mThread = new Thread(Worker);
			mThread.Start();
		}

		public void Wake()
		{
			// An AutoResetEvent stays set until a wait consumes it, so a Wake sent while the
			// worker is busy makes its next WaitOne return at once instead of being lost.
			mSignal.Set();
		}

		public void Terminate()
		{
			mAlive = false;
			mSignal.Set();
			// Set releases a worker blocked in WaitOne so it sees mAlive is false; Join then waits
			// for the loop to end.
			mThread.Join();
		}

		private void Worker()
		{
			while (mAlive)
			{
				Job job = JobQueue.Instance.GetReadyBackgroudThreadJob();
				if (job != null)
				{
					if (!job.DoWork())
					{
						// re-enqueue this job at the back of the list
						JobQueue.Instance.AddBackgroundJob(job);
					}
					else
					{
						// move all dependencies to the next jobs in the queue
						JobQueue.Instance.ClearDependencyFromWaitingJobs(job);
					}
				}
				else
				{
					mSignal.WaitOne();
				}
			}
		}
	}

	private class SwitchToMainThreadJob : Job
	{
		private AutoResetEvent mSignal;
		private Job mMainThreadJob;
		public AutoResetEvent Signal { get { return mSignal; } }

		public SwitchToMainThreadJob(Job mainThreadJob)
		{
			mSignal = new AutoResetEvent(false);
			mMainThreadJob = mainThreadJob;
		}

		public override void Destroy()
		{
			mSignal.Set();
		}

		public override bool DoWork()
		{
			// Returning false re-queues the wrapper, not the inner job, so the blocked caller
			// keeps waiting across Update calls.
			bool isFinished = mMainThreadJob.DoWork();
			if (isFinished == true)
			{
				mSignal.Set();
			}
			return isFinished;
		}
	}

	/// <summary>
	/// Returns and removes the earliest-queued job without a dependency, so ready jobs run in
	/// insertion order; returns null when the list is empty or all are blocked.
	/// </summary>
	private Job GetReadyMainThreadJob()
	{
		lock (mMainThreadLockObject)
		{
			for (int i = mMainThreadWaitingJobs.Count, j = 0; j < i; ++j)
			{
				if (!mMainThreadWaitingJobs[j].HasDependency)
				{
					Job job = mMainThreadWaitingJobs[j];                    
					mMainThreadWaitingJobs.Remove(job);
					return job;
				}
			}
		}

		return null;
	}

	private Job GetReadyBackgroudThreadJob()
	{
		lock(mBackgroundThreadLockObject)
		{
			for (int i = mBackgroundThreadWaitingJobs.Count, j = 0; j < i; j++)
			{
				if (!mBackgroundThreadWaitingJobs[j].HasDependency)
				{
					Job job = mBackgroundThreadWaitingJobs[j];                    
					mBackgroundThreadWaitingJobs.Remove(job);
					return job;
				}
			}
		}

		return null;
	}

	private List<Job> mMainThreadWaitingJobs;
	private List<Job> mBackgroundThreadWaitingJobs;
	private object mMainThreadLockObject;
	private object mBackgroundThreadLockObject;
	private WorkerThread[] mBackgroundThreads;
	private Job mMainThreadActiveJob = null;
	private int mMainThreadId;
}
