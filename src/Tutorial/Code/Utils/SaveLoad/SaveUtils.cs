/*
 * Static helpers that read and write named values in the game's save data through SaveLoadManager.
 * They cover level results, avatar pictures, audio mute flags, rating prompts, offers, purchases,
 * retention, data versions and time stamps. Each helper takes a file from
 * SaveLoadManager.Instance, either GetSaveLoadFile (local) or GetStaticSaveLoadFile (static), so
 * every key lives in one of two stores. It then looks up a record by name and a field by name, and
 * reads or writes that field's Integer, Boolean, String or Int64 value. Most writers follow the
 * change with RequestSave, and most time stamps are kept as tick counts in String fields that are
 * read back as UTC. Several methods act as both getter and setter: the default argument means
 * read, and any other value means write.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Holds no state of its own: every value lives in SaveLoadManager's files, so callers see each
/// other's writes at once, and persisting them is left to SaveLoadManager.
/// </summary>
public class SaveUtils {

	/// <summary>
	/// Builds a LevelSaveData from the record keyed by the id plus "_Results" (id 42 gives
	/// "42_Results"). The record is requested with false, so a level with no such record, or a null
	/// file, returns the fresh LevelSaveData with its defaults.
	/// </summary>
	public static LevelSaveData GetLevelSaveData(long id) {
		LevelSaveData data = new LevelSaveData();
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
		if (file != null) {
			SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord(id + "_" + "Results", false);
			if (record != null) {
				// Score and Stars are the field names SaveLevelResults writes, and AlreadyBeat
				// comes from SetAlreadyBeat; renaming a key on one side separates the reader from
				// the writer.
				data.Score = record.GetSaveLoadField("Score", true).Integer;
				data.StarCount = record.GetSaveLoadField("Stars", true).Integer;
				data.AlreadyBeat = record.GetSaveLoadField("AlreadyBeat", true).Boolean;
			}
		}
		return data;
	}

	/// <summary>
	/// Writes score and stars into the level's "_Results" record through SetFieldIfGreater, not a
	/// plain assignment, and leaves AlreadyBeat and Attempts in that record untouched.
	/// </summary>
	public static void SaveLevelResults(long level, int score, int stars) {
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(level + "_" + "Results", true);
		if (record != null) {
			record.SetFieldIfGreater("Score", score);
			record.SetFieldIfGreater("Stars", stars);
		}
		// The save is requested even when no record came back, so every call asks for one.
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// A level with no "_Results" record yet reads as not beaten.
	/// </summary>
	public static bool GetAlreadyBeat(long id) {
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(id + "_" + "Results", false);
		if (record != null) {
			return record.GetSaveLoadField("AlreadyBeat", true).Boolean;
		}
		return false;
	}

	/// <summary>
	/// Writes the same AlreadyBeat field that GetLevelSaveData and GetAlreadyBeat read, but passes
	/// true where those readers pass false.
	/// </summary>
	public static void SetAlreadyBeat(long id, bool beat) {
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(id + "_" + "Results", true);
		if (record != null) {
			SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("AlreadyBeat", true);
			field.Boolean = beat;
		}
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Attempts sits in the level's "_Results" record beside the score; a level with no record
	/// reads as 0 attempts.
	/// </summary>
	public static int GetAttempts(long id) {
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(id + "_" + "Results", false);
		if (record != null) {
			return record.GetSaveLoadField("Attempts", true).Integer;
		}
		return 0;
	}
	
	public static void IncrementAttempts(long id) {
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(id + "_" + "Results", true);
		if (record != null) {
			// The ++ reads and then writes the field's Integer property, so the stored count moves
			// up by one, for example from 4 to 5.
			record.GetSaveLoadField("Attempts", true).Integer++;
		}
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Puts Attempts back to 0 without touching Score, Stars or AlreadyBeat in the same record.
	/// </summary>
	public static void ResetAttempts(long id) {
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(id + "_" + "Results", true);
		if (record != null) {
			record.GetSaveLoadField("Attempts", true).Integer = 0;
		}
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// With id 0, the default, this parses the Progress record's LastCompletedLevelID string into a
	/// long. Any other id is stored as its decimal string, saved and returned; storing 1055 writes
	/// "1055" and returns 1055. Because 0 means read, 0 itself cannot be stored here.
	/// </summary>
	public static long LastCompletedLevelID(long id = 0) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Progress", true).GetSaveLoadField("LastCompletedLevelID", true);
		if (id == 0) {
			return Utils.StringToLong(field.String);
		} else {
			field.String = id.ToString();
			SaveLoadManager.Instance.RequestSave();
			return id;
		}
	}

	/// <summary>
	/// Returns the picture from FacebookManager at the large or normal size when it reports having
	/// one. Only when that is missing or null does it fall back to the name in the Avatar record's
	/// ImgName, loaded through GetPictureTexture.
	/// </summary>
	public static Texture2D GetCurrentPictureTexture(bool large = false) {
		Texture2D pic = null;

		if(FacebookManager.Instance.HasAvatarTexture) {
			Logger.Log("Facebook thinks it has the avatar.");
			if(large) {
				pic = FacebookManager.Instance.GetProfilePictureBySize(PictureSize.large);
			} else {
				pic = FacebookManager.Instance.GetProfilePictureBySize(PictureSize.normal);
			}

			if(pic != null) {
				return pic;
			}
		}
		
		Logger.Log("Using the default facebook image.");
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Avatar", true);
		string imgName = record.GetSaveLoadField("ImgName", true).String;
		// A stored name shorter than three characters is treated as missing: it is replaced by
		// Default1 and saved, so later calls read Default1 directly.
		if (imgName.Length < 3) {
			imgName = "Default1";
			record.GetSaveLoadField("ImgName", true).String = imgName;
			SaveLoadManager.Instance.RequestSave();
		}
		return GetPictureTexture(imgName, large);
	}

	/// <summary>
	/// The name "Downloaded" is read from PDP_PATH as Downloaded_large.png or Downloaded_small.png.
	/// Every other name, and "Downloaded" when that file is absent, loads from Resources under
	/// Game/Sprites with a _large or _small suffix; Default2 at small size gives
	/// Game/Sprites/Default2_small.
	/// </summary>
	public static Texture2D GetPictureTexture(string name, bool large = false) {
		// The 200 by 200 size is only a starting point: LoadImage resizes the texture to match the
		// PNG, and on the Resources path this object is replaced by the loaded asset.
		Texture2D pic = new Texture2D(200, 200);
		if (name == "Downloaded") {
			string texPath = DataManager.Instance.PDP_PATH + name + (large ? "_large" : "_small") + ".png";
			if (System.IO.File.Exists(texPath)) {
				byte[] load = System.IO.File.ReadAllBytes(texPath);
				pic.LoadImage(load);
				return pic;
			}
		} 
		
		// This block is reached for "Downloaded" only when its file was missing. The name falls
		// back to Default1, and that choice is written to the Player record's AvatarPic field.
		if (name == "Downloaded") { //if we still haven't been able to fetch the the downloaded pic then we won't be able to
			Logger.Log("Error! Could not fetch "+ (large ? "LARGE" : "SMALL") +" downloaded image from persistent data path!", 3);
			name = "Default1";
			SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("AvatarPic", true).String = name;
			SaveLoadManager.Instance.RequestSave();
		}


		string postFix = large ? "_large" : "_small";
		// Resources.Load returns null when no asset matches the path, so callers can receive null
		// from this method.
		pic = Resources.Load<Texture2D>("Game/Sprites/" + name + postFix);
		return pic;
	}

	/// <summary>
	/// Steps the avatar choice one slot forward or back through slots 0 to 2, wrapping at both
	/// ends. Slot 0 is the downloaded picture and is kept only while FacebookManager reports an
	/// active login; otherwise the step is repeated once to skip it. Slots 1 and 2 store ImgName
	/// Default1 or Default2.
	/// </summary>
	public static void SetPictureToNext(bool increment) {
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Avatar", true);
		int index = record.GetSaveLoadField("Index", true).Integer;
		index += increment ? 1 : -1;
		if(index > 2) {
			index = 0;
		}
		if(index < 0)  {
			index = 2;
		}
		// Examples: going forward from 2 wraps to 0, and with no active login it moves on to 1 and
		// stores Default1. Going back from 1 reaches 0, then -1, which wraps to 2 and stores
		// Default2.
		if(index == 0) {
			if(!FacebookManager.Instance.IsActiveLoggedIn) {
				index += increment ? 1 : -1;
				if(index > 2) {
					index = 0;
				}
				if(index < 0)  {
					index = 2;
				}
			} else {
				// With an active login, slot 0 stores the name Downloaded, which GetPictureTexture
				// reads from the persistent data path. The early return keeps the Default name
				// below from being written.
				record.GetSaveLoadField("ImgName", true).String = "Downloaded";
				record.GetSaveLoadField("Index", true).Integer = index;
				SaveLoadManager.Instance.RequestSave();
				return;
			}
		}
		record.GetSaveLoadField("ImgName", true).String = "Default" + index;
		record.GetSaveLoadField("Index", true).Integer = index;
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Puts the avatar on slot 0 with the Downloaded name directly, without the login check that
	/// SetPictureToNext makes.
	/// </summary>
	public static void SetPictureToFacebook() {
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Avatar", true);
		record.GetSaveLoadField("Index", true).Integer = 0;
		record.GetSaveLoadField("ImgName", true).String = "Downloaded";
	}

	/// <summary>
	/// Makes a sprite from the PNG named by the ID under PDP_PATH (ID abc gives abc.png). Without
	/// that file it uses the small Default1 texture from Resources. The sprite covers the whole
	/// texture, with its pivot at the centre.
	/// </summary>
	public static Sprite GetFriendPicture(string ID) {
		// The 2 by 2 size is only a starting size; LoadImage resizes the texture to the image.
		Texture2D pic = new Texture2D(2,2);
		string filepath = DataManager.Instance.PDP_PATH + ID + ".png";
		if (System.IO.File.Exists(filepath)) {
			byte[] load = System.IO.File.ReadAllBytes(filepath);
			pic.LoadImage(load);
		} else {
			pic = GetPictureTexture("Default1");
		}
		Rect rect = new Rect(0, 0, pic.width, pic.height);
		return Sprite.Create(pic, rect, new Vector2(0.5f, 0.5f));
	}
	
	/// <summary>
	/// Reading also applies the setting. A true stored flag is taken as muted and sets MusicManager
	/// and the AudioManager Music cue type to volume 0; false sets both to 1. So just asking for
	/// the value changes the live volume.
	/// </summary>
	public static bool GetMusicMuted() {
		bool muted = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Music", true).GetSaveLoadField("Enabled", true).Boolean;
		MusicManager.Instance.SetVolume(muted ? 0:1);
		AudioManager.Instance.SetVolume(AudioCue.CueType.Music, muted ? 0:1);
		return muted;
	}
	/// <summary>
	/// Uses the same pattern for effects: the Sounds flag drives only the AudioManager Effect
	/// volume.
	/// </summary>
	public static bool GetSoundMuted() {
		bool muted = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Sounds", true).GetSaveLoadField("Enabled", true).Boolean;
		AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, muted ? 0:1);
		return muted;
	}

	/// <summary>
	/// Stores state in the Music record's Enabled field, which GetMusicMuted reads as muted, so
	/// true here means silence: volume 0 on MusicManager and on the Music cue type.
	/// </summary>
	public static void SetMusicMuted(bool state) {
		SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Music", true).GetSaveLoadField("Enabled", true).Boolean = state;
		SaveLoadManager.Instance.RequestSave();
		MusicManager.Instance.SetVolume(state ? 0:1);
		AudioManager.Instance.SetVolume(AudioCue.CueType.Music, state ? 0:1);
	}

	/// <summary>
	/// Stores the effects flag; true sets the Effect cue type to volume 0 at once.
	/// </summary>
	public static void SetSoundMuted(bool state) {
		SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Sounds", true).GetSaveLoadField("Enabled", true).Boolean = state;
		SaveLoadManager.Instance.RequestSave();
		AudioManager.Instance.SetVolume(AudioCue.CueType.Effect, state ? 0:1);
	}

	/// <summary>
	/// Reads ConvInv from the static file and returns false at any step where the file, record or
	/// field comes back null, so a missing store reads as not converted.
	/// </summary>
	public static bool GetHasConvertedInventorySave() {
		SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetStaticSaveLoadFile();
		if(saveFile == null) {
			return false;
		}

		SaveLoadManager.SaveLoadRecord record = saveFile.GetSaveLoadRecord("Inventory", true);
		if(record == null) {
			return false;
		}

		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("ConvInv", true);
		if(field == null) {
			return false;
		}

		return field.Boolean;
	}

	/// <summary>
	/// Only ever sets ConvInv to true; this method cannot clear it.
	/// </summary>
	public static void SetHasConvertedInventorySave() {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Inventory", true).GetSaveLoadField("ConvInv", true).Boolean = true;
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Looks up a per-account flag named "RestoredInvBackupAccount_" plus the account string in the
	/// static Inventory record. A null or empty account returns false at once. The field is
	/// requested with false, so an account never marked also reads as false.
	/// </summary>
	public static bool GetRestoredInventoryBackup(string accountString) {
		bool bOutcome = false;

		if(string.IsNullOrEmpty(accountString)) {
			return bOutcome;
		}

		SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetStaticSaveLoadFile();
		if(saveFile == null) {
			Debug.LogError("SaveUtil]: Unable to get static save file");
			return bOutcome;
		}

		SaveLoadManager.SaveLoadRecord record = saveFile.GetSaveLoadRecord("Inventory", true);
		if(record == null) {
			Debug.LogError("SaveUtil]: Unable to get save record");
			return bOutcome;
		}

		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("RestoredInvBackupAccount_" + accountString, false);
		if(field != null) {
			bOutcome = field.Boolean;
		}

		return bOutcome;
	}

	/// <summary>
	/// A null or empty account writes nothing and requests no save. Each null step logs an error
	/// and stops before the flag is set.
	/// </summary>
	public static void SetRestoredInventoryBackup(string accountString) {
		if(string.IsNullOrEmpty(accountString)) {
			return;
		}

		SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetStaticSaveLoadFile();
		if(saveFile == null) {
			Debug.LogError("[SaveUtils]: Unable to get static save file");
			return;
		}

		SaveLoadManager.SaveLoadRecord record = saveFile.GetSaveLoadRecord("Inventory", true);
		if(record == null) {
			Debug.LogError("[SaveUtils]: Unable to get static save file record");
			return;
		}

		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("RestoredInvBackupAccount_" + accountString, true);
		if(field == null) {
			Debug.LogError("[SaveUtils]: Unable to get static save file record field");
			return;
		}

		field.Boolean = true;

		SaveLoadManager.Instance.RequestSave();
	}
	
	/// <summary>
	/// Check and set in one call: the first call finds the flag false, sets it, saves and returns
	/// false, and every later call returns true. A caller that needs the answer twice must keep it.
	/// </summary>
	public static bool FailedSolveBefore() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("FailedSolveBefore", true);
		if(field.Boolean == true) {
			return true;
		}

		field.Boolean = true;
		SaveLoadManager.Instance.RequestSave();
		return false;
	}

	/// <summary>
	/// Reads the tutorial conversion flag from the static file, without the null checks the
	/// inventory flag uses.
	/// </summary>
	public static bool GetHasConvertedTutorialSave() {
		bool bReturn = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Tutorials", true).GetSaveLoadField("ConvTuts", true).Boolean;
		return bReturn;
	}
	public static void SetHasConvertedTutorialSave() {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Tutorials", true).GetSaveLoadField("ConvTuts", true).Boolean = true;
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Adds one to YesRates and returns the value read back after the increment, so the result
	/// matches what is stored; 2 becomes 3 and 3 is returned.
	/// </summary>
	public static int IncreaseYesRates() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("RateApp", true).GetSaveLoadField("YesRates", true);
		field.Integer++;
		int returnValue = field.Integer;
		SaveLoadManager.Instance.RequestSave();
		return returnValue;
	}
	/// <summary>
	/// Same as IncreaseYesRates, for the NoRates count.
	/// </summary>
	public static int IncreaseNoRates() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("RateApp", true).GetSaveLoadField("NoRates", true);
		field.Integer++;
		int returnValue = field.Integer;
		SaveLoadManager.Instance.RequestSave();
		return returnValue;
	}

	public static int GetYesRates() {
		return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("RateApp", true).GetSaveLoadField("YesRates", true).Integer;
	}
	public static int GetNoRates() {
		return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("RateApp", true).GetSaveLoadField("NoRates", true).Integer;
	}

	/// <summary>
	/// The new-level and total-level counts are plain integers in the static RateApp record; their
	/// setters overwrite rather than add.
	/// </summary>
	public static void SetNewLevelCount(int count) {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("RateApp", true).GetSaveLoadField("NewLevels", true).Integer = count;
		SaveLoadManager.Instance.RequestSave();
	}
	public static int GetNewLevelCount() {
		return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("RateApp", true).GetSaveLoadField("NewLevels", true).Integer;
	}
	
	public static void SetTotalLevelCount(int count) {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("RateApp", true).GetSaveLoadField("TotalLevels", true).Integer = count;
		SaveLoadManager.Instance.RequestSave();
	}
	public static int GetTotalLevelCount() {
		return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("RateApp", true).GetSaveLoadField("TotalLevels", true).Integer;
	}

	/// <summary>
	/// Only ever sets SharedQuote to true.
	/// </summary>
	public static void SetSharedQuote() {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("RateApp", true).GetSaveLoadField("SharedQuote", true).Boolean = true;
		SaveLoadManager.Instance.RequestSave();
	}
	public static bool GetSharedQuote() {
		return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("RateApp", true).GetSaveLoadField("SharedQuote", true).Boolean;
	}

	public static void SetChoseRateNo() {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("RateApp", true).GetSaveLoadField("ChoseRateNo", true).Boolean = true;
		SaveLoadManager.Instance.RequestSave();
	}
	
	/// <summary>
	/// A null file, record or field reads as not chosen.
	/// </summary>
	public static bool GetChoseRateNo() {
		SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetStaticSaveLoadFile();
		if(saveFile == null) {
			return false;
		}

		SaveLoadManager.SaveLoadRecord record = saveFile.GetSaveLoadRecord("RateApp", true);
		if(record == null) {
			return false;
		}

		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("ChoseRateNo", true);
		if(field == null) {
			return false;
		}

		return field.Boolean;
	}
	
	/// <summary>
	/// Does nothing, and requests no save, when the file, record or field is null.
	/// </summary>
	public static void SetChoseRateNow() {
		SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetStaticSaveLoadFile();
		if(saveFile == null) {
			return;
		}
		
		SaveLoadManager.SaveLoadRecord record = saveFile.GetSaveLoadRecord("RateApp", true);
		if(record == null) {
			return;
		}
		
		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("ChoseRateNow", true);
		if(field == null) {
			return;
		}

		field.Boolean = true;
		SaveLoadManager.Instance.RequestSave();
	}
	
	public static bool GetChoseRateNow() {
		SaveLoadManager.SaveLoadFile saveFile = SaveLoadManager.Instance.GetStaticSaveLoadFile();
		if(saveFile == null) {
			return false;
		}
		
		SaveLoadManager.SaveLoadRecord record = saveFile.GetSaveLoadRecord("RateApp", true);
		if(record == null) {
			return false;
		}
		
		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("ChoseRateNow", true);
		if(field == null) {
			return false;
		}
		
		return field.Boolean;
	}

	/// <summary>
	/// RatedOldVersion is set by RatedThisVersion both when a rating is recorded and when an
	/// earlier rating is carried over after the stored version value changes.
	/// </summary>
	public static bool RatedPreviousVersion() {
		return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("SaveLoadStats", true).GetSaveLoadField("RatedOldVersion", true).Boolean;
	}

	/// <summary>
	/// Reports whether rating is settled, and records a rating when i_rated is true. A
	/// NeverRateAgain flag in the static file returns true at once; one found only in the local
	/// file is first copied to the static file. Otherwise RatedBefore counts only while
	/// LastVersionRated equals 12. Fresh data called with false returns false; a call with true
	/// then stores 12 and returns true; later calls with false return true.
	/// </summary>
	public static bool RatedThisVersion(bool i_rated = false) {
		//To ensure a little persistance we keep a version in local save AND  static save, either shows rate status.
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("SaveLoadStats", true);
		SaveLoadManager.SaveLoadRecord staticRecord = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("SaveLoadStats", true);

		bool userSaysNeverAskAgain = staticRecord.GetSaveLoadField("NeverRateAgain", true).Boolean;
		if (userSaysNeverAskAgain == true) {
			return true;
		}

		bool localSaysNeverAskAgain = record.GetSaveLoadField("NeverRateAgain", true).Boolean;
		if(localSaysNeverAskAgain == true) {
			staticRecord.GetSaveLoadField("NeverRateAgain", true).Boolean = true;
			SaveLoadManager.Instance.RequestSave();
			return true;
		}

		bool ratedBefore = staticRecord.GetSaveLoadField("RatedBefore", true).Boolean;
		int lastVersionBeatBy24 = staticRecord.GetSaveLoadField("LastVersionRated", true).Integer;

		// When the stored version value differs from 12, an earlier rating survives only as
		// RatedOldVersion and RatedBefore is cleared, so the prompt state starts over for this
		// version value.
		if (lastVersionBeatBy24 != 12) {
			if(ratedBefore) {
				staticRecord.GetSaveLoadField("RatedOldVersion", true).Boolean = true;
			}

			staticRecord.GetSaveLoadField("RatedBefore", true).Boolean = false;
			SaveLoadManager.Instance.RequestSave();
			if (i_rated == false) {
				return false;
			}
			// Going on with ratedBefore false lets the next block record the new rating.
			ratedBefore = false;
		}

		if(ratedBefore == false && i_rated == true) {
			staticRecord.GetSaveLoadField("RatedBefore", true).Boolean = true;
			staticRecord.GetSaveLoadField("RatedOldVersion", true).Boolean = true;
			staticRecord.GetSaveLoadField("LastVersionRated", true).Integer = 12;
			SaveLoadManager.Instance.RequestSave();
			return true;
		}

		return ratedBefore;
	}

	/// <summary>
	/// Sets the static NeverRateAgain flag, which RatedThisVersion checks before anything else.
	/// </summary>
	public static void NeverAskForRateAgain() {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("SaveLoadStats", true).GetSaveLoadField("NeverRateAgain", true).Boolean = true;
		SaveLoadManager.Instance.RequestSave();
	}
	
	/// <summary>
	/// A lastLevel of 0 reads the local LastLevelRated value; any other value is stored and
	/// returned, so 0 itself cannot be stored.
	/// </summary>
	public static int LastRatePromptLevel(int lastLevel = 0) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("RateApp", true).GetSaveLoadField("LastLevelRated", true);
		if(lastLevel == 0) {
			return field.Integer;
		} else {
			field.Integer = lastLevel;
			SaveLoadManager.Instance.RequestSave();
			return lastLevel;
		}
	}

	/// <summary>
	/// Calling with no argument passes default(DateTime), which SaveTime treats as a read; any
	/// other time is stored.
	/// </summary>
	public static DateTime LastRatePromptTime(DateTime time = new DateTime()) {
		return SaveTime("LastRatePromptTime", time);
	}

	/// <summary>
	/// Check and set like FailedSolveBefore: this returns true only on the first call for a save
	/// without PlayedBefore, and sets that flag in the same call.
	/// </summary>
	public static bool FreshSaveData() {
		bool played = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("SaveLoadStats", true).GetSaveLoadField("PlayedBefore", true).Boolean;

		if(played == false) {
			SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("SaveLoadStats", true).GetSaveLoadField("PlayedBefore", true).Boolean = true;
			SaveLoadManager.Instance.RequestSave();
		}

		return !played;
	}

	/// <summary>
	/// Asks for the field with false, so a missing field gives false. A present field holding Int64
	/// 0 also counts as no date, and ToBinary of default(DateTime) is 0.
	/// </summary>
	public static bool HasFirstLaunchDate() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("FirstLaunchDate", false);
		if(field != null && field.Int64 != 0) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// The flag lives in the static file's Device record, not in the local file.
	/// </summary>
	public static bool SeenIntroSequence() {
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetStaticSaveLoadFile();
		SaveLoadManager.SaveLoadField field = file.GetSaveLoadRecord("Device", true).GetSaveLoadField("SeenIntroSequence", true);

		return field.Boolean;
	}

	public static void SetSeenIntroSequence(bool seen) {
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetStaticSaveLoadFile();
		SaveLoadManager.SaveLoadField field = file.GetSaveLoadRecord("Device", true).GetSaveLoadField("SeenIntroSequence", true);

		field.Boolean = seen;
	}

	/// <summary>
	/// Passing false only reads the flag named after the bundle; passing true stores true and
	/// returns it. So this method cannot mark a bundle as not downloaded.
	/// </summary>
	public static bool DownloadedAssetBundle(string name, bool downloaded = false) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Bundles", true).GetSaveLoadField(name, true);
		if(downloaded) {
			field.Boolean = downloaded;
			SaveLoadManager.Instance.RequestSave();
			return downloaded;
		} else {
			return field.Boolean;
		}
	}

	/// <summary>
	/// Writes the static CollectedFBReward flag that CollectedFacebookLoginReward reads.
	/// </summary>
	public static void CollectFBReward() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("CollectedFBReward", true);
		field.Boolean = true;
		SaveLoadManager.Instance.RequestSave();
	}

	public static bool CollectedFacebookLoginReward() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("CollectedFBReward", true);
		return field.Boolean;
	}
		
	/// <summary>
	/// Only the tick count is stored, not the DateTimeKind, so the getter returns the same ticks
	/// labelled as UTC.
	/// </summary>
	public static void SaveLastTimeLifeEarned(DateTime time) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField("LifeEarned", true);
		field.String = time.Ticks.ToString();
		SaveLoadManager.Instance.RequestSave();
	}
	
	/// <summary>
	/// When nothing is stored, this builds a time ten minutes before TimeKeeper.SafeUtcTime and
	/// saves it, so the first call both returns and persists that value, and later calls read it
	/// back.
	/// </summary>
	public static DateTime GetLastTimeLifeEarned() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField("LifeEarned", true);
		long ticksFromString = Utils.StringToLong(field.String);
		if (ticksFromString == 0) { //i.e. has not saved yet, or otherwise hasn't earned
			DateTime mockupTime = TimeKeeper.SafeUtcTime.Subtract (new TimeSpan(0, 10, 0));
			SaveLastTimeLifeEarned(mockupTime);
			return mockupTime;
		} else {
			return new DateTime(ticksFromString, DateTimeKind.Utc);
		}
	}

	/// <summary>
	/// An unset or zero value returns default(DateTime), the earliest representable time, so any
	/// comparison with the current time finds it already passed.
	/// </summary>
	public static DateTime GetInfiniteLifeEndTime() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField("InfiniteLifeEndTime", true);
		long ticksFromString = Utils.StringToLong(field.String);
		if (ticksFromString == 0) { //i.e. has not saved yet, or otherwise hasn't earned
			DateTime mockupTime = new DateTime();
			return mockupTime;
		} else {
			return new DateTime(ticksFromString, DateTimeKind.Utc);
		}
	}

	public static void SaveInfiniteLifeEndTime(DateTime time) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField("InfiniteLifeEndTime", true);
		field.String = time.Ticks.ToString();
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Topics are Boolean fields named after the topic string in the static PushNotifications
	/// record; unsubscribing sets the field to false rather than removing it.
	/// </summary>
	public static void SubscribeToTopic(string topic) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("PushNotifications", true).GetSaveLoadField(topic, true);
		field.Boolean = true;
		SaveLoadManager.Instance.RequestSave();
	}

	public static void UnsubscribeFromTopic(string topic) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("PushNotifications", true).GetSaveLoadField(topic, true);
		field.Boolean = false;
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Walks every SubscriptionTopic value and keeps, in enum order, the names whose field is true.
	/// Topic strings outside the enum that were stored through SubscribeToTopic are not returned.
	/// </summary>
	public static List<string> GetSubscriptionTopics() {
		List<string> topicsSubscribedTo = new List<string> ();
		SubscriptionTopic[] possibleTopics = Utils.GetEnumArray<SubscriptionTopic> ();
		for(int i = 0; i < possibleTopics.Length; ++i) {
			SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("PushNotifications", true).GetSaveLoadField(possibleTopics[i].ToString(), true);
			if(field.Boolean) {
				topicsSubscribedTo.Add(possibleTopics[i].ToString());
			}
		}
		return topicsSubscribedTo;
	}

	/// <summary>
	/// SaveTimeSpan reads when it gets a zero span, so SetGapBetweenOffers cannot store a zero gap.
	/// </summary>
	public static TimeSpan GetGapBetweenOffers() {
		return SaveTimeSpan ("ChapterOfferGap");
	}
	public static void SetGapBetweenOffers(TimeSpan span) {
		SaveTimeSpan ("ChapterOfferGap", span);
	}
	
	public static int GetLatestChapterOffer() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("SpecialOffers", true).GetSaveLoadField("LatestOffer", true);
		return field.Integer;
	}
	public static void SetLatestChapterOffer(int latest) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("SpecialOffers", true).GetSaveLoadField("LatestOffer", true);
		field.Integer = latest;
		SaveLoadManager.Instance.RequestSave();
	}

	public static TimeSpan GetOfferDuration() {
		return SaveTimeSpan ("OfferDuration");
	}
	public static void SetOfferDuration(TimeSpan span) {
		SaveTimeSpan ("OfferDuration", span);
	}

	/// <summary>
	/// Kept in the local Times record through SaveTime; when nothing is stored, default(DateTime)
	/// comes back.
	/// </summary>
	public static DateTime GetLatestOfferBeganTime() {
		return SaveTime ("ChapterOfferBegan");
	}
	public static void SetLatestOfferBeganTime(DateTime time) {
		SaveTime ("ChapterOfferBegan", time);
	}
	
	/// <summary>
	/// The chapter becomes the tag "C" plus its number, so chapter 3 uses the field BoughtOffer_C3
	/// in SpecialOffers.
	/// </summary>
	public static bool GetBoughtChapterOffer(int chapter) {
		return GetBoughtSpecialOffer ("C" + chapter.ToString());
	}
	public static void SetBoughtChapterOffer(int chapter, bool bought) {
		SetBoughtSpecialOffer ("C" + chapter.ToString(), bought);
	}

	public static bool GetBoughtSpecialOffer(string tag) {
		return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("SpecialOffers", true).GetSaveLoadField("BoughtOffer_"+tag, true).Boolean;
	}
	public static void SetBoughtSpecialOffer(string tag, bool bought) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("SpecialOffers", true).GetSaveLoadField("BoughtOffer_"+tag, true);
		field.Boolean = bought;
		SaveLoadManager.Instance.RequestSave();
	}

	public static bool GetSeenSpecialOffer(int chapter) {
		//We do not actually want to save seen data. We want to just lose the offer on quit.
		return false;
	}
	/// <summary>
	/// The field name is SeenChapter followed by the number, for example SeenChapter3, in the
	/// static SpecialOffers record.
	/// </summary>
	public static void SetSeenSpecialOffer(int chapter, bool seen) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("SpecialOffers", true).GetSaveLoadField("SeenChapter" + chapter.ToString(), true);
		field.Boolean = seen;
		SaveLoadManager.Instance.RequestSave();
	}
	
	/// <summary>
	/// Kept in the local Times record under LastPurchase through SaveTime.
	/// </summary>
	public static DateTime GetLastPurchaseEvent() {
		return SaveTime ("LastPurchase");
	}
	public static void SetLastPurchaseEvent(DateTime datetime) {
		SaveTime ("LastPurchase", datetime);
	}
	/// <summary>
	/// With no argument this reads PurchaseOffset; a non-zero span stores it.
	/// </summary>
	public static TimeSpan PurchasePositionOffset(TimeSpan span = new TimeSpan()) {
		return SaveTimeSpan ("PurchaseOffset", span);
	}
	/// <summary>
	/// Shared getter and setter for TimeSpans in the local TimeSpans record. A zero span means
	/// read: an empty string, or one equal to the local Times record's emptyTest field, gives zero,
	/// and anything else is parsed as ticks. Any other span is stored as its tick string, so 90
	/// seconds becomes "900000000".
	/// </summary>
	private static TimeSpan SaveTimeSpan(string saveName, TimeSpan span = new TimeSpan()) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("TimeSpans", true).GetSaveLoadField(saveName, true);
		// emptyTest is only ever read by this class, so it holds whatever an unwritten field
		// holds; a stored value equal to it counts as unset.
		SaveLoadManager.SaveLoadField emptyField = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField("emptyTest", true);
		if(span == new TimeSpan()) {
			if(string.IsNullOrEmpty(field.String) || field.String == emptyField.String) {
				return new TimeSpan();
			} else {
				return new TimeSpan(Utils.StringToLong(field.String));
			}
		} else {
			field.String = span.Ticks.ToString();
			SaveLoadManager.Instance.RequestSave();
			return span;
		}
	}
	
	/// <summary>
	/// Kept under EnteredPTT in the local Times record through SaveTime.
	/// </summary>
	public static DateTime EnteredPurchaseTierTime(DateTime time = new DateTime()) {
		return SaveTime("EnteredPTT", time);
	}
	
	/// <summary>
	/// An addCount of 0 reads. Any other value, negative ones included, is added and the new total
	/// returned: 3 plus 2 returns 5.
	/// </summary>
	public static int LifeTimePurchaseCount(int addCount = 0) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Purchases", true).GetSaveLoadField("LifeTimePurchaseCount", true);
		if(addCount == 0) {
			return field.Integer;
		} else {
			field.Integer += addCount;
			SaveLoadManager.Instance.RequestSave();
			return field.Integer;
		}
	}
	
	/// <summary>
	/// A tier of 0 reads; any other tier overwrites the stored one.
	/// </summary>
	public static int SavedPurchaseTier(int tier = 0) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Purchases", true).GetSaveLoadField("CurrentPurchaseTier", true);
		if(tier == 0) {
			return field.Integer;
		} else {
			field.Integer = tier;
			SaveLoadManager.Instance.RequestSave();
			return tier;
		}
	}

	/// <summary>
	/// null reads; any other string, including an empty one, is stored and returned.
	/// </summary>
	public static string LastEventPurchased(string name = null) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Purchases", true).GetSaveLoadField("LastEventPurchased", true);
		if(name == null) {
			return field.String;
		} else {
			field.String = name;
			SaveLoadManager.Instance.RequestSave();
			return name;
		}
	}
	
	/// <summary>
	/// Has three modes: setTotal true overwrites with moneySpent, 0 included; otherwise 0 reads and
	/// any other amount is added. With a total of 10, LifeTimeSpent(5) gives 15, and
	/// LifeTimeSpent(0, true) resets it to 0.
	/// </summary>
	public static int LifeTimeSpent(int moneySpent = 0, bool setTotal = false) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Purchases", true).GetSaveLoadField("LifeTimeSpent", true);
		if(setTotal == false) {
			if(moneySpent == 0) {
				return field.Integer;
			} else {
				field.Integer += moneySpent;
				SaveLoadManager.Instance.RequestSave();
				return field.Integer;
			}
		} else {
			field.Integer = moneySpent;
			SaveLoadManager.Instance.RequestSave();
			return field.Integer;
		}
	}

	public static int IncrementRetBreakCount() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Telemetry", true).GetSaveLoadField("RetBreakCount", true);
		// The prefix ++ writes the field and yields the new value, so a field at 0 returns 1.
		int count = ++field.Integer;
		SaveLoadManager.Instance.RequestSave();
		return count;
	}

	/// <summary>
	/// Streak, pending gift, checked and claim days, strikes and the seen flags are plain fields in
	/// the static Retention record; their setters overwrite and request a save.
	/// </summary>
	public static void SetDaySteak(int streak) {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("DayStreak", true).Integer = streak;
		SaveLoadManager.Instance.RequestSave();
	}
	
	public static int GetDayStreak() {
		return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("DayStreak", true).Integer;
	}

	public static void SetPendingGift(bool pending) {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("PendingGift", true).Boolean = pending;
		SaveLoadManager.Instance.RequestSave();
	}

	public static bool GetPendingGift() {
		return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("PendingGift", true).Boolean;
	}

	public static void SetLastCheckedDay(int daySince2017Began) {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("LastLogin", true).Integer = daySince2017Began;
		SaveLoadManager.Instance.RequestSave();
	}
	
	public static int GetLastCheckedDay() {
		return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("LastLogin", true).Integer;
	}
	
	public static void SetLastClaimDay(int daySince2017Began) {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("LastClaim", true).Integer = daySince2017Began;
		SaveLoadManager.Instance.RequestSave();
	}
	
	public static int GetLastClaimDay() {
		return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("LastClaim", true).Integer;
	}
	
	public static int GetRetStrikes() {
		return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("Strikes", true).Integer;
	}

	public static void SetRetStrikes(int strikes) {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("Strikes", true).Integer = strikes;
		SaveLoadManager.Instance.RequestSave();
	}

	public static bool GetRetTutSeen() {
		return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("SeenRet", true).Boolean;
	}
	
	public static void SetRetTutSeen(bool seen) {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("SeenRet", true).Boolean = seen;
		SaveLoadManager.Instance.RequestSave();
	}
	
	public static bool GetRetBreakTutSeen() {
		return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("SeenBreak", true).Boolean;
	}
	
	public static void SetRetBreakTutSeen(bool seen) {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("SeenBreak", true).Boolean = seen;
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Each day gets its own Retention field named by the day number's decimal string and holding
	/// the LoginEvent's DataInt; GetLoginDay rebuilds a LoginEvent from that integer.
	/// </summary>
	public static void SetLoginDay(int daySince2017Began, LoginEvent login) {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField(daySince2017Began.ToString(), true).Integer = login.DataInt;
		SaveLoadManager.Instance.RequestSave();
	}

	public static LoginEvent GetLoginDay(int daySince2017Began) {
		int dataint = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField(daySince2017Began.ToString(), true).Integer;
		LoginEvent loginReturned = new LoginEvent(dataint);
		return loginReturned;
	}

	public static bool HasConvertedLoginEvents() {
		return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("LoginEvents", true).Boolean;
	}

	public static void SetConvertedLoginEvents() {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Retention", true).GetSaveLoadField("LoginEvents", true).Boolean = true;
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Reads LocalName with false, so an absent field gives string.Empty.
	/// </summary>
	public static string GetFullLocalTestName() {
		SaveLoadManager.SaveLoadField nameField = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("ABTesting", true).GetSaveLoadField("LocalName", false);
		if(nameField != null) {
			return nameField.String;
		} else {
			return string.Empty;
		}
	}

	/// <summary>
	/// Tests whether the field is present, not its value, so a stored empty name still counts as
	/// present.
	/// </summary>
	public static bool HasLocalTestName() {
		SaveLoadManager.SaveLoadField nameField = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("ABTesting", true).GetSaveLoadField("LocalName", false);

		if(nameField == null) {
			return false;
		} else {
			return true;
		}
	}

	public static void SetLocalTestName(string name) {
		SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("ABTesting", true).GetSaveLoadField("LocalName", true).String = name;
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Removes the field through RemoveSaveLoadField rather than blanking it, because
	/// HasLocalTestName checks for the field's presence. A null file or record logs an error and
	/// leaves the save as it was.
	/// </summary>
	public static void ClearLocalTestName() {
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
		if(file == null) {
			Debug.LogError("[SaveUtil]: Get save file returned null, do nothing with file");
			return;
		}

		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("ABTesting", true);
		if(record == null) {
			
			Debug.LogError("[SaveUtil]: Get record returned null, do nothing with file");
			return;
		}

		record.RemoveSaveLoadField("LocalName");
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// The field name is the DataType's ToString, so renaming an enum member separates it from its
	/// stored value.
	/// </summary>
	public static string GetLocalVersionName(DataType type) {
		string dataTypeString = type.ToString();

		return SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("DataVersions", true).GetSaveLoadField(dataTypeString, true).String;
	}

	public static void SetLocalVersionName(DataType type, string valueName) {
		string dataTypeString = type.ToString();

		SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("DataVersions", true).GetSaveLoadField(dataTypeString, true).String = valueName;
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Writes the fixed value 19 under the type name plus "_Version", the same key
	/// GetDownloadedDataVersion reads.
	/// </summary>
	public static void SetDownloadedDataVersion(DataType type) {
		string dataTypeString = type.ToString();

		SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("DataVersions", true).GetSaveLoadField(dataTypeString + "_Version", true).Integer = 19;
		SaveLoadManager.Instance.RequestSave();
	}

	public static int GetDownloadedDataVersion(DataType type) {
		return SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("DataVersions", true).GetSaveLoadField(type.ToString() + "_Version", true).Integer;
	}

	/// <summary>
	/// Uses the field name "has_" plus the type name; a null file, record or field reads as false.
	/// </summary>
	public static bool GetHasLocalBranch(DataType type) {
		string fieldName = "has_" + type.ToString();

		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetSaveLoadFile();
		if(file == null) {
			return false;
		}

		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("DataBranches", true);
		if(record == null) {
			return false;
		}

		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField(fieldName, true);
		if(field == null) {
			return false;
		}

		return field.Boolean;
	}
	
	public static void SetHasLocalBranch(DataType type, bool hasBranch) {
		string fieldName = "has_" + type.ToString();

		SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("DataBranches", true).GetSaveLoadField(fieldName, true).Boolean = hasBranch;
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// The key joins type and tag with a dot, so type X with tag t gives "X.t";
	/// SetLocalInstanceVersion builds the same form.
	/// </summary>
	public static int GetLocalInstanceVersion(DataType type, string tag) {
		string versionName = type.ToString() + "." + tag;
		Debug.Log ("[SaveUtils]: Getting Local Version name for " + versionName);
		return SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("DataVersions", true).GetSaveLoadField(versionName, true).Integer;
	}

	public static void SetLocalInstanceVersion(DataType type, string tag, int version) {
		string versionName = type.ToString() + "." + tag;

		SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("DataVersions", true).GetSaveLoadField(versionName, true).Integer = version;
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Stores the time's ticks as a string in the static Times record, the form
	/// GetLastManifestDownloadTime parses.
	/// </summary>
	public static void SaveManifestDownloadTime(DateTime time) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField("ManifestDownload", true);
		field.String = time.Ticks.ToString();
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Any null step or zero ticks gives default(DateTime); otherwise the ticks come back as a UTC
	/// DateTime.
	/// </summary>
	public static DateTime GetLastManifestDownloadTime() {
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetStaticSaveLoadFile();
		if(file == null) {
			return new DateTime();
		}

		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("Times", true);
		if(record == null) {
			return new DateTime();
		}


		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("ManifestDownload", true);
		if(field == null) {
			return new DateTime();
		}

		long ticksFromString = Utils.StringToLong(field.String);
		if (ticksFromString == 0) { //i.e. has not saved yet
			return new DateTime();
		} else {
			return new DateTime(ticksFromString, DateTimeKind.Utc);
		}
	}

	/// <summary>
	/// Uses the same tick-string scheme as the manifest time, under RedirectDownload.
	/// </summary>
	public static void SaveRedirectDownloadTime(DateTime time) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField("RedirectDownload", true);
		field.String = time.Ticks.ToString();
		SaveLoadManager.Instance.RequestSave();
	}
	
	public static DateTime GetLastRedirectDownloadTime() {
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetStaticSaveLoadFile();
		if(file == null) {
			return new DateTime();
		}
		
		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("Times", true);
		if(record == null) {
			return new DateTime();
		}
		
		
		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("RedirectDownload", true);
		if(field == null) {
			return new DateTime();
		}
		
		long ticksFromString = Utils.StringToLong(field.String);
		if (ticksFromString == 0) { //i.e. has not saved yet
			return new DateTime();
		} else {
			return new DateTime(ticksFromString, DateTimeKind.Utc);
		}
	}

	/// <summary>
	/// The share count lives in the local file's Social record.
	/// </summary>
	public static int GetTotalShareCount() {
		return SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Social", true).GetSaveLoadField("TotalShareCount", true).Integer;
	}
	
	public static void IncTotalShareCount() {
		// The prefix ++ reads and writes the field's Integer property, adding one.
		++SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Social", true).GetSaveLoadField("TotalShareCount", true).Integer;
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Picks a reward track on first use. Tracks are stored plus one so that 0 can mean unassigned:
	/// with RewardTrackCount 3, Random.Range(0, 3) gives 0, 1 or 2, stored as 1 to 3. Telemetry and
	/// the return value subtract one again.
	/// </summary>
	public static int GetRewardTrack() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("RewardTrack", true);
		if (field.Integer == 0) {
			//Track not assigned yet. Pick one and save it for this player.
			int assignedTrack = UnityEngine.Random.Range(0, Game.Instance.RewardTrackCount);
			field.Integer = assignedTrack + 1;
			SaveLoadManager.Instance.RequestSave();
			TelemetryManager.ProcessRewardTrackAssigned(field.Integer - 1);
		}

		return field.Integer - 1;
	}

	/// <summary>
	/// null reads; any other string is stored. Either way the field's String is returned.
	/// </summary>
	public static string LocalBundleVersion(string bundle, string version = null) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("BundleVersions", true).GetSaveLoadField(bundle, true);
		if(version != null) {
			field.String = version;
			SaveLoadManager.Instance.RequestSave();
		}

		return field.String;
	}

	/// <summary>
	/// Reads the record "Slice_" plus a zero-padded pie number and the slice: pie 7, slice 2 gives
	/// Slice_07_2, and pie 12 gives Slice_12_2. A missing record gives an empty Quotes list and
	/// default Theme and Complete. The number of Quote_ fields read comes from GetSliceSize, not
	/// from the save.
	/// </summary>
	public static SliceSaveData GetSliceSaveData(int pie, int slice) {
		SliceSaveData data = new SliceSaveData();
		data.Quotes = new List<long>();
		// SaveSliceTheme, SaveSliceQuotes and SaveSliceComplete format the pie number the same
		// way, and the keys only match while all four agree.
		string sliceRef = pie < 10 ? "0" + pie.ToString() : pie.ToString();
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Slice_"+sliceRef+"_"+slice, false);
		if (record != null) {
			data.Theme = (LifeFocusType)record.GetSaveLoadField("Theme", true).Integer;
			data.Complete = record.GetSaveLoadField("Complete", true).Boolean;
			int quoteCount = Game.Instance.Progress.GetSliceSize(pie,slice);
			for (int i = 0; i < quoteCount; ++i) {
				long quoteLevel = Utils.StringToLong(record.GetSaveLoadField("Quote_"+i, true).String);
				data.Quotes.Add(quoteLevel);
			}
		}
		return data;
	}
	
	/// <summary>
	/// Returns one flag per entry in Game.Instance.Progress.Pies, read from Pie_0, Pie_1 and onward
	/// in the Pie_Results record.
	/// </summary>
	public static List<bool> GetPieSaveData() {
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Pie_Results", true);
		List<bool> pies = new List<bool>();
		for (int i = 0; i < Game.Instance.Progress.Pies.Count; ++i) {
			bool result = record.GetSaveLoadField("Pie_"+i, true).Boolean;
			pies.Add(result);
		}
		return pies;
	}

	/// <summary>
	/// The theme is stored as its integer value, so reordering LifeFocusType changes what older
	/// saves decode to.
	/// </summary>
	public static void SaveSliceTheme(int pie, int slice, LifeFocusType theme) {
		string sliceRef = pie < 10 ? "0" + pie.ToString() : pie.ToString();
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Slice_"+sliceRef+"_"+slice, true);
		if (record != null) {
			record.SetField("Theme", (int)theme);
		}
		SaveLoadManager.Instance.RequestSave();
	}
	
	/// <summary>
	/// Writes Quote_0 up to one less than the list count, as decimal strings, without storing the
	/// count itself.
	/// </summary>
	public static void SaveSliceQuotes(int pie, int slice, List<long> quotes) {
		string sliceRef = pie < 10 ? "0" + pie.ToString() : pie.ToString();
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Slice_"+sliceRef+"_"+slice, true);
		if (record != null) {
			for (int i = 0; i < quotes.Count; ++i) {
				record.SetField("Quote_"+i, quotes[i].ToString());
			}
		}
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Each quote has its own record, "Quote_" plus the id, for example Quote_501.
	/// </summary>
	public static void SaveQuoteFavorite(long quote, bool fav) {
		string quoteStr = quote.ToString();
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Quote_" + quoteStr, true);
		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("Favorite", true);
		field.Boolean = fav;
		SaveLoadManager.Instance.RequestSave();
	}
	
	public static bool GetQuoteFavorite(long quote) {
		string quoteStr = quote.ToString();
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Quote_" + quoteStr, true);
		if (record != null) {
			// Reads Favorite with false, so a quote never marked returns false.
			SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("Favorite", false);
			if (field == null) {
				return false;
			}
			return field.Boolean;
		}

		return false;
	}

	public static void SaveSliceComplete(int pie, int slice) {
		string sliceRef = pie < 10 ? "0" + pie.ToString() : pie.ToString();
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Slice_"+sliceRef+"_"+slice, true);
		if (record != null) {
			record.SetField("Complete", true);
		}
		SaveLoadManager.Instance.RequestSave();
	}
	
	/// <summary>
	/// Sets Pie_ plus the pie index in Pie_Results, the key GetPieSaveData reads.
	/// </summary>
	public static void SavePieComplete(int pie) {
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Pie_Results", true);
		record.SetField("Pie_"+pie, true);
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Keeps reserves for one level at a time in Quote_Reserves: the Level, the Count, then
	/// Reserve_0 onward as enum names. A shorter list leaves older higher Reserve_ fields in place,
	/// but readers stop at Count.
	/// </summary>
	public static void SaveQuoteReserves(long level, List<LetterType> letters) {
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Quote_Reserves", true);
		record.SetField("Level", level.ToString());
		record.SetField("Count", letters.Count);
		for(int i = 0; i < letters.Count; ++i) {
			record.SetField("Reserve_"+i, letters[i].ToString());
		}
		SaveLoadManager.Instance.RequestSave();

	}

	/// <summary>
	/// Returns an empty list unless the stored Level string equals this level's, so reserves saved
	/// for another level are ignored. Letters are parsed back from their names through ParseEnum.
	/// </summary>
	public static List<LetterType> GetQuoteReserves(long level) {
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Quote_Reserves", false);
		List<LetterType> reserves = new List<LetterType>();
		if (record != null) {
			string levelStr = record.GetSaveLoadField("Level", true).String;
			if(levelStr != level.ToString()) {
				return reserves;
			}
			int reserveCount = record.GetSaveLoadField("Count", true).Integer;
			for(int i = 0; i < reserveCount; ++i) {
				string letterStr = record.GetSaveLoadField("Reserve_"+i, true).String;
				LetterType letter = Utils.ParseEnum<LetterType>(letterStr, true);
				reserves.Add(letter);
			}
		}
		return reserves;
	}
	
	/// <summary>
	/// An unset or zero value in the static Times record returns default(DateTime).
	/// </summary>
	public static DateTime GetMidnight() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField("Midnight", true);
		long ticksFromString = Utils.StringToLong(field.String);
		if (ticksFromString == 0) { //i.e. has not saved yet
			DateTime mockupTime = new DateTime();
			return mockupTime;
		} else {
			return new DateTime(ticksFromString, DateTimeKind.Utc);
		}
	}
	
	public static void SaveMidnight(DateTime midnight) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField("Midnight", true);
		field.String = midnight.Ticks.ToString();
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Does nothing, and requests no save, when the file, record or field is null.
	/// </summary>
	public static void SaveLastLoginTime(DateTime time) {
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetStaticSaveLoadFile();
		if(file == null) {
			return;
		}

		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("Times", true);
		if(record == null) {
			return;
		}

		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("LastLogin", true);
		if(field == null) {
			return;
		}

		field.String = time.Ticks.ToString();
		SaveLoadManager.Instance.RequestSave();
	}
	
	/// <summary>
	/// Any null step or zero ticks gives default(DateTime); otherwise the result is UTC.
	/// </summary>
	public static DateTime GetLastLoginTime() {
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetStaticSaveLoadFile();
		if(file == null) {
			return new DateTime();
		}

		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("Times", true);
		if(record == null) {
			return new DateTime();
		}

		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("LastLogin", true);
		if(field == null) {
			return new DateTime();
		}

		long ticksFromString = Utils.StringToLong(field.String);
		if (ticksFromString == 0) { //i.e. has not saved yet
			return new DateTime();
		} else {
			return new DateTime(ticksFromString, DateTimeKind.Utc);
		}
	}

	public static void SavePlayTime(TimeSpan time) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField("PlaySeconds", true);
		// Keeps whole seconds only, so 90.7 seconds is stored as 90. ForceSaveImmediate is called
		// where the other setters call RequestSave.
		field.Integer = (int)time.TotalSeconds;
		SaveLoadManager.Instance.ForceSaveImmediate();
	}
	
	/// <summary>
	/// Both an unset value and a stored 0 return an empty TimeSpan.
	/// </summary>
	public static TimeSpan GetPlayTime() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField("PlaySeconds", true);
		int playSeconds = field.Integer;
		if (playSeconds == 0) { //i.e. has not saved yet
			return new TimeSpan();
		} else {
			return new TimeSpan(0,0,playSeconds);
		}
	}

    /// <summary>
    /// The debug offset is kept in whole seconds in the static Times record; a null step or 0 gives
    /// a zero span.
    /// </summary>
    public static TimeSpan GetDebugOffsetTime() {
        SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetStaticSaveLoadFile();
        if(file == null) {
            return new TimeSpan();
        }

        SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("Times", true);
        if(record == null) {
            return new TimeSpan();
        }

        SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("DebugTime", true);
		if(field == null) {
			return new TimeSpan();
		}

        int playSeconds = field.Integer;
        if(playSeconds == 0) { 
            return new TimeSpan();
        } else {
            return new TimeSpan(0, 0, playSeconds);
        }
    }

    public static void SaveDebugOffsetTime(TimeSpan span) {
        SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField("DebugTime", true);
        field.Integer = (int)span.TotalSeconds;
        SaveLoadManager.Instance.RequestSave();
    }

    /// <summary>
    /// The offline offset uses the same whole-second scheme under OfflineOffset.
    /// </summary>
    public static TimeSpan GetOfflineOffsetTime() {
		SaveLoadManager.SaveLoadFile file = SaveLoadManager.Instance.GetStaticSaveLoadFile();
		if(file == null) {
			return new TimeSpan();
		}

		SaveLoadManager.SaveLoadRecord record = file.GetSaveLoadRecord("Times", true);
		if(record == null) {
			return new TimeSpan();
		}

		SaveLoadManager.SaveLoadField field = record.GetSaveLoadField("OfflineOffset", true);
		if(field == null) {
			return new TimeSpan();
		}

		int playSeconds = field.Integer;
		if(playSeconds == 0) { 
			return new TimeSpan();
		} else {
			return new TimeSpan(0, 0, playSeconds);
		}
    }
	
	public static void SaveOfflineOffsetTime(TimeSpan span) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField("OfflineOffset", true);
		field.Integer = (int)span.TotalSeconds;
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Shared getter and setter for DateTimes in the local Times record: default(DateTime) means
	/// read, and any other time is stored as its tick string and returned. On a read, an empty
	/// string or one equal to the emptyTest field gives default(DateTime); otherwise the ticks
	/// parse back as UTC. DateTime.MinValue cannot be stored, since it equals the read signal.
	/// </summary>
	private static DateTime SaveTime(string saveName, DateTime time = new DateTime()) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField(saveName, true);
		SaveLoadManager.SaveLoadField emptyField = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField("emptyTest", true);
		if(time == new DateTime()) {
			Logger.Log("Getting DateTime for " + saveName +", string is: " + field.String, 1, LogTag.SaveData);
			string fieldString = field.String;
			if(string.IsNullOrEmpty(fieldString) || field.String == emptyField.String) {
				return new DateTime();
			}
			return new DateTime(Utils.StringToLong(field.String), DateTimeKind.Utc);
		} else {
			field.String = time.Ticks.ToString();
			SaveLoadManager.Instance.RequestSave();
			return time;
		}
	}

	/// <summary>
	/// A static-file form of SaveTime that parses the stored string as ticks without the empty or
	/// emptyTest checks.
	/// </summary>
	private static DateTime SaveStaticTime(string saveName, DateTime time = new DateTime()) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Times", true).GetSaveLoadField(saveName, true);
		if(time == new DateTime()) {
			Logger.Log("Getting DateTime for " + saveName + ", string is: " + field.String, 1, LogTag.SaveData);
			return new DateTime(Utils.StringToLong(field.String), DateTimeKind.Utc);
		} else {
			field.String = time.Ticks.ToString();
			SaveLoadManager.Instance.RequestSave();
			return time;
		}
	}

	/// <summary>
	/// Unlike the tick strings elsewhere, the launch date is kept as DateTime.ToBinary in an Int64
	/// field, which also carries the Kind; FromBinary restores both.
	/// </summary>
	public static DateTime GetFirstLaunchDate() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("FirstLaunchDate", true);
		return DateTime.FromBinary(field.Int64);
	}

	public static DateTime SetFirstLaunchDate(DateTime datetime) {
		
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord("Player", true).GetSaveLoadField("FirstLaunchDate", true);
		field.Int64 = datetime.ToBinary();
		SaveLoadManager.Instance.RequestSave();
		// Returns the value read back from the field after storing it.
		return DateTime.FromBinary(field.Int64);
	}

	/// <summary>
	/// The last episode per lesson is keyed by the LessonType name in the static EpisodeLessons
	/// record.
	/// </summary>
	public static int GetLastEpisodeForLesson(LessonType lesson) {
		return SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("EpisodeLessons", true).GetSaveLoadField(lesson.ToString(), true).Integer;
	}
	
	public static void SetLastEpisodeForLesson(LessonType lesson, int episodeID) {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("EpisodeLessons", true).GetSaveLoadField(lesson.ToString(), true).Integer = episodeID;
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Each seen episode gets its own Boolean field, named by the episode id.
	/// </summary>
	public static void SaveEpisodeSeen(int episodeId) {
		string idString = episodeId.ToString();
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("EpisodesSeen", true).GetSaveLoadField(idString, true);
		field.Boolean = true;
		SaveLoadManager.Instance.RequestSave();
	}

	public static bool GetEpisodeSeen(int episodeId) {
		string idString = episodeId.ToString();
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("EpisodesSeen", true).GetSaveLoadField(idString, true);
		return field.Boolean;
	}

	/// <summary>
	/// Keyed by the enum's integer value, not its name, so renaming a ConversionType member keeps
	/// its old flag while renumbering it does not.
	/// </summary>
	public static bool GetConversion(ConversionType type) {
		string name = ((int)type).ToString();
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Conversion", true).GetSaveLoadField(name, true);
		return field.Boolean;
	}
	
	public static void SetConversion(ConversionType type) {
		string name = ((int)type).ToString();
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Conversion", true).GetSaveLoadField(name, true);
		field.Boolean = true;
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Conflicts are one field per friend id. RemoveFriendConflict deletes the field rather than
	/// setting false, and GetFriendConflict reads with false, so an absent or removed field reads
	/// as no conflict.
	/// </summary>
	public static void SetFriendConflict(string friendId) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("FriendConflict", true).GetSaveLoadField(friendId, true);
		field.Boolean = true;
		SaveLoadManager.Instance.RequestSave();
	}

	public static void RemoveFriendConflict(string friendId) {
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("FriendConflict", true).RemoveSaveLoadField(friendId);
		SaveLoadManager.Instance.RequestSave();
	}
	
	public static bool GetFriendConflict(string friendId) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("FriendConflict", true).GetSaveLoadField(friendId, false);
		if(field == null) {
			return false;
		}

		return field.Boolean;
	}

	public static bool GetSuccessfulAFPost() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("AFPost", true).GetSaveLoadField("Success", true);
		return field.Boolean;
	}
	
	public static void SetSuccessfulAFPost(bool success) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("AFPost", true).GetSaveLoadField("Success", true);
		field.Boolean = success;
		SaveLoadManager.Instance.RequestSave();
	}

	/// <summary>
	/// Only ever sets the static Exclude flag to true.
	/// </summary>
	public static void SetABExclude() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("ABTest", true).GetSaveLoadField("Exclude", true);
		field.Boolean = true;
		SaveLoadManager.Instance.RequestSave();
	}
	
	public static bool GetABExclude() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("ABTest", true).GetSaveLoadField("Exclude", true);
		return field.Boolean;
	}

	/// <summary>
	/// Sets the static BadDeviceId flag either way; CheckBadDeviceAccount reads the same field.
	/// </summary>
	public static void SetBadDeviceAccount(bool bad) {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Account", true).GetSaveLoadField("BadDeviceId", true);
		field.Boolean = bad;
		SaveLoadManager.Instance.RequestSave();
	}

	public static bool CheckBadDeviceAccount() {
		SaveLoadManager.SaveLoadField field = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Account", true).GetSaveLoadField("BadDeviceId", true);
		return field.Boolean;
	}
}
