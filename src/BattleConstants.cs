public static class BattleConstants
{
    // The kinds of event a battle keeps in its past events.
    public enum BATTLE_EVENTS
    {
        DEATH
    }
}
