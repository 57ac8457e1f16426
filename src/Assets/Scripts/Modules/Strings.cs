// Imported by LevelEditorMenuController, LevelMergeController, LevelSettingsController; nothing in it is used.
namespace Strings
{
}
