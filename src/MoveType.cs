// How a tile adjustment moves its entity. NONE leaves it where it stands.
public enum MoveType
{
    NONE,
    TOTAL_MOVE,
    TOTAL_LINK,
    FORCE_MOVE,
    DISPLACE_MOVE
}
