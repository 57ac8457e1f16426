/// <summary>
/// GameObject layer numbers the game renders with.
/// </summary>
public static class LayerID
{
	public const int UI = 5;
}
