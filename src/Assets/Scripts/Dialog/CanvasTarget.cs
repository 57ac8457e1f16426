/// <summary>
/// Which canvas DialogManager.Show places a dialog under.
/// </summary>
public enum CanvasTarget
{
	Main = 0,
	Tutorial = 1,
}
