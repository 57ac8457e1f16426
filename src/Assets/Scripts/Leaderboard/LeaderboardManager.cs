/*
 * Caches leaderboards per level in a dictionary keyed by the level number as a decimal string. The
 * cache is persisted to a binary file under DataManager's PDP_PATH. AccountManager is asked for
 * fresh data when a level's entry is missing or expired. All access goes through static methods
 * that create the single instance on demand, and PrepLeadersAtLevel stores the level and callback
 * that InnerCallback later uses.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace Leaderboard
{
	public class LeaderboardManager
	{
		private static string FILE_NAME = "Leaderboard.bin";

		private static LeaderboardManager _instance;

		private Dictionary<string, LeaderboardForLevel> mLeaderboards;

		private ServerManager.ResultCallback mCallback;

		private int mCurrentLevel;

		private LeaderboardManager()
		{
			mLeaderboards = new Dictionary<string, LeaderboardForLevel>();
		}

		public static void Save()
		{
			// Nothing is written when the cache is empty, so an existing file is left as it was.
			if (_instance == null || _instance.mLeaderboards.Count == 0)
			{
				return;
			}

			// Create file
			string filePath = DataManager.Instance.PDP_PATH + FILE_NAME;
			try
			{
				// FileMode.Create truncates any old file; the layout is an Int32 level count, then
				// each key string followed by that level's block.
				using (FileStream fs = new FileStream(filePath, FileMode.Create))
				using (BinaryWriter writer = new BinaryWriter(fs))
				{
					// Save the file
					writer.Write(_instance.mLeaderboards.Count);
					foreach (KeyValuePair<string, LeaderboardForLevel> pair in _instance.mLeaderboards)
					{
						writer.Write(pair.Key);
						pair.Value.Write(writer);
					}
				}
			}
			catch (System.Exception e)
			{
				Debug.Log("Leaderboard save failure: " + e.Message);
			}
		}

		public static bool Initialize()
		{
			Logger.Log ("Leaderboard Manager Init.", Logger.Level.INFO);
			Instance();

			// Open file
			string filePath = DataManager.Instance.PDP_PATH + FILE_NAME;
			if (!File.Exists(filePath))
			{
				return true;
			}
			try
			{
				using (FileStream fs = new FileStream(filePath, FileMode.Open))
				using (BinaryReader reader = new BinaryReader(fs))
				{
					int count = reader.ReadInt32();
					// Built apart and swapped in only after the whole file reads, so a failed read
					// leaves the current cache in place; load failures still return true.
					Dictionary<string, LeaderboardForLevel> leaderboards = new Dictionary<string, LeaderboardForLevel>();
					for (int i = 0; i < count; i++)
					{
						string key = reader.ReadString();
						leaderboards[key] = LeaderboardForLevel.Read(reader);
					}
					_instance.mLeaderboards = leaderboards;
				}
			}
			catch (System.Exception e)
			{
				Debug.Log("Leaderboard load failure: " + e.Message);
				return true;
			}

			return true;
		}

		public static void PrepLeadersAtLevel(int i_level, ServerManager.ResultCallback i_callback = null)
		{
			Instance();
			_instance.mCurrentLevel = i_level;
			// Kept on the instance, so a later call replaces the level and callback before an
			// earlier server reply reaches InnerCallback.
			_instance.mCallback = i_callback;

			// Update server
			if (_instance.mLeaderboards.ContainsKey(i_level.ToString()))
			{
				if (!_instance.mLeaderboards[i_level.ToString()].IsExpired())
				{
					// A fresh cache answers synchronously: the callback runs before this method
					// returns.
					_instance.InnerCallback(true);
					return;
				}
				else
				{
					Logger.Log("Leaderboard is Expired", Logger.Level.FLOW, LogTag.Server);
				}
			}
			AccountManager.Instance.GetLeaderboard(i_level, _instance.InnerCallback);
		}

		public static bool LeaderBoardExpired(int i_level)
		{
			Instance();

			if (!_instance.mLeaderboards.ContainsKey(i_level.ToString()))
			{ return true; }
			return _instance.mLeaderboards[i_level.ToString()].IsExpired();
		}

		public static Leader[] LeaderArrayAtLevel(int i_level)
		{
			Instance();

			if (!_instance.mLeaderboards.ContainsKey(i_level.ToString()))
			{ return new Leader[0]; }
			return _instance.mLeaderboards[i_level.ToString()].ToArray();
		}

		public static void AddToLeaderboard(string i_level, List<Leader> i_leaders)
		{
			Instance();

			if (_instance.mLeaderboards.ContainsKey(i_level))
			{
				_instance.mLeaderboards[i_level].Add(i_leaders);
			}
			else
			{
				LeaderboardForLevel lfl = new LeaderboardForLevel();
				lfl.Add(i_leaders);
				// The key is the string as given; ToString on a string returns it unchanged.
				_instance.mLeaderboards.Add(i_level.ToString(), lfl);
			}
		}

		public static void AddToLeaderboard(int i_level, List<Leader> i_leaders)
		{
			Instance();

			if (_instance.mLeaderboards.ContainsKey(i_level.ToString()))
			{
				_instance.mLeaderboards[i_level.ToString()].Add(i_leaders);
			}
			else
			{
				LeaderboardForLevel lfl = new LeaderboardForLevel();
				lfl.Add(i_leaders);
				_instance.mLeaderboards.Add(i_level.ToString(), lfl);
			}
		}

		public static void RemoveLeaderboard(int i_level)
		{
			Instance();

			if (_instance.mLeaderboards.ContainsKey(i_level.ToString()))
			{
				_instance.mLeaderboards.Remove(i_level.ToString());
			}
		}

		private void InnerCallback(bool i_result)
		{
			if (!HaveNextLevel(mCurrentLevel))
			{
				// When the next level lacks a fresh cache, asks AccountManager for leaderboards
				// with the current level and the current level plus five, passing no callback.
				AccountManager.Instance.GetLeaderboard(mCurrentLevel, mCurrentLevel + 5, null);
			}


			if (mCallback != null)
			{
				mCallback(i_result);
			}
		}

		private bool HaveNextLevel(int i_current)
		{
			int next = i_current + 1;

			// Past the last level there is nothing to prefetch, so it counts as present. Example:
			// with 10 entries, level 10 gives next 11 and returns true.
			if (next > Game.Instance.Progress.mLevelIdToUltOrder.Count)
			{
				return true;
			}

			if (!mLeaderboards.ContainsKey(next.ToString()) || mLeaderboards[next.ToString()].IsExpired())
			{
				return false;
			}
			return true;
		}

		private static void Instance()
		{
			if (_instance == null)
			{
				_instance = new LeaderboardManager();
			}
		}
	}
}
