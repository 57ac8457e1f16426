/*
 * Shows an episode message dialog in the current episode's colours and sizes its panel to fit the
 * title and message. Initialize colours the graphics, picks out the panel graphics that will fade,
 * and then makes them fully transparent. Enter fades them in with the Darken overlay, and Exit
 * fades them out. SetData fills in the text, sizes the panel and stores a callback that OnClick
 * runs before it removes the dialog. When the exit fade ends, Exited asks EpisodeManager to parse
 * the current and upcoming episodes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class EpisodeMessageController : DialogController
{
    public GameObject Panel;
    public GameObject Darken;
    public Text EventTitle;
    public RectTransform TitleRect;
    public List<Graphic> ColoredGraphics;
    public List<Graphic> TopText;
    public List<Graphic> ButtonImages;
    public List<Graphic> MessageText;
    public List<Graphic> ExcludeFade;
    public Text Message;
    /// <summary>
    /// Fixed panel width, so SetData places the horizontal offsets at -270 and +270.
    /// </summary>
    private const float WIDTH = 540.0f;

    private RectTransform mPanelRect;
    private Action mOnExit;
    /// <summary>
    /// The panel graphics whose alpha FadeIn and FadeOut set; it is filled once in Initialize.
    /// </summary>
    private List<Graphic> mPanelGraphics;
    private Image mGradient;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        mPanelRect = Panel.GetComponent<RectTransform>();

        for (int i = 0; i < ButtonImages.Count; i++)
        {
            ButtonImages[i].color = ColorUtils.LifeFocusButtonColor(LifeFocusType.Event);
        }

        for (int i = 0; i < TopText.Count; i++)
        {
            TopText[i].color = Utils.HexToColor(EpisodeManager.Instance.Current.Data.UpperTextColor);
        }

        for (int i = 0; i < MessageText.Count; i++)
        {
            MessageText[i].color = Utils.HexToColor(EpisodeManager.Instance.Current.Data.MidTextColor);
        }
        
        // GetComponentsInChildren also returns the Panel's own Graphic. Anything listed in
        // ExcludeFade is left out, so the fades never change its alpha.
        Graphic[] panelGraphics = Panel.GetComponentsInChildren<Graphic>();
        mPanelGraphics = new List<Graphic>();
        for(int i = 0; i < panelGraphics.Length; i++)
        {
            if(!ExcludeFade.Contains(panelGraphics[i]))
            {
                mPanelGraphics.Add(panelGraphics[i]);
            }
        }

        mGradient = Panel.GetComponent<Image>();
        mGradient.material = ColorUtils.LargeDialogThemedGradient(LifeFocusType.Event);
        Darken.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        // Sets alpha 0 on every faded graphic and on the gradient's _Alpha, so nothing shows until
        // Enter fades it in.
        FadeIn(0.0f);

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        // Entered is the callback of the Darken fade, not of the panel's fade sequence.
        Fade(Darken, 0.0f, 0.75f, 0.3f, Entered, 0.0f, EaseType.EaseOutSine);

        TweenSequence seq = Tween.CreateSequence("EpisodeFadeIn", this.gameObject, null, 0.0f);
        seq.AddClip(Tween.OnUpdate(FadeIn, 0.5f, EaseType.EaseOutQuart, 0.0f));
        seq.Play();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Fade(Darken, 0.5f, 0.0f, 0.5f, Exited, 0.0f, EaseType.EaseOutQuart);
        TweenSequence seq = Tween.CreateSequence("GenericFadeOut", this.gameObject, null, 0.0f);
        seq.AddClip(Tween.OnUpdate(FadeOut, 0.5f, EaseType.EaseOutQuart, 0.0f));
        seq.Play();
    }

    public override void Exited()
    {
        base.Exited();

        EpisodeManager.Instance.ParseCurrentAndUpcoming();
    }

    public void SetData(string text, Action onExit = null)
    {
        string title = EpisodeManager.Instance.Current.DisplayName;

        mOnExit = onExit;

        Message.text = text;
        RectTransform rect = Panel.GetComponent<RectTransform>();
        // Height is 170 for the close button, plus 80 and the message's preferred height, plus
        // 100. A '^' in the title adds 40 and moves the message up 40 to make room for a second
        // title line. For example, a preferred height of 120 and no '^' gives 170 + 200 + 100 =
        // 470, so the vertical offsets are -235 and +235.
        float normalExtraHeight = 100;

        if(title.Contains("^"))
        {
            normalExtraHeight += 40;
            RectTransform textRect = Message.GetComponent<RectTransform>();
            Vector2 prevPos = textRect.anchoredPosition;
            textRect.anchoredPosition = new Vector2(prevPos.x, prevPos.y + 40);
        }

        EventTitle.text = FormatTitle(title);
        float movingPartsHeight = 80 + Message.preferredHeight;
        float closeButton = 170.0f;
        float height = closeButton + movingPartsHeight + normalExtraHeight;
        rect.offsetMin = new Vector2(-WIDTH / 2, -height / 2);
        rect.offsetMax = new Vector2(WIDTH / 2, height / 2);
    }

    private string FormatTitle(string s)
    {
        // Each '^' becomes a line break, so "a^b" shows as two upper-case lines.
        string formatted = s.Replace('^', '\n');
        return formatted.ToUpper();
    }

    public void OnClick()
    {
        if (mOnExit != null)
        {
            mOnExit();
        }

        DialogManager.Instance.Remove("EpisodeMessageDialog");
    }

    private void FadeIn(float f)
    {
        for(int i = 0; i < mPanelGraphics.Count; i++)
        {
            Color c = mPanelGraphics[i].color;
            mPanelGraphics[i].color = new Color(c.r, c.g, c.b, f);
        }

        mGradient.material.SetFloat("_Alpha", f);
    }

    private void FadeOut(float f)
    {
        for (int i = 0; i < mPanelGraphics.Count; i++)
        {
            Color c = mPanelGraphics[i].color;
            // Mirrors FadeIn with 1 - f, so f = 0.25 gives alpha 0.75. The RGB channels are kept.
            mPanelGraphics[i].color = new Color(c.r, c.g, c.b, 1.0f-f);
        }

        mGradient.material.SetFloat("_Alpha", 1.0f - f);
    }
}
