/*
 * Shows a popup breaking down a scoreboard entry's damage by origin type when the pointer enters
 * the element. OnPointerEnter first rebuilds all three breakdowns and totals from the entry's
 * damage logs, then picks one by hoverType and fills the popup with one row per origin type.
 * OnPointerExit hides the popup, and while it is shown Update eases it toward the cursor. Start
 * must have found the popup and loaded the row prefab before any hover.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/*
 * This UI element show damage totals for Damage Dealt, Damage Received, Damage Avoided, 
 * and Dodge Rate, followed by a breakdown of damage per attack type. 
 */
public class HoverScoreDamage : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Only the value of this pair is read.
    /// </summary>
    public KeyValuePair<int, ScoreEntry> scoreEntryPair;
    public Dictionary<DamageOriginTypeKey, float> goodDamageBreakdown;
    public Dictionary<DamageOriginTypeKey, float> badDamageBreakdown;
    public Dictionary<DamageOriginTypeKey, float> damageTakenBreakdown;
    public GameObject damageBreakdownPopup;
    public GameObject damageEntryPrefab; 
    private float goodDamageTotal = 0;
    private float badDamageTotal = 0;
    private float damageTakenTotal = 0;
    /// <summary>
    /// GOOD is damage to other teams, BAD is damage to other units of the same team, TAKEN is
    /// damage this entry received.
    /// </summary>
    public enum showDamageType { GOOD, BAD, TAKEN };
    public showDamageType hoverType;
    private bool showingBreakdown = false;

    public void Start(){
        damageBreakdownPopup = GameObject.Find("UIManager/UICanvas/Scoreboard/DamageBreakdownPopup");
        damageEntryPrefab = Resources.Load("Prefab/DamageBreakdownEntry") as GameObject;
    }

    // Populate damage breakdown rows on hover based on toggled breakdown
    public void OnPointerEnter(PointerEventData eventData){
        CalculateDamageTypes();
        damageBreakdownPopup.GetComponent<OverridableUIThing>().showMe = true;
        Transform damageEntriesTransform = damageBreakdownPopup.transform.Find("damage entries");

        // clear the old damage entries
        foreach (Transform damageEntryTransform in damageEntriesTransform){
            // Old rows are cleared before the new set is built under the same parent.
            Destroy (damageEntryTransform.gameObject);
        }
        
        Dictionary<DamageOriginTypeKey, float> damageBreakdown = null;
        float damageSum = 0;

        switch(hoverType){
            case showDamageType.GOOD:
                damageBreakdown = goodDamageBreakdown;
                damageSum = goodDamageTotal;
                break;
            case showDamageType.BAD:
                damageBreakdown = badDamageBreakdown;
                damageSum = badDamageTotal;
                break;
            case showDamageType.TAKEN:
                damageBreakdown = damageTakenBreakdown;
                damageSum = damageTakenTotal;
                break;
        }

        // For each row, create a damage entry with its matched pairing of attack type, percentage of total, and damage amount
        foreach (KeyValuePair<DamageOriginTypeKey,float> damageKVP in damageBreakdown.ToList().OrderByDescending(o => o.Value)) {
            GameObject entry = Instantiate(damageEntryPrefab, damageEntriesTransform);
            DamageOriginTypeKey key = damageKVP.Key;
            GameObject entryType = entry.transform.Find("DamageType").gameObject;
            GameObject entryAmount = entry.transform.Find("Amount").gameObject;
            GameObject entryPercentage = entry.transform.Find("Percentage").gameObject;

            entryType.GetComponent<Text>().text = key.GetTypeString();
            entryAmount.GetComponent<Text>().text = damageKVP.Value.ToString("F1");
            // Share of the chosen total, for example 30 damage out of 120 shows as 25.0%.
            float damagePercentage = damageKVP.Value / damageSum;
            damagePercentage *= 100;
            entryPercentage.GetComponent<Text>().text = damagePercentage.ToString("F1") + "%";

        }
        showingBreakdown = true;
    }

    public void OnPointerExit(PointerEventData eventData){
        damageBreakdownPopup.GetComponent<OverridableUIThing>().showMe = false;
        showingBreakdown = false;
    }

    // While the breakdown is shown, the popup follows the cursor.
    public void Update(){
        if (showingBreakdown){
            float popupSpeed = 0.1f; // how quickly the damage breakdown popup catches up to the cursor
            Vector3 mousePosition = Input.mousePosition;
            mousePosition.z = 0f; // 2D
            // Each frame the popup covers a tenth of the remaining gap, so a popup 100 pixels away
            // moves 10, then 9, easing to a stop; the Vector2 result sets z to 0.
            damageBreakdownPopup.transform.position = Vector2.Lerp(damageBreakdownPopup.transform.position, mousePosition, popupSpeed);
        }
    }
    
    // Iterates through our score entry's damage logs and compiles totals per type, along with a damage sum.
    private void CalculateDamageTypes(){
        // Everything is rebuilt from scratch each hover, so repeated hovers never add the same log
        // twice.
        goodDamageTotal = 0;
        badDamageTotal = 0;
        damageTakenTotal = 0;
        ScoreEntry scoreEntry = scoreEntryPair.Value;
        goodDamageBreakdown = new Dictionary<DamageOriginTypeKey, float>();
        badDamageBreakdown = new Dictionary<DamageOriginTypeKey, float>();
        damageTakenBreakdown = new Dictionary<DamageOriginTypeKey, float>();

        BattleSerializable bSer = BattleManager._instance.battleData;

        foreach (KeyValuePair<DamageBreakdownKey,DamageBreakdownValue> damageKVPair in scoreEntry.damageHistory){
            DamageBreakdownKey dbk = damageKVPair.Key;
            DamageBreakdownValue dbv = damageKVPair.Value;
            BattleUnitSerializable attacker = bSer.battleUnits[dbk.attackerId];
            BattleUnitSerializable defender = bSer.battleUnits[dbk.defenderId];
            DamageOriginTypeKey originKey = dbk.damageOrigin;
            Dictionary<DamageOriginTypeKey, float> relevantBreakdownDictionary = null;
            // Damage across teams counts as good; within a team it counts as bad unless attacker
            // and defender are the same unit, in which case it goes into neither list nor total.
            if (bSer.GetTeamFromUnit(attacker) != bSer.GetTeamFromUnit(defender)){
                relevantBreakdownDictionary = goodDamageBreakdown;
                goodDamageTotal += dbv.damage;
            } else if (attacker.entityId != defender.entityId) {
                relevantBreakdownDictionary = badDamageBreakdown;
                badDamageTotal += dbv.damage; 
            }
            if (relevantBreakdownDictionary != null){
                if (!relevantBreakdownDictionary.ContainsKey(originKey)){
                    relevantBreakdownDictionary.Add(originKey, 0);
                }
                relevantBreakdownDictionary[originKey] += dbv.damage;
            }


        }

        // Received damage is not sorted by team, so every logged hit counts, self-inflicted ones
        // included.
        foreach (KeyValuePair<DamageBreakdownKey,DamageBreakdownValue> damageKVPair in scoreEntry.damageTakenHistory){
            DamageBreakdownKey dbk = damageKVPair.Key;
            DamageBreakdownValue dbv = damageKVPair.Value;
            DamageOriginTypeKey originKey = dbk.damageOrigin;

            if (!damageTakenBreakdown.ContainsKey(originKey)){
                damageTakenBreakdown.Add(originKey, 0);
            }

            damageTakenBreakdown[originKey] += dbv.damage;
            damageTakenTotal += dbv.damage;
        }
    }
}
