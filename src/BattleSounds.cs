/// <summary>The battle's sounds: casts, hits and deaths, played through SoundPlayer.</summary>
public static class BattleSounds
{
    /// <summary>Loads the round's sounds up front, so nothing hitches between turns.</summary>
    public static void Preload(GameSettings gameSettings)
    {
        throw new System.NotImplementedException(); // issue 12: Battle: hits, heals, notices and deaths show
    }

    public static void Cast(AbilityMeta ability, AnimationType animation, CombatNumber.Relevance relevance)
    {
        throw new System.NotImplementedException(); // issue 12: Battle: hits, heals, notices and deaths show
    }

    public static void Hit(DamageAdjustment hit, CombatNumber.Relevance relevance, GameSettings gameSettings)
    {
        throw new System.NotImplementedException(); // issue 12: Battle: hits, heals, notices and deaths show
    }

    public static void Death(CombatNumber.Relevance relevance)
    {
        throw new System.NotImplementedException(); // issue 12: Battle: hits, heals, notices and deaths show
    }
}
