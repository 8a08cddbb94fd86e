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

    public void Awake()
    {
        _instance = this;
    }

    public void PreInit()
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }

    public void Init()
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }

    public void RefreshVisibleTiles()
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }

    public bool SeesObject(AbilityObjectSerializable abilityObject, HexCoordinates tile)
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }

    public void AfterRefreshBattle()
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }

    public void OnActionExecuted()
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }

    public void ReturnToDefaultAbilityAfterUse(int unitId)
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }

    /// <summary>Drops the player's turn-scoped visuals (previews, flash-cast targets).</summary>
    public static void WipeEverything()
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }
}
