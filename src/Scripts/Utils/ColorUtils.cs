/*
 * Hands out each theme's colours and the UI materials tinted with them, through one palette
 * lookup. Every public colour getter goes through Theme, which chooses a theme's five-colour set
 * and then lets Pick return one shade of it, so a colour has exactly one place to change. The
 * material builders load a named material through ResourceManager and construct a new Material
 * from it; the themed ones then set its two gradient colours from two shades of the theme. Nothing
 * here keeps state between calls, and each material call returns a separate new instance.
 */
using UnityEngine;

// The theme colours of each life focus and the UI materials tinted with them.
// Gradient materials are copies of a material from Resources with the game's gradient colours (_OuterColor, _InnerColor) set.
public static class ColorUtils
{
    /// <summary>
    /// The five shades of a theme, in the same order as Pick's colour parameters, so each palette
    /// row below reads Bright, Glow, Main, Pale, Dark.
    /// </summary>
    private enum Shade
    {
        Bright = 0,
        Glow = 1,
        Main = 2,
        Pale = 3,
        Dark = 4,
    }

    #region Palette

    /// <summary>
    /// Event and SpecialEvent share one palette, and the default branch gives every other value,
    /// None included, a fallback set, so this never fails for an unlisted theme.
    /// </summary>
    private static Color Theme(LifeFocusType theme, Shade shade)
    {
        switch (theme)
        {
            case LifeFocusType.Love:
                return Pick(shade, Utils.PSDColor(255, 90, 94), Utils.PSDColor(223, 57, 59), Utils.PSDColor(195, 25, 25), Utils.PSDColor(255, 219, 219), Utils.PSDColor(90, 30, 30));
            case LifeFocusType.Knowledge:
                return Pick(shade, Utils.PSDColor(193, 120, 240), Utils.PSDColor(173, 98, 200), Utils.PSDColor(127, 12, 242), Utils.PSDColor(240, 209, 249), Utils.PSDColor(70, 30, 89));
            case LifeFocusType.Wellness:
                return Pick(shade, Utils.PSDColor(255, 118, 220), Utils.PSDColor(245, 90, 200), Utils.PSDColor(182, 28, 156), Utils.PSDColor(255, 181, 218), Utils.PSDColor(93, 25, 79));
            case LifeFocusType.Nature:
                return Pick(shade, Utils.PSDColor(5, 234, 180), Utils.PSDColor(14, 200, 165), Utils.PSDColor(1, 166, 70), Utils.PSDColor(182, 254, 202), Utils.PSDColor(30, 80, 40));
            case LifeFocusType.Spirituality:
                return Pick(shade, Utils.PSDColor(89, 195, 249), Utils.PSDColor(80, 200, 240), Utils.PSDColor(0, 135, 255), Utils.PSDColor(180, 234, 253), Utils.PSDColor(35, 70, 130));
            case LifeFocusType.Creativity:
                return Pick(shade, Utils.PSDColor(255, 205, 50), Utils.PSDColor(254, 200, 38), Utils.PSDColor(240, 162, 11), Utils.PSDColor(255, 246, 195), Utils.PSDColor(88, 71, 24));
            case LifeFocusType.Event:
            case LifeFocusType.SpecialEvent:
                return Pick(shade, Utils.PSDColor(255, 214, 90), Utils.PSDColor(250, 190, 60), Utils.PSDColor(220, 150, 20), Utils.PSDColor(255, 243, 205), Utils.PSDColor(90, 60, 10));
            default:
                return Pick(shade, Utils.PSDColor(200, 200, 200), Utils.PSDColor(200, 200, 200), Utils.PSDColor(100, 100, 100), Utils.PSDColor(255, 255, 255), Utils.PSDColor(50, 50, 50));
        }
    }

    /// <summary>
    /// Any shade outside Bright to Pale, including a value cast from an out-of-range int, falls to
    /// the default and returns the dark colour.
    /// </summary>
    private static Color Pick(Shade shade, Color bright, Color glow, Color main, Color pale, Color dark)
    {
        switch (shade)
        {
            case Shade.Bright: return bright;
            case Shade.Glow:   return glow;
            case Shade.Main:   return main;
            case Shade.Pale:   return pale;
            default:           return dark;
        }
    }

    #endregion

    #region Colors

    /// <summary>
    /// Several getters share one shade, for example icon, badge icon, button and play icon are all
    /// Main, so editing a theme's Main colour in Theme changes all of them together.
    /// </summary>
    public static Color GetThemeShadowColor(LifeFocusType theme) { return Theme(theme, Shade.Dark); }
    public static Color GetThemeIconColor(LifeFocusType theme) { return Theme(theme, Shade.Main); }
    public static Color GetThemeMarkerColor(LifeFocusType theme) { return Theme(theme, Shade.Bright); }
    public static Color GetThemeMarkerCenterColor(LifeFocusType theme) { return Theme(theme, Shade.Pale); }
    public static Color GetThemeMarkerGlowColor(LifeFocusType theme) { return Theme(theme, Shade.Glow); }
    public static Color GetThemeBadgeIconColor(LifeFocusType theme) { return Theme(theme, Shade.Main); }
    public static Color GetThemeBadgeInnerColor(LifeFocusType theme) { return Theme(theme, Shade.Pale); }
    public static Color GetThemeBadgeBorderColor(LifeFocusType theme) { return Theme(theme, Shade.Bright); }
    public static Color LifeFocusButtonColor(LifeFocusType theme) { return Theme(theme, Shade.Main); }
    public static Color PreGameRearBannerColor(LifeFocusType theme) { return Theme(theme, Shade.Glow); }
    public static Color PreGameScoreCardColor(LifeFocusType theme) { return Theme(theme, Shade.Pale); }
    public static Color BonusBannerTextColor(LifeFocusType theme) { return Theme(theme, Shade.Dark); }
    public static Color PlayIconColor(LifeFocusType theme) { return Theme(theme, Shade.Main); }
    public static Color SolveButtonColor(LifeFocusType theme) { return Theme(theme, Shade.Bright); }
    public static Color ObjectiveCountColor(LifeFocusType theme) { return Theme(theme, Shade.Dark); }

    #endregion

    #region Materials

    /// <summary>
    /// Constructing a new Material from the loaded one means setting colours below changes only
    /// this copy. Nothing here keeps or destroys the copy, so the caller owns it.
    /// </summary>
    private static Material Copy(string name)
    {
        return new Material(ResourceManager.GetMaterial(name));
    }

    /// <summary>
    /// Parameters are in the order outer, inner, which the score banner overloads below swap on
    /// purpose.
    /// </summary>
    private static Material Gradient(string name, Color outer, Color inner)
    {
        Material mat = Copy(name);
        mat.SetColor("_OuterColor", outer);
        mat.SetColor("_InnerColor", inner);
        return mat;
    }

    public static Material GenericMaterial() { return Copy("GenericGradient"); }
    public static Material TutorialMaterial() { return Copy("TutorialGradient"); }
    public static Material TutorialImageMaterial() { return Copy("TutorialImageGradient"); }
    public static Material LargeTutorialMaterial() { return Copy("LargeTutorialGradient"); }
    public static Material MenuPanelMaterial() { return Copy("MenuPanelGradient"); }
    /// <summary>
    /// The tab number is appended to the resource name, so tab 2 loads "MenuTabGradient2"; no range
    /// check is made here.
    /// </summary>
    public static Material MenuTabMaterial(int tab) { return Copy("MenuTabGradient" + tab); }

    /// <summary>
    /// The outer colour is the theme's Bright shade and the inner one its Main shade.
    /// </summary>
    public static Material BonusBannerMat(LifeFocusType theme)
    {
        return Gradient("BannerGradient", Theme(theme, Shade.Bright), Theme(theme, Shade.Main));
    }

    /// <summary>
    /// Pale outside, Glow inside.
    /// </summary>
    public static Material IntroCardBackgroundGradient(LifeFocusType theme)
    {
        return Gradient("IntroCardGradient", Theme(theme, Shade.Pale), Theme(theme, Shade.Glow));
    }

    /// <summary>
    /// Main outside, Bright inside, the reverse of the banner order above.
    /// </summary>
    public static Material LifeFocusRadialGrad(LifeFocusType theme)
    {
        return Gradient("RadialGradient", Theme(theme, Shade.Main), Theme(theme, Shade.Bright));
    }

    public static Material LargeDialogThemedGradient(LifeFocusType theme)
    {
        return LargeDialogThemedGradient(Theme(theme, Shade.Bright), Theme(theme, Shade.Main));
    }

    /// <summary>
    /// The upper-left colour goes into _OuterColor and the lower-right one into _InnerColor.
    /// </summary>
    public static Material LargeDialogThemedGradient(Color upperLeft, Color lowerRight)
    {
        return Gradient("LargeDialogGradient", upperLeft, lowerRight);
    }

    /// <summary>
    /// Main is passed as inner and Dark as outer, so the resulting material has _OuterColor set to
    /// Dark and _InnerColor set to Main.
    /// </summary>
    public static Material ScoreBannerCenterGradient(LifeFocusType theme) { return ScoreBannerCenterGradient(Theme(theme, Shade.Main), Theme(theme, Shade.Dark)); }
    public static Material ScoreBannerLeftGradient(LifeFocusType theme) { return ScoreBannerLeftGradient(Theme(theme, Shade.Main), Theme(theme, Shade.Dark)); }
    public static Material ScoreBannerRightGradient(LifeFocusType theme) { return ScoreBannerRightGradient(Theme(theme, Shade.Main), Theme(theme, Shade.Dark)); }

    /// <summary>
    /// These overloads take (inner, outer) but hand them to Gradient as (outer, inner), so each
    /// colour still reaches the property its parameter name says.
    /// </summary>
    public static Material ScoreBannerCenterGradient(Color inner, Color outer) { return Gradient("ScoreBannerCenterGradient", outer, inner); }
    public static Material ScoreBannerLeftGradient(Color inner, Color outer) { return Gradient("ScoreBannerLeftGradient", outer, inner); }
    public static Material ScoreBannerRightGradient(Color inner, Color outer) { return Gradient("ScoreBannerRightGradient", outer, inner); }

    #endregion
}
