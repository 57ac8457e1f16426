/*
 * Shows one quote panel on the map: a completed level shows the full quote text line by line, and
 * an unfinished one shows a grid of blank letter tiles instead. SetData must run before anything
 * is shown, because it loads the level record, theme and phrase that ParsePhraseData then lays
 * out. Below the quote or tiles it places the author and source lines. Show and Hide fade
 * FadeContent in and out and track their progress in a four-state machine. When a hide fades out
 * fully, the owning MapQuoteController is told through its EndHide.
 */
using System;
using BelnoDex;
using UnityEngine;
using UnityEngine.UI;

public class MapQuoteModuleController : DialogController
{
	public RectTransform ContentRect;

	public GameObject FadeContent;

	public GameObject QuoteContainer;

	public GameObject SimpleQuoteLine;

	public GameObject BoldQuoteLine;

	public Text AuthorText;

	public Text SourceText;

	public RectTransform SourceContainer;

	public GameObject UnfinishedQuoteContainer;

	public GameObject TilesParent;

	public GameObject LettersParent;

	public GameObject TileTemplate;

	public GameObject LetterTemplate;

	public BoxCollider2D SelectQuote;

	/// <summary>
	/// Level record passed to SetData; QuoteComplete and Level read from it, so neither is valid
	/// before SetData runs.
	/// </summary>
	private ProgressPoint mData;

	private PhraseData mPhrase;

	private LifeFocusType mTheme;

	private StateMachine mStates;

	private MapQuoteController mParent;

	private long mLevelID;

	public bool QuoteComplete
	{
		get
		{
			return mData.Complete;
		}
	}

	public long Level
	{
		get
		{
			return mData.Id;
		}
	}

	public string State
	{
		get
		{
			return mStates.CurrentState;
		}
	}

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		// The state machine starts in "Hidden", and Show and Hide check its state.
		InitializeStates();
		AuthorText.text = string.Empty;
		SourceText.text = string.Empty;
		return true;
	}

	private void InitializeStates()
	{
		mStates = new StateMachine("MapQuoteType");
		mStates.CreateState("Hidden");
		mStates.CreateState("Visible");
		mStates.CreateState("Showing");
		mStates.CreateState("Hiding");
		mStates.Begin("Hidden");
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

	public void SetData(ProgressPoint data, MapQuoteController parent)
	{
		mData = data;
		mParent = parent;
		mTheme = Game.Instance.Progress.GetSliceTheme(data.Pie, data.Slice);
		mLevelID = data.Id;
		// The phrase's Phrase, Full and Source strings all use '^' to separate their parts.
		mPhrase = QuoteManager.Instance.GetQuoteForLevelId(mLevelID).Data;
		ParsePhraseData();
	}

	public void ParsePhraseData()
	{
		string naturalThemeName = GameUtils.GetNaturalThemeName(mTheme);
		int height = 0;
		UnfinishedQuoteContainer.SetActive(!mData.Complete);
		QuoteContainer.SetActive(mData.Complete);
		if (mData.Complete)
		{
			height = SetFullText();
		}
		else
		{
			height = SetGameTiles();
		}
		// Example: a complete quote of three lines gives 3 × 32 = 96, so the source block is
		// anchored at y = -116.
		height += 20;
		SourceContainer.anchoredPosition = new Vector2(0f, -height);
		// Empty parts are dropped by the split, so "^Book" puts "Book" in AuthorText and leaves
		// SourceText empty.
		string[] array = mPhrase.Source.Split(new char[1] { '^' }, StringSplitOptions.RemoveEmptyEntries);
		if (array.Length > 0)
		{
			AuthorText.text = array[0];
		}
		if (array.Length > 1)
		{
			SourceText.text = array[1];
		}
		// Short content is centred in a 300-unit area. Continuing the example, 116 + 60 = 176, so
		// the content is moved down by (300 - 176) / 2 = 62. Content of 300 or more keeps its
		// position.
		height += 60;
		if (height < 300)
		{
			float offset = (300 - height) * 0.5f;
			ContentRect.anchoredPosition = new Vector2(0f, 0f - offset);
		}
	}

	public void LaunchQuoteJournal()
	{
		QuoteBrowserController quoteBrowserController = (QuoteBrowserController)DialogManager.Instance.Show("QuoteBrowserDialog");
		quoteBrowserController.SetData(Game.Instance.Progress.GetLevelPhrase(mLevelID));
	}

	private int SetGameTiles()
	{
		int height = 0;
		// Each '^' segment becomes one row of tiles. A space keeps its column but gets no tile, so
		// word gaps stay visible.
		string[] array = mPhrase.Phrase.Split(new char[1] { '^' }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < array.Length; i++)
		{
			for (int j = 0; j < array[i].Length; j++)
			{
				if (!(array[i].Substring(j, 1) == " "))
				{
					GameObject tile = UnityEngine.Object.Instantiate(TileTemplate) as GameObject;
					tile.transform.SetParent(TilesParent.transform, false);
					RectTransform component = tile.GetComponent<RectTransform>();
					// Tiles sit 43 apart and are centred on x = 0. For a 5-character row, j = 0
					// gives -86 and j = 4 gives 86. Each row is 55 lower than the one before.
					float x = j * 43 - (array[i].Length - 1) * 21.5f;
					float y = -(i * 55);
					component.anchoredPosition = new Vector2(x, y);
				}
			}
			height += 55;
		}
		// The template is hidden only after cloning, because clones copy its active state at the
		// moment they are made.
		TileTemplate.SetActive(false);
		return height;
	}

	private int SetFullText()
	{
		string[] array = mPhrase.Full.Split(new char[1] { '^' }, StringSplitOptions.RemoveEmptyEntries);
		int height = 0;
		for (int i = 0; i < array.Length; i++)
		{
			GameObject line = UnityEngine.Object.Instantiate(SimpleQuoteLine) as GameObject;
			line.transform.SetParent(QuoteContainer.transform, false);
			Text component = line.GetComponent<Text>();
			component.text = array[i];
			RectTransform component2 = line.GetComponent<RectTransform>();
			// Each line goes 32 units below the previous one, and the returned height is 32 × line
			// count.
			component2.anchoredPosition = new Vector2(0f, 0f - height);
			height += 32;
		}
		// Both templates are hidden after the clones are made, so only the cloned lines remain
		// visible. BoldQuoteLine is never cloned here.
		SimpleQuoteLine.SetActive(false);
		BoldQuoteLine.SetActive(false);
		return height;
	}

	public void Show()
	{
		// This handles reversing a hide partway through. Any running alpha animations are
		// destroyed so they cannot keep fading out or fire EndHide. The content then fades back to
		// full alpha over 0.5 s and calls EndShow when done.
		if (mStates.CurrentState == "Hiding")
		{
			AnimateAlpha[] components = FadeContent.GetComponents<AnimateAlpha>();
			foreach (AnimateAlpha component in components)
			{
				global::UnityEngine.Object.Destroy(component);
			}
			FadeContent.AnimateAlphaTo(1f, 0.5f, EaseMode.Out, EaseFunctionType.Exponential, default(float?), 0f, EndShow);
		}
		else
		{
			FadeContent.SetActive(false);
			FadeContent.SetActive(true);
			EndShow();
		}
		mStates.ForceSetState("Showing");
	}

	public void Hide()
	{
		// Existing fades are removed first so a new fade does not compete with one still running.
		AnimateAlpha[] components = FadeContent.GetComponents<AnimateAlpha>();
		foreach (AnimateAlpha component in components)
		{
			global::UnityEngine.Object.Destroy(component);
		}
		FadeContent.AnimateAlphaTo(0f, 0.5f, EaseMode.Out, EaseFunctionType.Exponential, default(float?), 0f, EndHide);
		mStates.ForceSetState("Hiding");
	}

	public void HideInstant()
	{
		FadeContent.SetActive(false);
	}

	private void EndHide()
	{
		// If a Show has moved the state off "Hiding" before this callback runs, nothing happens,
		// so the content stays active and the parent is not notified.
		if (!(mStates.CurrentState != "Hiding"))
		{
			mStates.ForceSetState("Hidden");
			FadeContent.SetActive(false);
			mParent.EndHide();
		}
	}

	private void EndShow()
	{
		mStates.ForceSetState("Visible");
	}
}
