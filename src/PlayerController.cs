using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The local player in a battle: which player and unit they control, what they can see, and
/// their input.
/// </summary>
public class PlayerController : MonoBehaviour, IBattleComponent
{
    public static PlayerController _instance;

    public int playerId;
    public int currentUnitId;
    /// <summary>The view of the unit the player controls.</summary>
    public BattleUnitManager bum;
    /// <summary>Cleared by UI under the pointer (and by BattleManager's refreshes) to keep a click off the board.</summary>
    public bool handleInputThisFrame;
    /// <summary>The tiles the player sees; BattleManager hides what stands elsewhere.</summary>
    public HashSet<HexCoordinates> visibleTiles = new HashSet<HexCoordinates>();
    public Divination divination = new Divination();
    /// <summary>The ability the player has picked for the controlled unit; Pass when none.</summary>
    public AbilityUtility.AbilityEnum selectedAbility = AbilityUtility.AbilityEnum.Pass;

    private BattleManager bm;
    private bool seated;
    private FogVeil veil;

    public void Awake()
    {
        _instance = this;
    }

    public void PreInit()
    {
        bm = BattleManager._instance;
    }

    // The battle is loaded by now (BattleManager's Init comes first): the player takes their seat,
    // unless the battle's first refresh already seated them.
    public void Init()
    {
        if (!seated) Seat(LocalPlayer());
    }

    /// <summary>Moves the controller to another player of the battle, and their first living unit.</summary>
    public void Seat(BattlePlayerSerializable player)
    {
        seated = true;
        playerId = player.playerId;
        BattleUnitSerializable unit = player.units.Find(u => u.health > 0) ?? player.units[0];
        currentUnitId = unit.unitId;
        bum = bm.getBattleUnitManager(currentUnitId);
        RefreshVisibleTiles();
    }

    // The player named trPlayerName, else the battle's first player.
    private BattlePlayerSerializable LocalPlayer()
    {
        string name = MasterSettings.instance.internalSettings.trPlayerName;
        BattlePlayerSerializable first = null;
        foreach (BattleTeamSerializable team in bm.battleData.battleTeams)
        {
            foreach (BattlePlayerSerializable player in team.battlePlayers)
            {
                if (player.playerName == name) return player;
                if (first == null) first = player;
            }
        }
        return first;
    }

    /// <summary>
    /// Works out the tiles the player sees, veils the rest of the board and hides what stands
    /// there. Without fog of war every tile is seen.
    /// </summary>
    public void RefreshVisibleTiles()
    {
        visibleTiles.Clear();
        List<HexCoordinates> board = new List<HexCoordinates>();
        foreach (HexCellData cell in bm.grid.map.cells) board.Add(new HexCoordinates(cell.coordinates.X, cell.coordinates.Z));
        if (!MasterSettings.instance.gameSettings.fogOfWar)
        {
            visibleTiles.UnionWith(board);
            Veil().Hide();
        }
        // A refresh before the player is seated sees nothing: the seat refreshes again.
        else if (seated)
        {
            foreach (BattleUnitSerializable unit in bm.battlePlayers[playerId].units)
            {
                // A queued unit waits off the board and sees nothing until it deploys.
                if (unit.health > 0 && bm.battleUnits[unit.unitId].activeSelf) AddVision(unit, board);
            }
            Veil().Show(bm.grid.terrain, board, visibleTiles);
        }
        foreach (GameObject view in bm.battleUnits.Values)
        {
            // A queued unit waits off the board, its view off until it deploys.
            if (!view.activeSelf) continue;
            BattleUnitManager unit = view.GetComponent<BattleUnitManager>();
            // The dead are left as they fell (their panels and team indicator are already off);
            // their ghosts follow the tile's sight instead.
            if (unit.battleUnit.health <= 0) continue;
            bool seen = visibleTiles.Contains(new HexCoordinates(unit.battleUnit.gridX, unit.battleUnit.gridZ));
            if (seen && !unit.visible) bm.ShowUnit(unit.battleUnit.unitId);
            if (!seen && unit.visible) bm.HideUnit(unit.battleUnit.unitId);
        }
        foreach (GameObject view in bm.battleObjects.Values)
        {
            AbilityObjectManager abilityObject = view.GetComponent<AbilityObjectManager>();
            bool seen = SeesObject(abilityObject.battleObject, new HexCoordinates(abilityObject.battleObject.gridX, abilityObject.battleObject.gridZ));
            if (seen != abilityObject.visible) bm.SetMapObjectVisible(abilityObject.battleObject.entityId, seen);
        }
    }

    // A unit sees every tile within fullVisionRadius; farther out, up to visionRadius, only tiles
    // no higher than its eye (its own tile's height plus visionOffset): high ground hides what
    // stands on it from below.
    private void AddVision(BattleUnitSerializable unit, List<HexCoordinates> board)
    {
        InternalSettings settings = MasterSettings.instance.internalSettings;
        HexTerrain terrain = bm.grid.terrain;
        int eye = terrain.TileHeight(unit.gridX, unit.gridZ).GetValueOrDefault() + settings.visionOffset;
        foreach (HexCoordinates tile in board)
        {
            int dx = tile.X - unit.gridX, dz = tile.Z - unit.gridZ;
            int distance = (Math.Abs(dx) + Math.Abs(dz) + Math.Abs(dx + dz)) / 2;
            if (distance <= settings.fullVisionRadius || (distance <= settings.visionRadius && terrain.TileHeight(tile.X, tile.Z) <= eye)) visibleTiles.Add(tile);
        }
    }

    private FogVeil Veil()
    {
        if (veil == null) veil = FogVeil.Create(GameObject.Find("TileVisuals").transform);
        return veil;
    }

    /// <summary>Whether the player sees an object standing on tile: their own always.</summary>
    public bool SeesObject(AbilityObjectSerializable abilityObject, HexCoordinates tile)
    {
        return (seated && bm.battlePlayers[playerId].units.Contains(abilityObject.parent)) || visibleTiles.Contains(tile);
    }

    // The views were rebuilt, so the controlled unit's view is a new object; the first refresh of
    // a battle seats the player.
    public void AfterRefreshBattle()
    {
        if (!seated || !bm.battleUnits.ContainsKey(currentUnitId))
        {
            Seat(LocalPlayer());
            return;
        }
        bum = bm.getBattleUnitManager(currentUnitId);
        RefreshVisibleTiles();
    }

    // An action moved units and may have opened or closed lines of sight.
    public void OnActionExecuted()
    {
        RefreshVisibleTiles();
    }

    public void ReturnToDefaultAbilityAfterUse(int unitId)
    {
        if (unitId == currentUnitId) selectedAbility = AbilityUtility.AbilityEnum.Pass;
    }

    /// <summary>Drops the player's turn-scoped visuals (previews, flash-cast targets).</summary>
    public static void WipeEverything()
    {
        foreach (GameObject unit in BattleManager._instance.battleUnits.Values)
        {
            // The premove previews include the attack previews.
            unit.GetComponent<BattleUnitManager>().WipePremovePreviews();
        }
    }
}
