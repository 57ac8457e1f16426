/// <summary>
/// Describes where a map transition should land: the parameterless constructor means the current
/// position, and the others instead set a level id, a pie and slice pair, or a percentage.
/// </summary>
public class MapTransitionDestination
{
	public bool Current;
	public long LevelId;
	public int Pie;
	public int Slice;

	public float Percent;

	public MapTransitionDestination()
    {
		Current = true;
    }

	public MapTransitionDestination(long id)
    {
		LevelId = id;
    }

	public MapTransitionDestination(int pie, int slice)
    {
		Pie = pie;
		Slice = slice;
    }

	public MapTransitionDestination(float percent)
    {
		Percent = percent;
    }
}
