public static class AbilityUtility
{
    public enum AbilityEnum
    {
        /// <summary>No ability: a job whose ultimate is Pass has none.</summary>
        Pass,
        Strike,
        Guard,
        Stab,
        Dash,
        Shoot,
        Trap,
        Fireball,
        Heal,
        Drain,
    }

    public enum PassiveEnum
    {
        /// <summary>The male passive.</summary>
        Swole,
        /// <summary>The female passive.</summary>
        Fancy,
        Sturdy,
        Nimble,
        Keen,
        Wise,
        Cursed,
    }
}
