// How an entity moves in a mini event. Which offset applies depends on moveType: force for a
// FORCE_MOVE, actualMovement for the others.
public class TileAdjustment
{
    public MoveType moveType;
    public HexOffset actualMovement = new HexOffset();
    public HexOffset force = new HexOffset();
}
