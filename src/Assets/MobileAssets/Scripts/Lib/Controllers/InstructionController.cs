/*
 * Instruction dialog that darkens the screen, slides in a title and exit button, grows border
 * lines, and fills a scroll view with a fixed list of instruction modules stacked top to bottom.
 * While it is open it locks the current level and the map manager, and the back button closes it
 * the same way the exit button does. Exit resumes the map manager at once, but the level only
 * resumes in Exited, after the darken fade ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class InstructionController : DialogController
{
	public GameObject Darken;
	public GameObject ExitButton;
    public GameObject BorderLines;
    public GameObject ScrollContent;
    public GameObject Title;
    public ContactSupportPage _supportPage;

    private List<String> mInsModules;

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		// Initialize hides the parts (exit button 100 up, title 170 up, lines at zero width,
		// darken transparent) so that the slides, fade and scale in Enter bring them into place.
		MoveBy(ExitButton, new Vector3(0, 100, 0));
        MoveBy(Title, new Vector3(0, 170, 0));
        BorderLines.transform.localScale = new Vector3(0, 1, 1);
		Darken.GetComponent<UnityEngine.UI.Image>().color = new Color(0, 0, 0, 0);

		return true;
	}

	public override void Terminate () {
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();

		if(Game.Instance.CurrentLevel != null) {
			Game.Instance.CurrentLevel.Lock();
		}
        if (Game.Instance.CurrentMapManager != null)
        {
            Game.Instance.CurrentMapManager.Lock();
        }
        
        SlideDown(ExitButton, 100, 0.5f, null, 0.2f);
        Fade(Darken, 0, 0.9f, 0.5f);
        SlideDown(Title, 170, 0.5f);

        TweenComp seq = Tween.CreateComp("LineGrow");

        // Entered is tied to the border-line sequence, which scales the lines from zero width to
        // full over one second.
        seq.AddSequence(BorderLines, Entered)
            .AddClip(Tween.ScaleTo(Vector3.one, 1, EaseType.EaseOutSine));

        seq.Play();

        // This listener is paired with the RemoveListener call in Exit.
        Signal.AddListener(SigType.BackButton, HandleBackButton);
    }

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

        FadeContents(ExitButton, 1, 0, 0.5f);
        // Only the darken fade carries Exited, so the level resumes when that half-second fade
        // ends.
        Fade(Darken, 0.9f, 0, 0.5f, Exited);
        
        FadeContents(Title, 1, 0, 0.5f);
        FadeContents(BorderLines, 1, 0, 0.5f);
        FadeContents(ScrollContent, 1, 0, 0.5f);

        if (Game.Instance.CurrentMapManager != null) { Game.Instance.CurrentMapManager.Resume(); }
        Signal.RemoveListener(SigType.BackButton, HandleBackButton);
    }

	public override void Exited()
	{
		base.Exited();
        if (Game.Instance.CurrentLevel != null)
        {
            Game.Instance.CurrentLevel.Resume();
        }
    }

    public void HandleExit()
    {
        DialogManager.Instance.Remove("InstructionDialog");
    }

    public void SetData(string priority = null)
    {
        FillContent(priority);
    }

    public void ShowContactSupport()
    {
        _supportPage.Show();
    }

    void FillContent(string priority = null)
    {
        List<String> modulesList = new List<string>();
        float offset = 0;

        List<String> orderedList = GetModulesList();
        modulesList.AddRange(orderedList);

        // Modules are stacked by adding up each one's Height. With heights 200 and 300, the second
        // module sits at y = -200 and the content becomes 530 tall, the sum plus 30.
        for (int i = 0; i < modulesList.Count; i++)
        {
            INST_ModuleController mod = (INST_ModuleController) DialogManager.Instance.AddModuleOld(modulesList[i], this, ScrollContent);
            mod.SetPosition(new Vector2(0, -offset));                  // Set X = 110 to center in scrollview
            offset += mod.Height;
        }

        ScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, offset + 30);
    }

    List<String> GetModulesList()
    {
        // The order of this list is the display order, top first.
        return new List<string>{"INST_ContactUs", "INST_BasicModule", "INST_StarterModule", "INST_BoosterModule", "INST_LivesModule", "INST_InfLivesModule"};
    }

    private void HandleBackButton()
    {
        HandleExit();
    }
}
