/*
 * Life-lost dialog that shows either a heart-break animation or an infinite-lives notice.
 * Initialize picks the texts and visuals from the life state, then pushes the content 1000 units
 * down so Enter can slide it back up. Once entered, it removes itself, right away with infinite
 * lives or after the heart-break animation ends. SuckExited then opens the pre-game dialog for the
 * same level, set up by the level's source.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class YouSuckController : DialogController 
{
	public SkeletonAnimation HeartBreak;
	public GameObject InfiniteLivesImg;
	public GameObject Content;
	public GameObject Darken;

	public Text Title;
	public Text Info;

	/// <summary>
	/// Remembers the branch chosen in Initialize for Entered.
	/// </summary>
	private bool mInfinite = false;

	public YouSuckController()
	{
		
	}

	public override bool Initialize(string name)
	{
		if (LifeManager.Instance.HasInfinite)
		{
			Title.text = CSVManager.Get("GameText", "no_lives_lost", CSVManager.Language).ToUpper();
			Info.text = CSVManager.Get("GameText", "infinite_lives", CSVManager.Language) + "!";
			HeartBreak.gameObject.SetActive(false);
			InfiniteLivesImg.SetActive(true);
			mInfinite = true;
		}
		else 
		{
			Title.text = CSVManager.Get("GameText", "oh_no", CSVManager.Language).ToUpper();
			Info.text = CSVManager.Get("GameText", "lost_life", CSVManager.Language) + "!";
			HeartBreak.gameObject.SetActive(true);
			InfiniteLivesImg.SetActive(false);
			mInfinite = false;
		}

		// Texts are set before base initialisation; the offset below comes after it.
		base.Initialize(name);
		
		Content.GetComponent<Image>().material = ColorUtils.GenericMaterial();
		Darken.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
		// Offsets the content by -1000 so the 1000-unit SlideUp in Enter brings it back to place.
		MoveBy(Content, new Vector3(0f, -1000f));
		
		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();
		SlideUp(Content, 1000f, 1f, Entered, 0f, EaseType.EaseOutQuint);
		FadeContents(Darken, 0f, 0.6f, 0.3f, null, .3f, EaseType.EaseOutQuart);
	}
	
	public override void Entered()
	{
		base.Entered();

		// if the player has infinite lives, players don't lose any lives, so we skip the animation
		// let the player retry and close the panel
		if (mInfinite)
		{
			// No life is lost here, so the dialog closes without waiting for an animation.
			DialogManager.Instance.Remove("YouSuckDialog", SuckExited);
		}
		else
		{
			// The heart breaking animation
			HeartBreak.AnimationName = "heartBreak";
			// The dialog is removed only when the Spine animation raises End.
			HeartBreak.state.End +=
				delegate(Spine.AnimationState state, int trackIndex)
				{
					DialogManager.Instance.Remove("YouSuckDialog", SuckExited);
				};
		}
	}

	private void SuckExited()
	{
		DialogManager.Instance.Show<PreGameController>("PreGameDialog", SetUpDialog, null);
	}

	private void SetUpDialog(PreGameController ctrl)
	{
		// Episode and event levels pass their full level data; any other source passes only the
		// level ID.
		if(Globals.Level.Source == LevelSource.Episode)
		{
			ctrl.SetUpForEpisode(Globals.Level.Data, true);
		}
		else if(Globals.Level.Source == LevelSource.Event)
		{
			ctrl.SetUpForEvent(Globals.Level.Data, true);
		}
		else
		{
			ctrl.SetUpForNormalLevel(Globals.Level.Data.ID, true);
		}
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		
		// Slides back down the same 1000 units, while the backdrop fades out in parallel.
		SlideDown(Content, 1000f, .4f, Exited, 0f, EaseType.EaseInBack);
		FadeContents(Darken, 0.6f, 0f, 0.3f, null, 0f, EaseType.EaseOutQuart);
	}
}
