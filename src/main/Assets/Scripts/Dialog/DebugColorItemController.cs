// A line of the objectives dialog: one colour-collect goal (tile colour and amount), removable.
public class DebugColorItemController : DialogController
{
    private ObjectiveData mData;

    public ObjectiveData Data
    {
        get { return mData; }
        set
        {
            mData = value;
            UIBindings.Instance.Refresh("Label");
        }
    }

    public string Label
    {
        get { return mData != null ? mData.Collect + " x" + mData.Amount : string.Empty; }
    }

    public void HandleRemove()
    {
        LevelObjectivesController objectives = ModuleParent as LevelObjectivesController;
        if (objectives != null)
        {
            objectives.RemoveColorObjective(this);
        }
    }
}
