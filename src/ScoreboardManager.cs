using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The battle's scoreboard: each player's damage dealt, dealt to allies, and taken.</summary>
public class ScoreboardManager : MonoBehaviour
{
    // The damage cells of a row, in HoverScoreDamage.showDamageType order.
    static readonly string[] cells = { "dealt", "friendly fire", "taken" };

    // A row per player, named by player id: the player's name, then the damage cells, each of
    // which shows its breakdown on hover.
    public void RefreshScoreboard()
    {
        BattleManager bm = BattleManager._instance;
        BattleSerializable battle = bm.battleData;
        foreach (KeyValuePair<int, ScoreEntry> score in bm.sim.scores)
        {
            Transform row = transform.Find(score.Key.ToString()) ?? Row(score.Key.ToString());
            row.Find("name").GetComponent<Text>().text = bm.battlePlayers[score.Key].playerName;
            float[] totals = new float[cells.Length];
            // The breakdown's team rule: enemies dealt, other allies friendly fire, oneself neither.
            foreach (KeyValuePair<DamageBreakdownKey, DamageBreakdownValue> hit in score.Value.damageHistory)
            {
                BattleUnitSerializable attacker = battle.battleUnits[hit.Key.attackerId];
                BattleUnitSerializable defender = battle.battleUnits[hit.Key.defenderId];
                if (battle.GetTeamFromUnit(attacker) != battle.GetTeamFromUnit(defender)) totals[0] += hit.Value.damage;
                else if (attacker.entityId != defender.entityId) totals[1] += hit.Value.damage;
            }
            foreach (DamageBreakdownValue taken in score.Value.damageTakenHistory.Values) totals[2] += taken.damage;
            for (int i = 0; i < cells.Length; i++)
            {
                Transform cell = row.Find(cells[i]);
                cell.GetComponent<Text>().text = totals[i].ToString("F1");
                cell.GetComponent<HoverScoreDamage>().scoreEntryPair = score;
            }
        }
    }

    Transform Row(string playerId)
    {
        Transform row = new GameObject(playerId).transform;
        row.SetParent(transform, false);
        Cell(row, "name");
        for (int i = 0; i < cells.Length; i++)
        {
            Cell(row, cells[i]).AddComponent<HoverScoreDamage>().hoverType = (HoverScoreDamage.showDamageType)i;
        }
        return row;
    }

    static GameObject Cell(Transform row, string name)
    {
        GameObject cell = new GameObject(name);
        cell.transform.SetParent(row, false);
        cell.AddComponent<Text>();
        return cell;
    }
}
