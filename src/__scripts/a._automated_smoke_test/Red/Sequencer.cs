using System;
using System.Collections.Generic;

namespace Red
{
	// Runs sequences of Red actions one after another on the game clock.
	// An action waits until CanStart is true; when the queued actions are done the next Setup runs
	// (it may queue more); when nothing is left the sequence completes. A killed sequence, or one whose action
	// failed, starts nothing more and completes once its running action is done (its on-complete actions run).
	public class Sequencer
	{
		public class Sequence
		{
			public int Id;
			public string Name;
			public string Group;

			private Queue<BaseAction> mActions = new Queue<BaseAction>();
			private Queue<Setup> mSetups = new Queue<Setup>();
			private List<Action> mOnComplete = new List<Action>();
			private BaseAction mCurrent = null;
			private bool mPlaying = false;
			private bool mDone = false;
			private bool mKilled = false;

			public bool Done { get { return mDone; } }

			public void AddAction(BaseAction action)
			{
				if (string.IsNullOrEmpty(action.Group))
				{
					action.Group = Group;
				}
				mActions.Enqueue(action);
			}

			public void AddSetup(Setup setup)
			{
				mSetups.Enqueue(setup);
			}

			public void AddOnCompleteAction(Action onComplete)
			{
				mOnComplete.Add(onComplete);
			}

			public void Play()
			{
				mPlaying = true;
				Update();
			}

			public void Kill()
			{
				mKilled = true;
			}

			public void Update()
			{
				while (mPlaying && !mDone)
				{
					if (mCurrent != null)
					{
						if (!mCurrent.Finished)
						{
							return;
						}
						if (mCurrent.Failed)
						{
							Logger.Log("[Sequencer]: " + Name + " stopped, " + mCurrent.Name + " failed", LogLevel.Severe, LogTag.AutoPlayer);
							mKilled = true;
						}
						mCurrent = null;
					}
					if (mActions.Count > 0 && !mKilled)
					{
						if (!mActions.Peek().CanStart())
						{
							return;
						}
						mCurrent = mActions.Dequeue();
						mCurrent.Start();
					}
					else if (mSetups.Count > 0 && !mKilled)
					{
						mSetups.Dequeue().Run();
					}
					else
					{
						mDone = true;
						for (int i = 0; i < mOnComplete.Count; i++)
						{
							mOnComplete[i]();
						}
					}
				}
			}
		}

		private static Sequencer _instance = null;

		public static Sequencer Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Sequencer();
				}
				return _instance;
			}
		}

		private Dictionary<int, Sequence> mSequences = new Dictionary<int, Sequence>();
		private int mNextId = 1;

		public static int CreateSeq(string name, string group)
		{
			GameClock.Ensure();
			Sequence seq = new Sequence();
			seq.Id = Instance.mNextId++;
			seq.Name = name;
			seq.Group = group;
			Instance.mSequences[seq.Id] = seq;
			return seq.Id;
		}

		public static Sequence Seq(int id)
		{
			Sequence seq;
			if (!Instance.mSequences.TryGetValue(id, out seq))
			{
				Logger.Log("[Sequencer]: no sequence " + id, LogLevel.Severe, LogTag.AutoPlayer);
			}
			return seq;
		}

		// Stops the sequences of a group from starting anything more; running actions are left to finish, then they complete.
		public void SoftKillGroup(string group)
		{
			foreach (Sequence seq in mSequences.Values)
			{
				if (seq.Group == group)
				{
					seq.Kill();
				}
			}
		}

		// Called once a frame by GameClock.
		public void Update()
		{
			if (mSequences.Count == 0)
			{
				return;
			}
			List<Sequence> sequences = new List<Sequence>(mSequences.Values);
			for (int i = 0; i < sequences.Count; i++)
			{
				sequences[i].Update();
				if (sequences[i].Done)
				{
					mSequences.Remove(sequences[i].Id);
				}
			}
		}
	}
}
