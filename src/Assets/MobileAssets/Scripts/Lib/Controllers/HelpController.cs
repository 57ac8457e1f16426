/*
 * Help dialog that slides its content panel up from below and its exit button down from above,
 * over a dimming cover. Initialize moves both off-screen by the same distances that Enter and Exit
 * slide them, so these three methods must stay in step. Enter locks the map manager when one
 * exists, and Exit resumes it. CloseHelp asks the DialogManager to remove the dialog by name.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class HelpController : DialogController
{
    public GameObject Cover;
    public GameObject Content;
    public GameObject ExitButton;
    public GameObject ScrollView;
    public GameObject ScrollWindow;
    public SpendPath Path;
    public float OpenTime;
    private int mModulePadding = 27;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        // These offsets (1000 down, 100 up) are undone by the slides in Enter; changing one
        // without the other leaves the parts misplaced.
        MoveBy(Content, new Vector3(0, -1000, 0));
        MoveBy(ExitButton, new Vector3(0, 100, 0));

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public void FillStoreContent(StoreItem item, StoreButtonDelegate successDelegate = null, StoreButtonDelegate failDelegate = null)
    {
        foreach (Transform child in ScrollWindow.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        int numItems = 1;
        int height = 242;
        // Integer division makes 1 / 2 equal 0, so with one item the window height comes out as
        // just the padding, 27.
        int windowHeight = (numItems / 2) * (height + mModulePadding) + mModulePadding;


        ScrollWindow.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, windowHeight);
    }

    public override void Enter()
    {
        base.Enter();
        SlideDown(ExitButton, 100, 0.75f);
        SlideUp(Content, 1000, 0.75f, Entered, 0f, EaseType.EaseOutQuart);
        Fade(Cover, 0, 0.75f, 0.75f);

        if (Game.Instance.CurrentMapManager != null)
        {
            Game.Instance.CurrentMapManager.Lock();
        }

        OpenTime = Time.time;
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        SlideUp(ExitButton, 100, 0.5f, null);
        // Only the content slide carries Exited, so the dialog counts as closed once the content
        // has left the screen.
        SlideDown(Content, 1000, 0.5f, Exited); 
        Fade(Cover, 0.75f, 0f, 0.5f);

        if (Game.Instance.CurrentMapManager != null)
        {
            Game.Instance.CurrentMapManager.Resume();
        }
    }

    public void CloseHelp()
    {
        DialogManager.Instance.Remove("HelpDialog");
    }
}
