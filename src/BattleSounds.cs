using UnityEngine;

/// <summary>The battle's sounds: casts, hits and deaths, played through SoundPlayer.</summary>
public static class BattleSounds
{
    const string HIT = "battle/hit";
    const string HEAL = "battle/heal";
    const string DEATH = "battle/death";
    // Other players' units are heard quieter than the player's own.
    const float OTHERS_VOLUME = 0.6f;

    /// <summary>Loads the round's sounds up front, so nothing hitches between turns.</summary>
    public static void Preload(GameSettings gameSettings)
    {
        foreach (AbilityMeta ability in gameSettings.abilitiesMeta.abilityMap.Values) Resources.Load<AudioClip>(CastPath(ability, AnimationType.CAST));
        foreach (string path in new[] { HIT, HEAL, DEATH }) Resources.Load<AudioClip>(path);
    }

    public static void Cast(AbilityMeta ability, AnimationType animation, CombatNumber.Relevance relevance)
    {
        Play(CastPath(ability, animation), relevance);
    }

    public static void Hit(DamageAdjustment hit, CombatNumber.Relevance relevance, GameSettings gameSettings)
    {
        Play(hit.IsHealing() ? HEAL : HIT, relevance);
    }

    public static void Death(CombatNumber.Relevance relevance)
    {
        Play(DEATH, relevance);
    }

    // An ability's own cast sound, else the animation's.
    static string CastPath(AbilityMeta ability, AnimationType animation)
    {
        return "battle/cast/" + (ability != null ? ability.abilityType.ToString() : animation.ToString());
    }

    // With onlyMyUnitsSounds, other players' units are not heard at all.
    static void Play(string path, CombatNumber.Relevance relevance)
    {
        if (relevance == CombatNumber.Relevance.OTHERS && MasterSettings.instance.userSettings.onlyMyUnitsSounds) return;
        SoundPlayer.Play(path, relevance == CombatNumber.Relevance.OTHERS ? OTHERS_VOLUME : 1f, 1f);
    }
}
