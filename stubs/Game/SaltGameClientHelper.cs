// Stand-in for the game client's link to the game server, which this code does not hold.
public class SaltGameClientHelper
{
    // The battle simulation's end of the link.
    public IBattleNetPeer peer;
}
