/// <summary>
/// Names of the game's camera layers (CameraManager.GetCamera(Layers.Game)).
/// </summary>
public static class Layers
{
	public const string Game = "Game";
	public const string UI = "UI";
}
