/*
 * A tutorial action that, while it runs, sets itself as the tutorial's current interactables, so
 * Contains can be asked which board indices take touches. It also forces the level into play when
 * it starts. End clears the flag, and clears the shared slot only if it still points here, before
 * completing the base action.
 */
using System.Collections.Generic;

/// <summary>
/// While it runs only the tiles at the given indices ("i;j;k") take the player's touches.
/// </summary>
public class TutorialInteractableAction : BaseAction
{
    private List<int> mIndices = new List<int>();

    public TutorialInteractableAction(string args)
    {
        string[] indices = args.Split(';');
        for (int i = 0; i < indices.Length; i++)
        {
            // Entries that aren't numbers or are negative are dropped, so "2;a;-1;5" keeps [2, 5].
            int index = Utils.StringToInt(indices[i], -1);
            if (index >= 0)
            {
                mIndices.Add(index);
            }
        }
    }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();
        Game.Instance.Tutorials.InteractablesActive = true;
        Game.Instance.Tutorials.CurrentInteractables = this;
        if (Globals.Level != null)
        {
            Globals.Level.ForcePlay();
        }
        return true;
    }

    public override void End()
    {
        Game.Instance.Tutorials.InteractablesActive = false;
        if (Game.Instance.Tutorials.CurrentInteractables == this)
        {
            Game.Instance.Tutorials.CurrentInteractables = null;
        }
        base.End();
    }

    public bool Contains(int index)
    {
        return mIndices.Contains(index);
    }
}
