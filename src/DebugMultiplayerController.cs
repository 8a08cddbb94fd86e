using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug aid on the scene's "DebugMultiplayer": the debugSwitchPlayer key moves the
/// PlayerController to the next player.
/// </summary>
public class DebugMultiplayerController : MonoBehaviour, IBattleComponent
{
    private KeyCode switchKey;
    // The battle's player ids, in their teams' order.
    private List<int> playerIds;

    public void PreInit()
    {
        switchKey = MasterSettings.instance.userSettings.keyMappings.debugSwitchPlayer;
    }

    // The battle is loaded by now.
    public void Init()
    {
        playerIds = new List<int>();
        foreach (BattleTeamSerializable team in BattleManager._instance.battleData.battleTeams)
        {
            foreach (BattlePlayerSerializable player in team.battlePlayers) playerIds.Add(player.playerId);
        }
    }

    public void Update()
    {
        if (playerIds == null || !Input.GetKeyDown(switchKey)) return;
        PlayerController controller = PlayerController._instance;
        int next = playerIds[(playerIds.IndexOf(controller.playerId) + 1) % playerIds.Count];
        controller.Seat(BattleManager._instance.battlePlayers[next]);
    }
}
