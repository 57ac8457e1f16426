/*
 * Drives one on-screen letter key used to guess letters of the current level's quote. Set-up calls
 * SetSize, SetParent and SetLetter. SetLetter caches the child Text and reads the letter's state,
 * and RefreshLetter then colours the key by whether the letter is available and useful. Select
 * sends a LetterGuess signal only when the quote still offers the letter and the parent HUD's
 * CanGuess allows it, then redraws the key.
 */
using UnityEngine;
using UnityEngine.UI;


public class LetterButtonController : DialogController
{
  private LetterType mLetterType;
  private Letter mLetter;
  private Text mText;
  /// <summary>
  /// This size is restored on every refresh and stays (0, 0) until SetSize is called, so SetSize
  /// must come before SetLetter.
  /// </summary>
  private Vector2 mOriginalSize;

  private LetterHudController mGHC;

  public Image RightOrWrong = null;

  public string MyLetter { get{ return mLetterType.ToString(); } }
  /// <summary>
  /// False when there is no current level; otherwise true only if the quote reports the letter
  /// available, and the reasons for a refusal are logged.
  /// </summary>
  public bool IsClickable
  {
    get {
      if (Game.Instance.CurrentLevel == null)
      {
        Logger.Log("There is no current level.", 2, LogTag.Interactions);
        return false;
      }
	  
      if (Game.Instance.CurrentLevel.Quote.IsAvailable (mLetterType)) {
        Logger.Log ("Successful letter select. " + mLetterType, 2, LogTag.Interactions);
        return true;
      } else {
        Logger.Log("The Letter " + mLetterType + " Is not available.", 2, LogTag.Interactions);
        if (!Game.Instance.CurrentLevel.Quote.IsUntried (mLetterType))
          Logger.Log("The Letter " + mLetterType + " has already been tried.", 2, LogTag.Interactions);
        if (!Game.Instance.CurrentLevel.Quote.IsInPhrase (mLetterType))
          Logger.Log("The Letter " + mLetterType + " is not used in the phrase.", 2, LogTag.Interactions);
        return false;
      }
    }

  }
  public override bool Initialize(string name)
  {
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

  public override void Exit(bool terminate)
  {
    base.Exit(terminate);
    Exited();
  }

  public void SetParent(LetterHudController ghc)
  {
    mGHC = ghc;
  }

  public void SetSize (Vector2 size)
  {
    RectTransform myRT = gameObject.GetComponent<RectTransform>();
    mOriginalSize = size;
    myRT.sizeDelta = size;
  }

  public void SetAnchoredPosition (Vector2 min, Vector2 max)
  {
    RectTransform myRT = this.gameObject.GetComponent<RectTransform>();
    myRT.anchorMin = min;
    myRT.anchorMax = max;
  }

  /// <summary>
  /// Needs a current level, and must run before RefreshLetter because it assigns mText.
  /// </summary>
  public void SetLetter(LetterType letter, int size)
  {
    mText=this.gameObject.GetComponentInChildren<Text>();
    mText.text = letter.ToString();
    mLetterType = letter;
    mLetter = Game.Instance.CurrentLevel.Quote.GetLetter(mLetterType);
    mText.fontSize = size;
    RefreshLetter();
  }

  public void RefreshLetter()
  {
    // The letter state is read again from the quote each time, so the key follows guesses made
    // elsewhere.
    mLetter = Game.Instance.CurrentLevel.Quote.GetLetter(mLetterType);
        
	// Find our character button guts
    Image image= this.gameObject.GetComponentInChildren<Image>();
    Sprite effectSprite = null;
    image.color = Color.white;

	// Both branches use the same sprite and differ only in colour: an available key is opaque, an
	// unavailable but useful one is faded white, and an unavailable useless one is dark with grey
	// text.
	if (mLetter.Available) { 
      effectSprite = ResourceManager.GetSprite("LetterButton");
      image.color = Utils.PSDColor(255, 255, 255, 255);
      mText.color = Utils.PSDColor(65, 65, 65, 255);
      this.gameObject.GetComponent<RectTransform>().sizeDelta = mOriginalSize;
    } else {
      effectSprite = ResourceManager.GetSprite("LetterButton");
      if (mLetter.Useful) {
        image.color = Utils.PSDColor(255, 255, 255, 100);
        mText.color = Utils.PSDColor(65, 65, 65, 255);
      } else {
        image.color = Utils.PSDColor(0, 0, 0, 100);
        mText.color = Utils.PSDColor(160, 160, 160, 255);
      }
      this.gameObject.GetComponent<RectTransform>().sizeDelta = mOriginalSize;
      // Every unavailable letter gets its right-or-wrong marker.
      ShowStatus();
    }
    image.sprite = effectSprite;
  }

  public void ShowStatus()
  {
    // Once the marker is visible, this method never changes its sprite again.
    if (this.RightOrWrong.gameObject.activeSelf)
      return;

    mLetter = Game.Instance.CurrentLevel.Quote.GetLetter(mLetterType);

    this.RightOrWrong.gameObject.SetActive(true);

    string effect;
    // An ActualValue of 0.01 or less, including 0, counts as a wrong guess.
    if (mLetter.ActualValue > 0.01f)
      effect = "GuessState_right";
    else
      effect = "GuessState_wrong";

    RightOrWrong.sprite = ResourceManager.GetSprite(effect);
  }

  public void Select()
  {
    // SetParent must have run before a clickable key is selected, because mGHC is read here.
    if (IsClickable && mGHC.CanGuess)
    {
      Signal.Send<LetterType>(SigType.LetterGuess, mLetterType);
    }

    // The key is redrawn whether or not a guess was sent.
    RefreshLetter();
  }
}
