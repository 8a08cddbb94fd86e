using System.Collections.Generic;

// The rules a battle is played under, as far as its presentation reads them.
public class BattleRules
{
    // Effects of these types announce themselves over the unit they are on; all others stay silent.
    public List<EffectUtility.EffectEnum> announcedEffects = new List<EffectUtility.EffectEnum>();
}
