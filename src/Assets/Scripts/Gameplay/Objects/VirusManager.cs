/*
 * Tracks the board's virus obstacle tiles and spreads them onto neighbouring color tiles.
 * FindValids calls FindVirus to rebuild the square list from the grid before each spread decision,
 * so the list follows board changes. The first GetAngry call only arms the virus, and each later
 * call while it is armed runs Spread, which infects at most one random open neighbour. A normal
 * spread that finds no open neighbour raises mRage, and RageSpread then spends that rage one
 * infection at a time.
 */
using UnityEngine;
using System.Collections.Generic;

public class VirusManager 
{
	/// <summary>
	/// Pending rage infections: raised by a blocked normal spread and spent by RageSpread.
	/// </summary>
	private int mRage;
	/// <summary>
	/// Armed flag: set by GetAngry and cleared by Spread, by CalmDown, or when no neighbour can be
	/// infected.
	/// </summary>
	private bool mAngry;
	private List<int> mVirusSquares = new List<int>();
	
	public VirusManager()
	{
		FindVirus();
	}

	public bool Enraged 
	{
		get
		{
			// The getter clamps negative rage back to zero before testing it.
			if(mRage < 0){
				mRage = 0;
			}
			return mRage > 0;
		}
	}

	public void FindVirus()
	{
		mVirusSquares.Clear();
		// Scans every grid index and keeps those holding a Virus obstacle; clearing the list first
		// drops tiles that are gone.
		for(int i=0; i < Game.Instance.CurrentLevel.Data.Grid.Count; i++){
			if(Globals.Grid.GetObstacleTileAt(i) != null){
				if(Globals.Grid.GetObstacleTileAt(i).Type == BoardTileType.Virus){
					mVirusSquares.Add(i);
				}
			}

		}
	}
	
	public void GetAngry()
	{
		// Spread still sees mAngry as true here, so it goes ahead; the flag is set again just
		// after.
		if(mAngry){
			Spread();
		}
		mAngry = true;
	}
	
	public void CalmDown()
	{
		mAngry = false;
		FindVirus();
	}
	
	
	public void Spread()
	{
		// No spreading once the level is out of time in Speed mode, or out of moves in every other
		// mode.
		if(Globals.Level.Data.Mode == LevelModeType.Speed){
			if(Globals.Level.Goals.TimeRemaining <= 0f) {
				return;
			}
		}
		else{
			if(Globals.Level.Goals.MovesRemaining <= 0) {
				return;
			}
		}

		if(mVirusSquares.Count == 0 || !mAngry){
			return;
		}

		// With no free neighbour at all, anger and rage both reset.
		if(FindValids().Count == 0){
			mAngry = false;
			mRage = 0;
			return;
		}

		mAngry = false;
		InfectIndexInGroup();
	}
	
	public void RageSpread()
	{
		if(mVirusSquares.Count == 0){
			Logger.Log("ERROR: RageSpread is being called with no Virus present!", LogType.Error);
			return;
		}

		if(FindValids().Count == 0){
			mRage = 0;
			mAngry = false;
			return;
		}

		// Each successful infection costs one rage point; a failed one ends the rage outright.
		if(InfectIndexInGroup(true)){
			mRage--;
		}
		else{
			mRage = 0;
		}


		// Recurses while rage remains, so mRage 3 gives up to three infections.
		if(Enraged){
			RageSpread();
		}
	}
	
	public bool InfectIndexInGroup(bool rage = false)
	{
		// Get the valids, filter to open spaces, select one at random, apply thorn to it.
		List<int> list = Globals.Board.NullOrLockedFilter(FindValids());
		if(list.Count == 0){
			// Only a blocked normal spread builds rage; a rage spread never adds to it.
			if(!rage){
				mRage ++;
			}
			return false;
		}
		
		// The integer Random.Range excludes its max, so any entry from 0 to Count-1 can be picked.
		int spot = list[UnityEngine.Random.Range(0, (list.Count))];
		
		GameTile t = Globals.Grid.GetGameTileAt(spot);
		if(t == null){
			Logger.Log("ERROR: Virus was called to spread on a null GameTile square.", LogType.Error);
			return false;
		}
		// Locks the tile, records it as virus, raises the ClearThorns target by one, then places
		// the obstacle.
		t.Lock();
		mVirusSquares.Add(spot);
		Globals.Level.Goals.ChangeClearAllTarget(ObjectiveType.ClearThorns, 1);
		Game.Instance.CurrentLevel.Board.CreateObstacleOnGrid(spot, BoardTileType.Virus);
		return true;
	}
	
	public int FindThornsIndexFromList(List<int> indices)
	{
		// Check list of indicies, return the first one we find.
		for(int i = 0; i < indices.Count; i++){
			// Returns the first index, in the caller's order, that is a virus square, or -1 if
			// there is none.
			if(mVirusSquares.Contains(indices[i])){
				return indices[i];
			}
		}
		
		return -1;
	}
	
	
	private List<int> FindValids()
	{
		FindVirus();
		// Check the spaces around us, remove any that are full. Return the list.
		List<int> indices = Globals.Grid.GetIndicesAdjacentToGroup(mVirusSquares);

		// Walks backwards so RemoveAt never shifts an entry that is still unchecked; only
		// existing, obstacle-free color tiles survive.
		for(int i = indices.Count-1; i >= 0; i--){
			if(Globals.Grid.GetObstacleTileAt(indices[i]) != null)
			{
				indices.RemoveAt(i);
			}
			else
			{
				GameTile t = Globals.Grid.GetGameTileAt(indices[i]);
				if(t == null){
					indices.RemoveAt(i);
					continue;
				}

				if(!t.IsColorTile){ 
					indices.RemoveAt(i);
				}
			}
		}
		return indices;
	}
}
