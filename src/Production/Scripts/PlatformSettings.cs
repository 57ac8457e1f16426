/// <summary>
/// Folder names for game dialogs and in-game editor dialogs.
/// </summary>
public static class PlatformSettings
{
	public const string kDialogFolder = "Dialogs";
	public const string kInGameEditorDialogFolder = "GameEditor/Dialogs";
}
