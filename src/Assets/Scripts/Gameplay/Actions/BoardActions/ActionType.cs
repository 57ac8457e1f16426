/// <summary>
/// What a general TileAction does to its tile.
/// </summary>
public enum ActionType
{
    BoostRemoveVertical,
    BoostRemoveHorizontal,
    StarFall,
    EndStarFall,
    GeneratorSplash,
    BoostDamageAction,
    BecomeButterfly,
    BecomeButterflyQuick,
    BecomeButterflyInstant,
}
