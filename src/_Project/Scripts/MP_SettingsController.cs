/*
 * Drives the settings dialog: sound and music toggles saved through SaveUtils, version and client
 * ID labels, a cycling profile picture, connection status icons and a row of Facebook buttons
 * switched by index. Initialize starts a background network test and fills the labels.
 * EndConnectionTest stores the result in mNetworkTestPass and calls FBRefreshButtons, which picks
 * a button from that flag and from the account and Facebook login states. Login runs
 * FBLoginAndGetProfilePic, then LoginSuccess, an optional account login, then EndLoginSuccess;
 * logout runs FBLogOut then OnLogout, and both paths end by closing the active MenuPanelDialog.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MP_SettingsController : DialogController 
{
	public Dictionary<FacebookStatus, GameObject> FacebookStatuses;
	public GameObject FacebookStatusArea;
	public Image ProfilePicture;
	public GameObject SoundsImage;
	public GameObject MusicImage;
	public GameObject SoundsInactiveImage;
	public GameObject MusicInactiveImage;
	/// <summary>
	/// SetFBButtons activates the element whose index equals its argument and hides the rest, so
	/// the order here must match the indices 0, 1 and 2 it is called with.
	/// </summary>
	public GameObject[] mFBButtons;
	public GameObject mCollectGemsImage;
	public GameObject mGemsLineImage;
	public Text Version;
	public Text ClientID;
	public Text AvatarName;

	public RectTransform ConnectionPanel;
	public Image NetworkIcon;
	public Image TimeKeeperIcon;
	public Image AccountIcon;

	private bool mSoundOn;
	private bool mMusicOn;
	/// <summary>
	/// Reset to false on each Initialize; until EndConnectionTest stores a pass, FBRefreshButtons
	/// shows the cannot-connect button.
	/// </summary>
	private bool mNetworkTestPass;

	public bool RewardCollected
	{
		get { return SaveUtils.CollectedFacebookLoginReward(); }
	}

	public bool RewardNotCollected
	{
		get { return !RewardCollected; }
	}

	public bool ShowingFacebookImage
	{
		get { return !FacebookManager.Instance.IsActiveLoggedIn; }
	}

	public bool ConnectionProblems
	{
		get { return !AccountManager.Instance.IsLoggedIn; }
	}

	public enum FacebookStatus
	{
		CantConnect,
		ConnectPrompt,
		LogoutPrompt
	}

	/// <summary>
	/// The setter updates both icons and saves the muted flag as the inverse, so SoundOn = true
	/// stores muted = false.
	/// </summary>
	public bool SoundOn
	{
		get { return mSoundOn; }
		set
		{
			mSoundOn = value;
			SoundsImage.SetActive (mSoundOn);
			SoundsInactiveImage.SetActive (!mSoundOn);
			SaveUtils.SetSoundMuted (!mSoundOn);
		}
	}

	public bool MusicOn
	{
		get { return mMusicOn; }
		set
		{
			mMusicOn = value;
			MusicImage.SetActive (mMusicOn);
			MusicInactiveImage.SetActive (!mMusicOn);
			SaveUtils.SetMusicMuted (!mMusicOn);
		}
	}

	public override bool Initialize(string name)
	{
		mNetworkTestPass = false;
		CheckConnectionStatus();

		// Reading the saved muted flags through the setters shows the right icons and writes the
		// same values back.
		MusicOn = !SaveUtils.GetMusicMuted ();
		SoundOn = !SaveUtils.GetSoundMuted ();

		Version.text = CSVManager.Get("GameText", "ui_version", CSVManager.Language).ToUpper () + GameUtils.VersionString ();

		RefreshDeviceID ();

		SetPic ();

		FBRefreshButtons ();

		base.Initialize(name);
		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();
		Entered();
	}

	public void CheckConnectionStatus()
	{
		// The icon stays visible in its pending color until EndConnectionTest either hides it on
		// success or recolors it on failure.
		NetworkIcon.gameObject.SetActive(true);
		NetworkIcon.color = Utils.PSDColor(128, 167, 255, 255);

		NetworkTest.TestConnectionInBackground(PriorityType.Normal, EndConnectionTest);

		// These two icons are set from the current state only and are not revisited when the
		// network test finishes.
		TimeKeeperIcon.gameObject.SetActive(!TimeKeeper.AreYouSure);
		AccountIcon.gameObject.SetActive(!AccountManager.Instance.IsLoggedIn);
	}

	private void EndConnectionTest(bool success)
	{
		Logger.Log("Finished Settings Page Login test.", 1, LogTag.Default);

		mNetworkTestPass = success;
		if (!success)
		{
			// Guards against the icon having been destroyed before this callback runs; a destroyed
			// Unity object tests as false.
			if(NetworkIcon)
				NetworkIcon.color = Utils.PSDColor(216, 67, 67, 255);
		}
		else
		{
			if(NetworkIcon)
				NetworkIcon.gameObject.SetActive(false);
		}

		FBRefreshButtons();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}


	#region Facebook methods
	public void FBLoginAndGetProfilePic()
	{
		Logger.Log("Getting FB profile -- will need to login if not connected", 1, LogTag.Default);

		FacebookManager.Instance.Login(LoginSuccess, LoginFail);
	}

	private void LoginSuccess()
	{
		AvatarName.text = FacebookManager.Instance.FBProfileName;
		// If the Facebook login is not yet tied to the game account, the Facebook user ID is saved
		// and an account login runs first with EndLoginSuccess as its callback; otherwise
		// EndLoginSuccess is called straight away with true.
		if(!FacebookManager.Instance.IsAccountLoggedIn)
		{
			AccountManager.Instance.SaveFBID(FacebookManager.Instance.UserID);
			AccountManager.Instance.LogIn(false, EndLoginSuccess);		
		}
		else
		{
			EndLoginSuccess(true);
		}
	}
	private void EndLoginSuccess(bool i_result)
	{
		SetPic();
		FBRefreshButtons();
		// ShowingFacebookImage depends on the Facebook login state, so its bindings are refreshed
		// here.
		UIBindings.Instance.Refresh("ShowingFacebookImage");
		DialogManager.Instance.GetActiveDialog<MenuPanelController>("MenuPanelDialog").ForceClose(null);
	}

	private void LoginFail()
	{
		Logger.Log("[MP_Settings]: LogIn Server Fail", 2, LogTag.Server);
		FBRefreshButtons();
	}

	private void FBRefreshButtons()
	{
		// Starts from the generic profile label; only the Facebook-logged-in case below replaces
		// it with the profile name.
		AvatarName.text = CSVManager.Get("GameText", "ui_profile", CSVManager.Language).ToUpper();
		SetPic();

		// Case order matters: a failed network test or a missing account login shows button 2
		// whatever the Facebook state is.
		if (!mNetworkTestPass || !AccountManager.Instance.IsLoggedIn)
		{
			Logger.Log ("[MPSettings]: FB Button, account logged in: " + AccountManager.Instance.IsLoggedIn + " - showing cannot connect", 1, LogTag.Server);
			SetFBButtons (2);
			return;
		}

		if (FacebookManager.Instance.IsAccountLoggedIn)
		{
			Logger.Log ("[MPSettings]: FB Button, FB account logged in: " + FacebookManager.Instance.IsAccountLoggedIn + " - showing logout", 1, LogTag.Server);
			AvatarName.text = FacebookManager.Instance.FBProfileName;
            SetFBButtons(1);
            return;
		}

		Logger.Log ("[MPSettings]: FB Button, account logged in but not FB: " + FacebookManager.Instance.IsAccountLoggedIn + " - showing connect to FB", 1, LogTag.Server);
		// Only this connect case updates the collect-gems and gem-line images.
		SetFBButtons(0);
		SetGemLine();
	}

	public void FBLogOut()
	{
		Logger.Log("Log out of FB", 1, LogTag.Default);
		FacebookManager.Instance.Logout(OnLogout);
	}

	public void OnLogout()
	{
		NextPic();
		AvatarName.text = CSVManager.Get("GameText", "player_name", CSVManager.Language).ToUpper();
		// Client ID text has the form label, colon, account string, the same format
		// RefreshDeviceID and ConfirmFBProfile build.
		ClientID.text = CSVManager.Get("GameText", "ui_clientID", CSVManager.Language).ToUpper() + ": " + GameUtils.AccountString();

		SetFBButtons(0);
		SetGemLine();
		DialogManager.Instance.GetActiveDialog<MenuPanelController>("MenuPanelDialog").ForceClose(null);
    }

	/// <summary>
	/// On success fills the name, client ID and picture from the Facebook profile; on failure it
	/// only logs and leaves the labels unchanged.
	/// </summary>
	private void ConfirmFBProfile(bool i_result)
	{
		if (i_result)
		{
			Logger.Log("Profile first name: " + FacebookManager.Instance.FBProfileName, 1, LogTag.Default);
			AvatarName.text = FacebookManager.Instance.FBProfileName;
			ClientID.text = CSVManager.Get("GameText", "ui_clientID", CSVManager.Language).ToUpper() + ": " + GameUtils.AccountString();
			SetPic();
		}
		else
		{
			Logger.Log("[MP_Settings]: Something went wrong with getting FB profile", 2, LogTag.Default);
		}
    }
    #endregion

    public void RateApp()
	{
        Application.OpenURL(Game.Instance.Tuning.URL.AndroidRateURL);
    }

	public void ShowHelp()
	{
        InstructionController controller = (InstructionController)DialogManager.Instance.Show("InstructionDialog");
		controller.SetData(null);
	}

	public void ShowStore()
	{
        ShopController controller = (ShopController)DialogManager.Instance.Show("ShopDialog");
		controller.SetData(null, null, null, SpendPath.PlainGemStore);
	}

	public void ToggleMusic()
	{
		MusicOn = !MusicOn;
	}

	public void ToggleSound()
	{
		SoundOn = !SoundOn;
	}

	public void HandleViewPolicy()
	{
		Application.OpenURL(Game.Instance.Tuning.URL.PrivacyPolicyURL);
	}

	public void HandleAccountInfo()
	{
		DialogManager.Instance.Show("AccountFieldDialog");
	}

	public void RefreshDeviceID()
	{
		ClientID.text = CSVManager.Get("GameText", "ui_clientID", CSVManager.Language).ToUpper() + ": " + GameUtils.AccountString();
	}

	private void SetFBButtons(int which)
	{
		// unlogged in 0, logged in 1, cannot connect 2.
		for(int i = 0; i < mFBButtons.Length; i++)
		{
			if(i == which)
				mFBButtons[i].SetActive(true);
			else
				mFBButtons[i].SetActive(false);
		}
	}

    private void SetGemLine()
	{
		// The two images are exclusive: the collect-gems prompt shows until HasCollectedGems is
		// true, then the gem line shows instead.
		mCollectGemsImage.SetActive(!FacebookManager.Instance.HasCollectedGems);
		mGemsLineImage.SetActive(FacebookManager.Instance.HasCollectedGems);
	}

	public void NextPic()
	{
		SaveUtils.SetPictureToNext(true);
		SetPic();
	}

	public void PrevPic()
	{
		SaveUtils.SetPictureToNext(false);
		SetPic();
	}

	private void SetPic()
	{
		// A null texture leaves the current sprite in place.
		Texture2D picture = SaveUtils.GetCurrentPictureTexture(true);
		if(picture == null)
			return;

		Rect rec = new Rect(0, 0, picture.width, picture.height);
		Sprite picSprite = Sprite.Create(picture, rec, new Vector2(.5f, 0.5f)); 
		ProfilePicture.sprite = picSprite;

		// The player's map marker uses the same picture, so it is refreshed whenever a map manager
		// exists.
		if(Game.Instance.CurrentMapManager != null)
			Game.Instance.CurrentMapManager.UpdatePlayerMarkerPicture();
	}
}
