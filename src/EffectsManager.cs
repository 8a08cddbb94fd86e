using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>The icons of the effects on one unit (an object per unit under "Effects").</summary>
public class EffectsManager : MonoBehaviour
{
    public BattleUnitManager bum;

    /// <summary>Shows an icon per effect on the unit.</summary>
    public void Refresh()
    {
        Utility.ClearChildren(transform);
        InternalSettings settings = MasterSettings.instance.internalSettings;
        List<Effect> effects = bum.battleUnit.effects;
        int shown = Mathf.Min(effects.Count, settings.numberOfVisibleEffects);
        for (int i = 0; i < shown; i++)
        {
            EffectMeta meta = MasterSettings.instance.gameSettings.effectsMeta.effectMap[effects[i].effectType];
            GameObject icon = new GameObject(effects[i].effectType.ToString());
            icon.transform.SetParent(transform, false);
            // Spread evenly over visibleEffectsArc degrees, centred above the unit.
            float angle = shown > 1 ? (i / (shown - 1f) - 0.5f) * settings.visibleEffectsArc : 0f;
            icon.transform.localPosition = Quaternion.Euler(0f, 0f, angle) * Vector3.up * settings.visibleEffectsDistanceFromCenter;
            icon.transform.localScale = Vector3.one * settings.visibleEffectScale;
            icon.AddComponent<SpriteRenderer>().sprite = meta.EffectIcon();
            icon.AddComponent<Icon>().effectType = effects[i].effectType;
        }
    }

    // The icons live under "Effects", not under the unit, so they follow it here.
    public void LateUpdate()
    {
        transform.position = bum.transform.position;
    }

    /// <summary>One effect's icon: hovering it shows that effect's tooltip.</summary>
    public class Icon : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public EffectUtility.EffectEnum effectType;

        public void OnPointerEnter(PointerEventData eventData)
        {
            BattleManager._instance.ShowTooltipPanel(effectType, "");
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            BattleManager._instance.HideTooltipPanel();
        }
    }
}
