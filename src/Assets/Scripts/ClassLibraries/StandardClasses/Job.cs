using System.Collections.Generic;

// A unit of work for the JobQueue. DoWork returns false to be run again later; a job waits while
// any job it depends on has not finished.
public abstract class Job
{
	private List<Job> mDependencies = new List<Job>();

	public bool HasDependency
	{
		get
		{
			lock (mDependencies)
			{
				return mDependencies.Count > 0;
			}
		}
	}

	public abstract bool DoWork();

	public void AddDependency(Job job)
	{
		lock (mDependencies)
		{
			if (job != null && job != this && !mDependencies.Contains(job))
			{
				mDependencies.Add(job);
			}
		}
	}

	// Called when a job this one waits on has finished.
	public void ClearDependency(Job job)
	{
		lock (mDependencies)
		{
			mDependencies.Remove(job);
		}
	}

	public virtual void Destroy()
	{
		lock (mDependencies)
		{
			mDependencies.Clear();
		}
	}
}
