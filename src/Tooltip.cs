using UnityEngine;

/// <summary>
/// A tooltip slot that shows the description of an ability, a passive or an effect, whichever
/// tooltipType names.
/// </summary>
public class Tooltip : MonoBehaviour
{
    public enum typeOfTooltip { ABILITY, PASSIVE, EFFECT }

    public typeOfTooltip tooltipType;
    public AbilityUtility.AbilityEnum abilityType;
    public AbilityUtility.PassiveEnum passiveType;
    public EffectUtility.EffectEnum effectType;

    /// <summary>Fills the tooltip from the chosen type, followed by additionalText.</summary>
    public void LoadAbility(string additionalText)
    {
        throw new System.NotImplementedException(); // issue 10: Lobby: the host assigns teams; every player picks units
    }
}
