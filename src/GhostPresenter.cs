using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Raises a ghost over each unit whose death has been shown, once per death.
/// </summary>
public class GhostPresenter
{
    // Each shown death and its ghost, null until Refresh raises it.
    private readonly Dictionary<int, GameObject> ghosts = new Dictionary<int, GameObject>();

    /// <summary>Records that unitId's death has been shown, so it gets its ghost.</summary>
    public void DeathShown(int unitId)
    {
        if (!ghosts.ContainsKey(unitId)) ghosts.Add(unitId, null);
    }

    /// <summary>Forgets every shown death, so the next restore raises them again.</summary>
    public void ForgetDeaths()
    {
        foreach (GameObject ghost in ghosts.Values)
        {
            if (ghost != null) Object.DestroyImmediate(ghost);
        }
        ghosts.Clear();
    }

    // A ghost with the body's model stands on the body's tile, tethered to it by its aura, and
    // the body greys.
    public void Refresh(BattleManager bm)
    {
        foreach (int unitId in new List<int>(ghosts.Keys))
        {
            if (ghosts[unitId] != null || !bm.battleUnits.TryGetValue(unitId, out GameObject body) || body == null) continue;
            BattleUnitManager unit = body.GetComponent<BattleUnitManager>();
            GhostManager manager = unit.MakeGhost(bm, "ghost " + unitId, GhostManager.Look.Dead, unit.battleUnit.BodyTile());
            GameObject ghost = manager.gameObject;
            // The look is applied now: until then the copy shares the body's materials, which
            // the body's greying changes.
            manager.Start();
            GhostAura.Add(ghost, manager.color).body = body.transform;
            if (body.GetComponent<CorpseLook>() == null) body.AddComponent<CorpseLook>();
            ghosts[unitId] = ghost;
        }
        // A ghost shows only while the player sees its tile, as units do.
        foreach (GameObject ghost in ghosts.Values)
        {
            if (ghost != null) ghost.SetActive(PlayerController._instance == null || PlayerController._instance.visibleTiles.Contains(ghost.GetComponent<GhostManager>().gridPosition));
        }
    }
}
