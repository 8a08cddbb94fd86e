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

    public void RefreshVisibleTiles()
    {
        visibleTiles.Clear();
        if (!MasterSettings.instance.gameSettings.fogOfWar)
        {
            foreach (HexCellData cell in bm.grid.map.cells) visibleTiles.Add(new HexCoordinates(cell.coordinates.X, cell.coordinates.Z));
            return;
        }
        // issue 13: Battle: fog of war, cast tiles, premove previews and ability objects (vision
        // around the player's units and the FogVeil); until then each living unit sees its own tile
        foreach (BattleUnitSerializable unit in bm.battlePlayers[playerId].units)
        {
            if (unit.health > 0) visibleTiles.Add(new HexCoordinates(unit.gridX, unit.gridZ));
        }
    }

    /// <summary>Whether the player sees an object standing on tile: their own always.</summary>
    public bool SeesObject(AbilityObjectSerializable abilityObject, HexCoordinates tile)
    {
        return bm.battlePlayers[playerId].units.Contains(abilityObject.parent) || visibleTiles.Contains(new HexCoordinates(tile.X, tile.Z));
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
            BattleUnitManager view = unit.GetComponent<BattleUnitManager>();
            view.WipeAttackPreviews();
            view.WipePremovePreviews();
        }
    }
}
