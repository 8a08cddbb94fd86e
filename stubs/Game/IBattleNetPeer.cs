// Stand-in for the link between a battle simulation and the game server: the simulation's end of
// a networked game. Nothing in this code talks through it.
public interface IBattleNetPeer
{
}
