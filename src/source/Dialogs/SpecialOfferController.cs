/*
 * Shows a one-time offer panel that slides up 500 units over a darkened backdrop and fades its
 * graphics in and out. A step tween feeds a 0–1 progress value to FadeIn or FadeOut, which set the
 * alpha of every cached panel graphic, except those listed in ExcludeFade, and the gradient
 * material's "_Alpha". SetupForChapterOffer unlocks the chapter's offer and adds a purchase button
 * for its item to ButtonArea. The back button removes the dialog while it is shown.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SpecialOfferController : DialogController
{
    public GameObject Darken;
    public GameObject Panel;

    public List<Graphic> ExcludeFade;

    public Text Price;

    private Image mGradient;
    public GameObject ButtonArea;

    private Graphic[] mPanelGraphics;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        // The backdrop starts fully transparent and the panel sits 500 units down, matching the
        // 500-unit SlideUp in Enter.
        Darken.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        MoveBy(Panel, new Vector3(0, -500));
        Signal.AddListener(SigType.BackButton, HandleExit, true);

        // The graphics are captured once here; only these are faded later.
        mPanelGraphics = Panel.GetComponentsInChildren<Graphic>();

        mGradient = Panel.GetComponent<Image>();
        // The panel image gets its own material so that FadeIn can drive "_Alpha" on it.
        mGradient.material = ColorUtils.GenericMaterial();

        // FadeOut(1) means FadeIn(0), so all faded graphics start invisible before Enter.
        FadeOut(1);

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        SlideUp(Panel, 500, 0.85f, Entered, 0, EaseType.EaseOutQuint);
        // The panel graphics fade in over 0.4 s after a 0.15 s delay, while the slide takes 0.85
        // s.
        RedTween.StepFunction(FadeIn, 0.4f, EaseType.EaseOutSine, null, 0.15f);
        Fade(Darken, 0, 0.75f, 0.3f, null, 0, EaseType.EaseOutSine);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        FadeContents(Darken, 0.5f, 0, 0.3f, null, 0, EaseType.EaseOutQuart);
        // Exited is called when this fade completes, not when the darkening finishes.
        RedTween.StepFunction(FadeOut, 0.3f, EaseType.EaseOutSine, Exited, 0);
        Signal.RemoveListener(SigType.BackButton, HandleExit);
    }

    public void HandleExit()
    {
        DialogManager.Instance.Remove("SpecialOfferDialog");
    }

    private void FadeIn(float f)
    {
        for(int i = 0; i < mPanelGraphics.Length; ++i)
        {
            // Graphics listed in ExcludeFade keep their own alpha through both fades.
            if(ExcludeFade.Contains(mPanelGraphics[i]))
            {
                continue;
            }

            Color col = mPanelGraphics[i].color;
            mPanelGraphics[i].color = new Color(col.r, col.g, col.b, f);
        }

        mGradient.material.SetFloat("_Alpha", f);
    }

    private void FadeOut(float f)
    {
        // Inverts the progress, so f = 0.25 sets alpha 0.75 and f = 1 sets alpha 0.
        FadeIn(1 - f);
    }

    public void SetupForChapterOffer(int chapter)
    {
        OneTimeOffer offer = StoreManager.Instance.UnlockChapterOffer(chapter);

        PurchaseButtonController buttonModule = (PurchaseButtonController)DialogManager.Instance.AddModuleOld("PurchaseButtonModule", this, ButtonArea);

        // The offer's ItemID selects the store item, and the purchase is tagged with the
        // UnlockChapter spend path.
        buttonModule.SetData(StoreManager.Instance.GetStoreItemByUniqueID(offer.ItemID), SpendPath.UnlockChapter, HandlePurchase, false, null);
    }

    private void HandlePurchase(StoreItem item, PurchaseRequestResult result)
    {
    }
}
