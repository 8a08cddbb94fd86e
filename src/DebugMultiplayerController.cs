using UnityEngine;

/// <summary>
/// Debug aid on the scene's "DebugMultiplayer": the debugSwitchPlayer key moves the
/// PlayerController to the next player.
/// </summary>
public class DebugMultiplayerController : MonoBehaviour, IBattleComponent
{
    public void PreInit()
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }

    public void Init()
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }
}
