using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The battle's scoreboard: each player's damage dealt and taken.</summary>
public class ScoreboardManager : MonoBehaviour
{
    // A row per player, named by player id: the player's name, damage dealt and damage taken.
    public void RefreshScoreboard()
    {
        BattleManager bm = BattleManager._instance;
        foreach (KeyValuePair<int, ScoreEntry> score in bm.sim.scores)
        {
            Transform row = transform.Find(score.Key.ToString());
            if (row == null)
            {
                row = new GameObject(score.Key.ToString()).transform;
                row.SetParent(transform, false);
                row.gameObject.AddComponent<Text>();
            }
            row.GetComponent<Text>().text = bm.battlePlayers[score.Key].playerName + ": " + Sum(score.Value.damageHistory) + " dealt, " + Sum(score.Value.damageTakenHistory) + " taken";
        }
        // issue 14: Battle: scoreboard damage breakdown and tooltips (dealt, friendly-fire and
        // taken cells, each with its HoverScoreDamage breakdown)
    }

    static float Sum(Dictionary<DamageBreakdownKey, DamageBreakdownValue> history)
    {
        float sum = 0f;
        foreach (DamageBreakdownValue value in history.Values) sum += value.damage;
        return sum;
    }
}
