// Imported by BoardTile, BaseTileGroup, ClayDeepTile, TelemetryManager, ChallengeManager, PurchaseRequest; nothing in it is used.
namespace Stores
{
}
