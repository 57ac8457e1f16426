// Imported by BoardSettingsController and PreGameController; nothing in it is used.
namespace Gameplay
{
}
