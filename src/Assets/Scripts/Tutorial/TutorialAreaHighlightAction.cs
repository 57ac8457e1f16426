/*
 * Tutorial step that locks the current level and disables dialogs while it runs. For the
 * "GameQuote" type it also builds a mask object over the quote's frame with a large translucent
 * black child sprite, drawing the overlay above the mask. End resumes the level, re-enables
 * dialogs, destroys the mask object and switches the tutorial camera off.
 */
using UnityEngine;

public class TutorialAreaHighlightAction : BaseAction
{
    private GameObject target;
    /// <summary>
    /// Only "GameQuote" builds the mask; any other value only locks the level and disables dialogs.
    /// </summary>
    private string mType;

    public TutorialAreaHighlightAction(string args) 
    {
        mType = args;
        Initialize();
    }

    public override void Initialize() 
    {}

    public override void ActiveUpdate() 
    {}

    public override bool Start() 
    {
        base.Start();
        if(Game.Instance.CurrentLevel != null)
            Game.Instance.CurrentLevel.Lock();
        Logger.Log("Starting Tutorial Area Highlight Action",Logger.Level.Warning,LogTag.Tutorials);

        DialogManager.Instance.DisableDialogs(string.Empty);

        if(mType == "GameQuote")
        {
            ShowQuoteMask();   
        }
   

        return true;
    }

    private void ShowQuoteMask()
    {
        Logger.Log("QUOTE AREA MASK!!!", Logger.Level.Warning);
        // The camera is switched on only in this branch, but End switches it off for every type.
        Game.Instance.Tutorials.CameraSwitch(true);

        Rect quoteFrame = Game.Instance.CurrentLevel.Quote.GameQuoteType.Frame;

        target = new GameObject("SpriteMask");
        target.layer = 11;
        target.transform.SetParent(SceneManager.Instance.GetParentObject().transform, false);

        Vector2 centre = Game.Instance.CurrentLevel.Quote.GameQuoteType.WorldPos;
        target.transform.position = new Vector3(centre.x, centre.y, 0f);
        // The mask is the frame size plus 0.2 wide and 0.3 high, so a 4 by 1 frame gives a scale
        // of 4.2 by 1.3.
        target.transform.localScale = new Vector3(quoteFrame.width + 0.2f,quoteFrame.height + 0.3f,1.0f);
        var maskScript = target.AddComponent<SpriteMask>();
        maskScript.type = SpriteMask.Type.Sprite;
        maskScript.sprite = ResourceManager.GetSprite("White_bg");
        maskScript.size = new Vector2(1,1);
        maskScript.inverted = true;

        // The mask object's SpriteRenderer is sorted at 900, below the overlay child at 1000.
        var behind = target.GetComponent<SpriteRenderer>();
        behind.sortingOrder = 900;

        Sprite bgSprite = ResourceManager.GetSprite("White_bg");
        var behindBG = AttachSprite(bgSprite,new Vector2(0,0));
        behindBG.sortingOrder = 1000;
    }

    private SpriteRenderer AttachSprite(Sprite sprite, Vector2 position)
    {
        var child = new GameObject(sprite.name);
        child.layer = 11;
        child.transform.parent = target.transform;

        child.transform.localPosition = position;
        var srenComp = child.AddComponent<SpriteRenderer>();
        srenComp.sprite = sprite;
        srenComp.color = new Color(0,0,0,0.75f);

        // The child's scale of 25 multiplies with its parent's scale, so under a 4.2 wide mask the
        // overlay is 105 units wide.
        child.transform.localScale = new Vector3(25,25,1f);

        return srenComp;
    }

    

    public override void End()
    {
        if(Game.Instance.CurrentLevel != null)
            Game.Instance.CurrentLevel.Resume(false,false);
        DialogManager.Instance.EnableDialogs();
        GameObject.Destroy(target);
        Game.Instance.Tutorials.CameraSwitch(false);
        base.End();
    }

    public override bool CanStart() 
    {
        return true;
    }
}
