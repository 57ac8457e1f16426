/*
 * Keeps one level's leaderboard and its expiry. Add keeps the list sorted by descending score with
 * one entry per FBID, drops the lowest entry once the count passes MAX_LEADERS, and sets the
 * expiry to one day after the call in local time. Write and Read give the board a binary form that
 * LeaderboardManager nests in its save file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Leaderboard
{

	[Serializable]
	public class LeaderboardForLevel : IComparer
	{
		public static int MAX_LEADERS = 4;

		private List<Leader> mLeaders;
		private DateTime mExpires;

		public LeaderboardForLevel()
		{
			mLeaders = new List<Leader>(MAX_LEADERS);
		}

		/// <summary>
		/// Higher scores sort first and nulls come before everything; equal scores compare as 0, so
		/// their order after Sort is not fixed.
		/// </summary>
		public int Compare(object i_lhs, object i_rhs)
		{
			if (i_lhs == null && i_rhs == null) return 0;
			if (i_lhs == null) return -1;
			if (i_rhs == null) return 1;

			Leader lhs = (Leader)i_lhs;
			Leader rhs = (Leader)i_rhs;

			if (lhs == null && rhs == null) return 0;
			if (lhs == null) return -1;
			if (rhs == null) return 1;

			if (lhs.Score == rhs.Score) return 0;
			if (lhs.Score > rhs.Score) return -1;

			return 1;
		}

		public bool IsExpired()
		{
			return DateTime.Now > mExpires;
		}

		public Leader[] ToArray()
		{
			return mLeaders.ToArray();
		}

		public void Add(Leader i_leader)
		{
			if (mLeaders.Contains(i_leader))
			{
				for (int i = 0; i < mLeaders.Count; i++)
				{
					// Contains matched by FBID through Leader.Equals; the existing entry keeps the
					// higher of the two scores.
					if (mLeaders[i].FBID == i_leader.FBID && mLeaders[i].Score < i_leader.Score)
					{
						mLeaders[i].Score = i_leader.Score;
					}
				}
			}
			else
			{
				mLeaders.Add(i_leader);
			}

			Sort();
			mExpires = DateTime.Now.AddDays(1);

			// Example: with MAX_LEADERS 4 and scores 90, 80, 70, 60, adding 75 sorts to 90, 80,
			// 75, 70, 60 and the trailing 60 is removed.
			if (mLeaders.Count > MAX_LEADERS)
			{
				mLeaders.RemoveAt(MAX_LEADERS);
			}
		}

		public void Add(List<Leader> i_leaders)
		{
			for (int i = 0; i < i_leaders.Count; i++)
			{
				Add(i_leaders[i]);
			}
		}

		public void Remove(Leader i_leader)
		{
			mLeaders.Remove(i_leader);
		}

		public void Remove(string i_id)
		{
			for (int i = 0; i < mLeaders.Count; i++)
			{
				if (mLeaders[i].FBID == i_id)
				{
					mLeaders.RemoveAt(i);
					return;
				}
			}
		}

		public void Sort()
		{
			mLeaders.Sort(Compare);
		}

		public void Write(BinaryWriter i_writer)
		{
			// Layout: Int64 expiry, Int32 count, then per entry a presence flag followed by a
			// length-prefixed FBID and an Int32 score; a null FBID is written as empty, so it
			// reads back empty.
			i_writer.Write(mExpires.ToBinary());
			i_writer.Write(mLeaders.Count);
			for (int i = 0; i < mLeaders.Count; i++)
			{
				Leader leader = mLeaders[i];
				i_writer.Write(leader != null);
				if (leader != null)
				{
					i_writer.Write(leader.FBID ?? string.Empty);
					i_writer.Write(leader.Score);
				}
			}
		}

		public static LeaderboardForLevel Read(BinaryReader i_reader)
		{
			LeaderboardForLevel lfl = new LeaderboardForLevel();
			// Fields must be read in exactly the order Write produced them; entries are added as
			// stored, with no sorting or trimming.
			lfl.mExpires = DateTime.FromBinary(i_reader.ReadInt64());
			int count = i_reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				if (!i_reader.ReadBoolean())
				{
					lfl.mLeaders.Add(null);
					continue;
				}
				string id = i_reader.ReadString();
				int score = i_reader.ReadInt32();
				lfl.mLeaders.Add(new Leader(score, id));
			}
			return lfl;
		}
	}

	[Serializable]
	public class Leader
	{
		public string FBID;
		public int Score;

		public Leader(int i_score, string i_id)
		{
			FBID = i_id;
			Score = i_score;
		}

		public override bool Equals(object obj)
		{
            if (obj == null) { return false; }
            Leader letter = (Leader)obj;
            if (letter == null) { return false; }
            return letter.FBID == FBID;
		}
	}
}
