/*
 * Starts the slice-complete background at the slice's on-screen position, ends when the
 * background's play callback fires, and clears the map HUD and menu panel from view.
 */
using UnityEngine;

public class ShowBackgroundAction : BaseAction
{
    Vector3 Pos;
    LifeFocusType mTheme;

    public ShowBackgroundAction(Vector3 startPos, LifeFocusType theme)
    {
        Pos = startPos;
        mTheme = theme;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        AudioManager.Instance.PlayCue("Audio/Cues/PieCollectIntro");

        // The slice's world position is projected through the map camera into viewport space and
        // then back out through the Game camera. This way, the background starts where the slice
        // appears on screen, even though the two cameras differ.
        Vector3 screenPos = Game.Instance.CurrentMapManager.MapCamera.GetComponentInChildren<Camera>().WorldToViewportPoint(Pos);
        Vector3 localPos = CameraManager.Instance.GetCamera("Game").ViewportToWorldPoint(screenPos);
        Vector3 backPos = new Vector3(localPos.x, localPos.y, 20f);

        Game.Instance.CurrentMapManager.Background.Play(backPos, End);

        // MapHUD is removed, while MenuPanelDialog is only hidden.
        DialogManager.Instance.Remove("MapHUD");
        DialogManager.Instance.Hide("MenuPanelDialog");

        return true;
    }
}
