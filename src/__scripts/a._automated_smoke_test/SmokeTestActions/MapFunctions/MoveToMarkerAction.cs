/*
 * Slides the current map to the marker of the given level and ends once the map settles there, or
 * interrupts with an error if it settles on another marker.
 */
using UnityEngine;
using Red;

public class MoveToMarkerAction : Red.BaseAction {
    long _levelId;
    public MoveToMarkerAction(long id) {
        Name = "MoveMapToMarker Action";
        _levelId = id;
	}

	public override bool CanStart() {
        // Refuses to start, logging an error, when the level belongs to a chapter other than
        // Game.Instance.CurrentArea.
        int chapter = Game.Instance.Progress.GetChapterOfLevel(_levelId);
        if (chapter != Game.Instance.CurrentArea) {
            Debug.LogError("You are in the wrong chapter to move to level marker: " + _levelId);
            return false;
        }
        return true;
	}

	public override void StartOverride() {
         SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Start: Moving Map Focus to Level Marker: " + _levelId);
         Game.Instance.CurrentMapManager.SlideToMarkerId(_levelId);
        Signal.AddListener<long>(SigType.MapSettleOnMarker, HandleSettleOnMarker, true);
	}

	public override void InterruptOverride(ActionFailType type) {
        Signal.RemoveListener<long>(SigType.MapSettleOnMarker, HandleSettleOnMarker);
	}

    private void HandleSettleOnMarker(long id) {
        // The listener is dropped before either outcome, so each start handles one settle signal
        // only.
        Signal.RemoveListener<long>(SigType.MapSettleOnMarker, HandleSettleOnMarker);
        if (id != _levelId) {
            Interrupt(ActionFailType.Error, "Map is not on the correct marker");
        }
        else {
            End();
        }
    }
}
