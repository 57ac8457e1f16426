// Imported by MenuPanelController, MapQuoteModuleController, MarathonLevelCompleteController; nothing in it is used.
namespace BelnoDex
{
}
