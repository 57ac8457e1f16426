// Imported by EpisodeProgressObject, MoreInfoObject, BoardSettingsController; nothing in it is used.
namespace UI
{
}
