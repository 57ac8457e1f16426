/*
 * Taps the marker that currently has the map's focus and checks that the pregame dialog for the
 * expected level opens. The tap is a Click signal at the marker's projected screen position, and
 * Verify decides pass or interrupt once PreGameDialogEntered fires. It taps CurrentFocus rather
 * than looking up _levelId, so a preceding move to the marker is what makes the two match.
 */
using UnityEngine;
using Red;

public class SelectFocusMarkerAction : Red.BaseAction {
    long _levelId;
    public SelectFocusMarkerAction(long id) {
        Name = "SelectFocusMarker Action";

        _levelId = id;
    }

	public override bool CanStart() {
		return true;
	}

	public override void StartOverride() {
            SmokeTestController.Instance.LogAction(SmokeActionType.Action, "Selecting Focus Map Marker");

            BaseMapMarker focus = Game.Instance.CurrentMapManager.CurrentFocus;

            Vector3 pos = focus.gameObject.transform.position;
            // Projects the marker's world position through the first Camera found under the map
            // camera object, giving the screen point a player's tap would hit.
            Vector2 screenPoint = Game.Instance.CurrentMapManager.MapCamera.GetComponentInChildren<Camera>().WorldToScreenPoint(pos);

            Signal.Send<Vector2>(SigType.Click, screenPoint);
            Signal.AddListener(SigType.PreGameDialogEntered, HandleDialogEntered, true);

	}

    private void HandleDialogEntered()
    {
         Signal.RemoveListener(SigType.PreGameDialogEntered, HandleDialogEntered);

         /*Verify the dialog entered is what we think it should be*/
         if(!Verify())
         {
             string msg = "SelectFocusMarkerAction Failed Verification";
             
             SmokeTestController.Instance.LogAction(SmokeActionType.Error, msg);
             Interrupt(ActionFailType.Error, msg);
             return;
         }

         End();
    }

	public override void InterruptOverride(ActionFailType type) {
        Signal.RemoveListener(SigType.PreGameDialogEntered, HandleDialogEntered);
    }

    /// <summary>
    /// Passes only when the PreGameDialog is active, has finished entering and shows _levelId; each
    /// failed check logs its own error.
    /// </summary>
    public bool Verify()
    {
        
        PreGameController pgc = DialogManager.Instance.GetActiveDialog<PreGameController>("PreGameDialog");

        if (pgc == null){
            Debug.LogError("PreGame Dilaog controller is null.");
            return false;
        }

        if (!pgc.IsEntered){
            Debug.LogError("PreGame Dilaog has not finished entering.");
            return false;
        }

        if(pgc.LevelID != _levelId)
        {
            Debug.LogError("Pregame dialog level ID: " + pgc.LevelID + " does not match expected id: " + _levelId );
            return false;
        }

        return true;
    }
}
