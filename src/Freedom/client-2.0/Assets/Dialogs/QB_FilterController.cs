/*
 * Theme filter button in the quote browser. It shows an icon, tint and localized label for a
 * LifeFocusType, or the all-quotes look for None. Presses go to the parent QuoteBrowserController,
 * and the button switches between a highlighted and a plain look. SetData must run before
 * HandlePress or Select, since both read the stored type.
 */
using UnityEngine;
using UnityEngine.UI;

public class QB_FilterController : DialogController 
{
    public Image Base;
    public Image Icon;
    public Text ThemeText;

    /// <summary>
    /// Type last passed to SetData; HandlePress, Select and Unselect all read it.
    /// </summary>
    LifeFocusType mType;


    public override bool Initialize( string name )
    {
        base.Initialize(name);
        return true;
    }

    public override void Terminate( )
    {
        base.Terminate();
    }

    public override void Enter( )
    {       
        base.Enter();
        Entered();
    }

    public override void Exit( bool terminate = false )
    {
        base.Exit(terminate);
        Exited();
    }

    public void SetData(LifeFocusType type)
    {
        mType = type;

        // None stands for the all-quotes filter, so it uses fixed sprite and text keys instead of
        // a theme name.
        if(type != LifeFocusType.None)
        {
            string name = GameUtils.GetNaturalThemeName(type);

            Icon.sprite = ResourceManager.GetSprite("Icon_" + name);
            Icon.color = ColorUtils.GetThemeIconColor(type);
            ThemeText.text = CSVManager.Get("GameText", "mood_" + name.ToLower(), CSVManager.Language).ToUpper();
        } else
        {
            Icon.sprite = ResourceManager.GetSprite("Icon_AllQuotes");
            Icon.color = ColorUtils.GetThemeIconColor(type);
            ThemeText.text = CSVManager.Get("GameText", "ui_all", CSVManager.Language).ToUpper();
        }

        // These three lines restore the unselected look, which is how Unselect undoes the colors
        // Select sets.
        Base.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        Base.material = null;
        ThemeText.color = Utils.PSDColor(92, 92, 92, 255);
    }

    public void HandlePress()
    {
        QuoteBrowserController qbc = ModuleParent as QuoteBrowserController;
        if(qbc != null)
        {
            // Presses are ignored while the parent's filters are sliding.
            if(qbc.SlidingFilters == false)
            {
                qbc.SelectFilter(mType);
            }
        }
    }

    public void Select()
    {
        Base.GetComponent<Image>().color = ColorUtils.GetThemeIconColor(mType);

        Icon.GetComponentInChildren<Image>().color = Color.white;
        ThemeText.GetComponentInChildren<Text>().color = Color.white;
    }

    public void Unselect()
    {
        // Rerunning SetData with the same type resets the base, icon and label colors to their
        // plain state.
        SetData(mType);
    }
}
