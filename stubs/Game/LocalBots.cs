// Stand-in for the local bots, which choose the actions of the players no one controls. The
// battle rules authority's stand-in (BattleSimulation) plays a recorded battle whose every action
// is already chosen, so they have nothing to choose.
public class LocalBots
{
    public void Play(BattleSimulation sim, float milliseconds)
    {
        // Every action of a recorded battle is in its recording.
    }
}
