/*
 * Centers the map on the next level. Once that movement completes, it ends and opens the chapter
 * special offer, recording the offer as seen in saved data and in in-memory progress.
 */
using UnityEngine;

public class SpecialOfferAfterAdvanceAction : BaseAction
{

    public SpecialOfferAfterAdvanceAction()
        : base()
    {
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        Game.Instance.CurrentMapManager.CenterOnNextLevel(
            () =>
            {
                End();

                DialogManager.Instance.Show<SpecialOfferController>("SpecialOfferDialog",
                    (SpecialOfferController dc) => { dc.SetupForChapterOffer(Game.Instance.CurrentArea); });

                SaveUtils.SetSeenSpecialOffer(Game.Instance.CurrentArea, true);
                Game.Instance.Progress.Chapters[Game.Instance.CurrentArea].SeenSpecialOffer = true;

            });
        return true;
    }

}
