/*
 * Chapter selection dialog that lays out up to four chapter thumbnail cards and animates them in
 * and out. Initialize hides the button bar and background and creates the cards shifted 1050 units
 * down. Enter removes the map HUD, raises the cards one after another and fades the background in,
 * calling Entered when that fade ends. Exit slides the buttons away, fades the background and
 * sends the cards alternately left and right, calling Exited from the card animation.
 * CloseNavigator restores the map HUD and menu panel.
 */
using System.Collections.Generic;

using UnityEngine;

public class ChapterNavigationController : DialogController
{
    public GameObject Background;
    public GameObject Buttons;
    public GameObject ScrollContent;

    /// <summary>
    /// Cards in creation order; the parity of each index decides which side that card leaves by in
    /// Exit.
    /// </summary>
    private List<ChapterNavigationModuleController> mChapterCards = new List<ChapterNavigationModuleController>();

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        // hide areas off screen
        MoveBy(Buttons, new Vector2(0.0f, 200.0f));
        // hide background
        FadeContents(Background, 1.0f, 0.0f, 0.0f, null, 0.0f, EaseType.EaseOutQuart);

        // create chapter cards
        CreateChapterCards();

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        AnimateIn();

        // Always remove this on top of ourselves
        DialogManager.Instance.Remove("MapHUD");

        SlideDown(Buttons, 200.0f, 0.75f, null, 0.0f, EaseType.EaseOutQuad);
        FadeContents(Background, 0.0f, 1.0f, 1.0f, Entered, 0.0f, EaseType.EaseOutQuart);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        SlideUp(Buttons, 200.0f, 0.75f, null, 0.0f, EaseType.EaseOutQuart);
        FadeContents(Background, 1.0f, 0.0f, 0.75f, null, 0.5f, EaseType.EaseOutQuart);

        TweenComp comp = Tween.CreateComp("chapters");
        for (int i = 0; i < mChapterCards.Count; ++i)
        {
            TweenSequence sequence = comp.AddSequence(mChapterCards[i].gameObject, null, 0.0f);
            // Even indices leave to the left and odd ones to the right: cards 0 and 2 move -600
            // and cards 1 and 3 move +600, each scaled by UIScale.
            if (i % 2 == 0)
            {
                sequence.AddClip(Tween.MoveTo(new Vector3(-600.0f * DialogManager.Instance.UIScale, 0.0f, 0.0f), 1.0f, EaseType.EaseOutQuad, 0.0f, true));
            }
            else
            {
                sequence.AddClip(Tween.MoveTo(new Vector3(600.0f * DialogManager.Instance.UIScale, 0.0f, 0.0f), 1.0f, EaseType.EaseOutQuad, 0.0f, true));
            }
        }
        comp.Play();
        // Exited is tied to the card composition, not to the background fade started above.
        comp.OnComplete = Exited;
    }

    private void CreateChapterCards()
    {
        // Chapter 1
        {
            // Card creation stops at the first chapter index that is not below ChapterList.Count -
            // 1: with four chapters, cards for chapters 1 and 2 are made and the check for chapter
            // 3 returns. Chapter 0 never gets a card.
            if (1 >= Game.Instance.ChapterList.Count - 1)
            {
                return;
            }
            ChapterNavigationModuleController card = (ChapterNavigationModuleController)DialogManager.Instance.AddModuleOld("ChapterThumb", this, ScrollContent);
            card.SetOrientation(new Vector2(-160.0f, -100.0f), 2.5f);
            card.SetChapter(1, "Chapter1Thumb");

            // Starts the card 1050 units below its layout position so that AnimateIn can raise it
            // into place.
            MoveBy(card.gameObject, new Vector3(0.0f, -1050.0f, 0.0f));
            mChapterCards.Add(card);
        }

        // Chapter 2
        {
            if (2 >= Game.Instance.ChapterList.Count - 1)
            {
                return;
            }
            ChapterNavigationModuleController card = (ChapterNavigationModuleController)DialogManager.Instance.AddModuleOld("ChapterThumb", this, ScrollContent);
            card.SetOrientation(new Vector2(160.0f, -150.0f), -2.0f);
            card.SetChapter(2, "Chapter2Thumb");

            MoveBy(card.gameObject, new Vector3(0.0f, -1050.0f, 0.0f));
            mChapterCards.Add(card);
        }

        // Chapter 3
        {
            if (3 >= Game.Instance.ChapterList.Count - 1)
            {
                return;
            }
            ChapterNavigationModuleController card = (ChapterNavigationModuleController)DialogManager.Instance.AddModuleOld("ChapterThumb", this, ScrollContent);
            card.SetOrientation(new Vector2(-160.0f, -525.0f), -1.0f);
            card.SetChapter(3, "Chapter3Thumb");

            MoveBy(card.gameObject, new Vector3(0.0f, -1050.0f, 0.0f));
            mChapterCards.Add(card);
        }

        // Chapter 4
        {
            if (4 >= Game.Instance.ChapterList.Count - 1)
            {
                return;
            }
            ChapterNavigationModuleController card = (ChapterNavigationModuleController)DialogManager.Instance.AddModuleOld("ChapterThumb", this, ScrollContent);
            card.SetOrientation(new Vector2(160.0f, 575.0f), 2.0f);
            card.SetChapter(4, "Chapter4Thumb");

            MoveBy(card.gameObject, new Vector3(0.0f, -1050.0f, 0.0f));
            mChapterCards.Add(card);
        }
    }

    private void AnimateIn()
    {
        TweenComp comp = Tween.CreateComp("chapters");
        for (int i = 0; i < mChapterCards.Count; ++i)
        {
            TweenSequence sequence = comp.AddSequence(mChapterCards[i].gameObject, null, 0.25f);
            // The delay grows by 0.25 s per card, so with three cards the last one starts 0.5 s
            // after the first.
            sequence.AddClip(Tween.MoveTo(new Vector3(0.0f, 1050.0f * DialogManager.Instance.UIScale, 0.0f), 0.75f, EaseType.EaseOutCubic, i * 0.25f, true));
        }
        comp.Play();
    }

    public void CloseNavigator()
    {
        // Undoes the HUD removal done in Enter by showing the map HUD and menu panel again.
        DialogManager.Instance.Remove("ChapterNavigationDialog");
        DialogManager.Instance.Show("MapHUD");
        DialogManager.Instance.Show("MenuPanelDialog");
    }
}
