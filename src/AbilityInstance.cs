using UnityEngine;

// One ability as a unit holds it.
public class AbilityInstance
{
    public AbilityUtility.AbilityEnum abilityType;
    // The animation the unit plays when it uses this ability.
    public AnimationType animationType;
    // The animator state of this ability's strike, when it has one of its own.
    public string strikeState;
    // Set when the ability is used, cleared once its animation has been started.
    public bool animateMe;

    // The ability's meta from the current game settings, null when the settings have none.
    public AbilityMeta am
    {
        get
        {
            MasterSettings.instance.gameSettings.abilitiesMeta.abilityMap.TryGetValue(abilityType, out AbilityMeta meta);
            return meta;
        }
    }

    // The state a strike of this ability plays: its own, else the strike animation's.
    public string StrikeState(AnimationType strikeOf)
    {
        return strikeState ?? strikeOf.ToString();
    }

    // What the ability adds to its user's animation: an ability whose meta names a cloud particle
    // puts that particle on the unit (the particle BattleManager preloads for this moment).
    public void UnitAnimateOverride(BattleUnitManager bum)
    {
        string cloudPath = am != null ? am.Get("cloudParticlePath") as string : null;
        GameObject cloud = cloudPath != null ? MetaVisuals.Prefab(cloudPath) : null;
        if (cloud != null) Object.Instantiate(cloud, bum.transform);
    }
}
