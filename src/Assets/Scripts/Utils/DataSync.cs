/*
 * Serializable data holders for file locks, test settings, tuning values and player profiles, with
 * almost no logic of their own. TestData and TuningData inherit the shared header fields from
 * DataFile. TuningData groups its settings into per-area sections, and its constructor creates
 * each one. Several classes create their collections when they are constructed, so a new instance
 * starts with empty collections rather than nulls.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FileLockData
{
	public Dictionary<string, string> Locks;
}

[Serializable]
public class TestData : DataFile
{
	public RetentionSystemType Type;
}

public class TuningData : DataFile
{
	// everything else
	public URLData URL;
	public ScoreTuningData Scoring;
	public BoardTuningData Board;
	public LivesTuningData Lives;
	public StoreTuningData Store;
	public GameplayTuningData Gameplay;
	public PowerupTuningData UnlockPowerUp;

	public int TimeOutLength; 

	//constructor to make sure no nulls
	public TuningData()
	{
		// Only the seven sections are created here; TimeOutLength keeps its default of 0 until it
		// is set.
		URL = new URLData();
		Scoring = new ScoreTuningData();
		Board = new BoardTuningData();
		Lives = new LivesTuningData();
		Store = new StoreTuningData();
		Gameplay = new GameplayTuningData ();
		UnlockPowerUp = new PowerupTuningData();
	}
}

[Serializable]
public class URLData
{
	public string SupportURL;
	public string RateURL;
	public string PrivacyPolicyURL;
	public string TwitterMessage;
	public string FacebookMessage;
	public string OtherMediaMessage;
	public string InviteFriendsURL;
	public string InviteFriendsImageURL;
	public string AndroidRateURL;
}

[Serializable]
public class	ScoreTuningData
{
	/// <summary>
	/// Looks up a score category by key. A missing key gives false with val = 0, and a present key
	/// gives true with its stored value. A null name throws, because Dictionary keys cannot be
	/// null.
	/// </summary>
	public bool GetIntValue( string name, out int val )
	{
		// The out parameter must be assigned before the early return, so it is set to 0 first.
		val = 0;
		if( !ScoreCategories.ContainsKey( name ) )
			return false;
		val = ScoreCategories[ name ];
		return true;
	}

	public int ScorePerTile;
	public int ScorePerBoostedTile;
	public int ScorePerLetter;
	public int ScorePerStarFallTile;
	public int BoostTypeNormal;
	public int BoostTypeColorPurge;
	public int ScorePerSolveLetter;
	public Dictionary<string, int> ScoreCategories = new Dictionary<string, int>();

}

[Serializable]
public class	BoardTuningData
{
	public float	MaxBoardSize;
	public float	BoardSizeScalar;
	public float	GapBetweenBoardAndBottom;
	public float	GapBetweenBoardAndButton;
	public float	GapBetweenQuoteAndTop;
	public float	GapBetweenButtonAndQuote;
	public float	QuoteLetterHeight;
	public float	SolveButtonHeight;
	public float	Header;
	public float	Footer;
}

[Serializable]
public class	LivesTuningData
{
	//gain life
	public int		MinutesToGainLife;
	public int		MinMinutesForGainLifeNotification;

	//filling
	public int 		StartingLives;
	public int 		MaxLives;
}

[Serializable]
public class	StoreTuningData
{
	/// <summary>
	/// Starts as an empty list, so callers can count or enumerate it on a new instance.
	/// </summary>
	public List<int>	TierThreshold = new List<int>();
	public string	MaxTimeToDropTier;
	public string	MinTimeToDropTier;
}

[Serializable]
public class GameplayTuningData
{
	public float HintThreashold;
}

[Serializable]
public class PowerupTuningData
{
	public PowerupTuningData() : base()
	{
		// Creates the dictionary here, so lookups on a new instance find no entries rather than
		// hitting a null.
		UnlockedAt = new Dictionary<string, int>();
	}

	public Dictionary<string, int>	UnlockedAt;
}

[Serializable]
public class DataFile
{
	public int Version;
	public DataSource Source;
	public int Branch;
	public string Special;
	public BuildType BuildSource;
}


[Serializable]
public class ProfileData
{
	/// <summary>
	/// Both dictionaries start empty; account_id stays null and lives_refill stays 0 until they are
	/// assigned.
	/// </summary>
	public ProfileData()
	{
		level_scores = new Dictionary<string, int>();
		packs = new Dictionary<string, bool> ();
	}

	public int 							lives_refill;
	public Dictionary<string, int> 		level_scores;
	public Dictionary<string, bool>		packs;
	public string						account_id;
}
