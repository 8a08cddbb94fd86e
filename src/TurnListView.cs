using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The turn list panel: an entry per unit, in turn order.</summary>
public class TurnListView : MonoBehaviour
{
    private BattleManager bm;

    public void Init(BattleManager bm)
    {
        this.bm = bm;
    }

    /// <summary>Re-ranks the entries after the turn order changed (turnEnded: at a turn's end).</summary>
    public void OrderChanged(bool turnEnded)
    {
        // The living units in turn order; the dead stay at the order's back but are not listed.
        List<int> order = bm.battleData.unitTurnOrder.FindAll(id => bm.battleData.battleUnits[id].health > 0);
        // Entries are named by unit id; those of units no longer listed go.
        var gone = new List<GameObject>();
        foreach (Transform entry in transform)
        {
            if (!order.Contains(int.Parse(entry.name))) gone.Add(entry.gameObject);
        }
        foreach (GameObject entry in gone) DestroyImmediate(entry);
        for (int rank = 0; rank < order.Count; rank++)
        {
            Transform entry = transform.Find(order[rank].ToString()) ?? MakeEntry(order[rank]);
            entry.SetSiblingIndex(rank);
        }
    }

    // The unit's player and job, in the team's colour.
    private Transform MakeEntry(int unitId)
    {
        BattleUnitManager unit = bm.getBattleUnitManager(unitId);
        GameObject entry = Instantiate(bm.playerTurnEntryPrefab, transform);
        entry.name = unitId.ToString();
        entry.GetComponent<Image>().color = TeamsMeta.instance.teamMap[unit.battleTeam.teamType].color;
        entry.GetComponentInChildren<Text>().text = unit.battlePlayer.playerName + " " + unit.unitMeta.jobName;
        return entry.transform;
    }
}
