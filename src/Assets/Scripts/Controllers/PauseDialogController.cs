/*
 * In-level pause dialog that toggles sound and music, shows the account id, and offers resume,
 * replay, quit and help. Initialize loads the mute settings, moves the content below the screen
 * and clears the darken overlay. Enter locks the level, cancels any active power-up, slides the
 * content in, fades the overlay, hooks the back button and hides the game HUD. Exit either slides
 * the content out or, after quit or replay, hides it at once, and calls Exited when the fade ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseDialogController : DialogController {

	public GameObject Darken;
	public GameObject Content;
	public GameObject SoundsImage;
	public GameObject MusicImage;
	public GameObject SoundsInactiveImage;
	public GameObject MusicInactiveImage;
	public GameObject ClientText;
	public RectTransform ClientArea;
	public Text ClientTitle;
	public Text ClientID;
	public GameObject ReplayButton;
	bool quitEarlyClicked;
	bool mSoundOn;
	bool mMusicOn;

	/// <summary>
	/// The setter updates both icons and saves the inverse value as the muted flag.
	/// </summary>
	public bool SoundOn{
		get{
			return mSoundOn;
		}
		set{
			mSoundOn = value;
			SoundsImage.SetActive(mSoundOn);
			SoundsInactiveImage.SetActive(!mSoundOn);
			SaveUtils.SetSoundMuted(!mSoundOn);
		}
	}

	public bool MusicOn{
		get{
			return mMusicOn;
		}
		set{
			mMusicOn = value;
			MusicImage.SetActive(mMusicOn);
			MusicInactiveImage.SetActive(!mMusicOn);
			SaveUtils.SetMusicMuted(!mMusicOn);
		}
	}

	public override bool Initialize(string name){
		// These setters run before base.Initialize, so they write the stored mute values back
		// unchanged.
		MusicOn = !SaveUtils.GetMusicMuted();
		SoundOn = !SaveUtils.GetSoundMuted();
		base.Initialize(name);
		// The content is moved 1100 down so that the 1100 SlideUp in Enter returns it to its
		// layout position.
		MoveBy(Content, new Vector3(0,-1100,0));
		Darken.GetComponent<Image>().color = new Color(0,0,0,0);
		quitEarlyClicked = false;

		Content.GetComponent<Image>().material = ColorUtils.GenericMaterial();
		ClientID.text = GameUtils.AccountString();

		// Centers the title and id as one line: a 100-wide title with a 60-wide id gives an offset
		// of 20 and an area 200 wide, 160 plus 40 of padding.
		float offsetX = (ClientTitle.preferredWidth - ClientID.preferredWidth)/2;
		ClientText.GetComponent<RectTransform>().anchoredPosition = new Vector2(offsetX, 0);
		ClientArea.sizeDelta = new Vector2(ClientTitle.preferredWidth+ClientID.preferredWidth + 40, 40);
		// Replay is hidden for episode levels while a marathon is active.
		if (Game.Instance.CurrentLevel.Source == LevelSource.Episode && EpisodeManager.Instance.MarathonActive)
			ReplayButton.SetActive(false);

		return true;
	}
	public override void Terminate(){
		base.Terminate();
	}
	public override void Enter(){
		base.Enter();
		Game.Instance.CurrentLevel.Lock();
		// The power-up state is compared as a string; any value other than "None" is cancelled.
		if(Game.Instance.PowerUps.State != "None"){
			Game.Instance.PowerUps.CancelPowerUp();
		}
		SlideUp(Content, 1100F, 0.75F, Entered, 0.2F, EaseType.EaseOutQuint); 
		Fade(Darken, 0F, 0.75F, 0.3F);
		Signal.AddListener(SigType.BackButton, HandleBackButton, true);
		DialogManager.Instance.Hide("GameHUD");
	}

	public override void Exit(bool terminate){
		base.Exit(terminate);
		// After quit or replay, the content is hidden immediately instead of sliding out.
		if(quitEarlyClicked)
		{
			Content.SetActive(false);
		}else{
			SlideDown(Content, 1100F, 0.5F); 
		}
		// Exited runs when the 0.5 second fade-out finishes.
		Fade(Darken, 0.75F, 0F, 0.5F, Exited, 0F, EaseType.EaseInQuart);
		Signal.RemoveListener(SigType.BackButton, HandleBackButton);
    }

	public override void Exited(){
		base.Exited();
	}

	public void ExitGame(){
		// The flag is set before Remove so that Exit sees it and skips the slide.
		quitEarlyClicked = true;
		DialogManager.Instance.Remove("PauseDialog");
		Globals.Level.Goals.HandlePreFail(FailType.QuitEarly);
	}

	public void ReplayLevel() {
		quitEarlyClicked = true;
		DialogManager.Instance.Remove("PauseDialog");
		Globals.Level.Goals.HandlePreFail(FailType.Restart);
	}

	public void ResumeLevel(){
		// This pairs with the Lock in Enter. The level resumes before the dialog is removed.
		Game.Instance.CurrentLevel.Resume();
		DialogManager.Instance.Remove("PauseDialog");
	}

	public void ToggleMusic(){
		MusicOn = !MusicOn;
	}

	public void ToggleSound(){
		SoundOn = !SoundOn;
	}

	public void ShowHelp(){
		InstructionController inst = (InstructionController) DialogManager.Instance.Show("InstructionDialog");
		inst.SetData();
		DialogManager.Instance.Remove("PauseDialog");

	}

	void HandleBackButton(){
		ResumeLevel();
	}
}
