/*
 * Ends at once, then opens the special offer dialog for the current chapter, marks the offer as
 * seen in both saved data and in-memory progress, and resumes the map.
 */
using UnityEngine;

public class ShowSpecialOfferAction : BaseAction
{

	public ShowSpecialOfferAction() : base()
	{
	}

	public override bool CanStart()
	{
		return true;
	}

	public override bool Start()
	{
		End();
		DialogManager.Instance.Show<SpecialOfferController>("SpecialOfferDialog", 
            (SpecialOfferController dc) => { dc.SetupForChapterOffer(Game.Instance.CurrentArea); });
		SaveUtils.SetSeenSpecialOffer (Game.Instance.CurrentArea, true);
		Game.Instance.Progress.Chapters[Game.Instance.CurrentArea].SeenSpecialOffer = true;
		Game.Instance.CurrentMapManager.Resume();
		return true;
	}

}
