using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tooltip slot that shows the description of an ability, a passive or an effect, whichever
/// tooltipType names: its "Name" and "Description" texts and its "Icon" image.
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
        GameSettings gameSettings = MasterSettings.instance.gameSettings;
        TooltipMeta meta;
        switch (tooltipType)
        {
            case typeOfTooltip.ABILITY:
                meta = gameSettings.abilitiesMeta.abilityMap[abilityType];
                break;
            case typeOfTooltip.PASSIVE:
                meta = gameSettings.passivesMeta.passiveMap[passiveType];
                break;
            default:
                meta = gameSettings.effectsMeta.effectMap[effectType];
                break;
        }
        transform.Find("Name").GetComponent<Text>().text = meta.name;
        transform.Find("Description").GetComponent<Text>().text = meta.description + additionalText;
        transform.Find("Icon").GetComponent<Image>().sprite = meta.TooltipIcon();
    }
}
