/*
 * Reveals the prize present: it plays its theme-coloured idle animation, jumps it from below the
 * screen to its target and shows the slice-complete dialog. When the jump finishes, it spawns an
 * arrival effect and ends 1.5 s later.
 */
using UnityEngine;

public class RevealPrizeAction : BaseAction
{

    public ProgressPoint Marker;

    public RevealPrizeAction(ProgressPoint markerData)
    {
        Marker = markerData;
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        string seqItem = "appearIdle_" + GameUtils.GetSliceColorName(Marker.Theme).ToLower();

        Game.Instance.CurrentMapManager.ProgressSequence.Present.PlayAnimation(seqItem);

        Vector3 startCamPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        // This is the same target CreateProgressPresent measured from when it placed the present
        // off screen, so the jump travels straight up.
        Vector3 targetPos = new Vector3(startCamPos.x, startCamPos.y - 3.5f, 10f);

        var jump = Tween.CreateSequence("Slice Jump", Game.Instance.CurrentMapManager.ProgressSequence.Present.GameObj, RevealComplete, 0.2f);
        jump.AddClip(Tween.MoveTo(targetPos, 1.0f, EaseType.EaseOutBack, 0f, false)).Play();

        // Show sequence
        Game.Instance.CurrentMapManager.ProgressSequence.SliceCompleteDialog.Show();

        return true;
    }

    /// <summary>
    /// Called when the jump sequence finishes. The effect is created at the present's final
    /// position.
    /// </summary>
    public void RevealComplete()
    {
        Logger.Log("Present Reveal Complete.");

        var effect = ResourceManager.Create("PrizeArriveEffect", Game.Instance.CurrentMapManager.ProgressSequence.Present.GameObj.transform.position);

        Wait.For(1.5f, End);
    }
}
