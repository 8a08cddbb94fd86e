using UnityEngine;

/// <summary>The lobby's manager in SALTMasterRoom: the player's name and the options button.</summary>
public class MainLobbyManager : MonoBehaviour
{
    /// <summary>Writes the user's player name into the lobby's name text.</summary>
    public void ShowPlayerName()
    {
        throw new System.NotImplementedException(); // issue 7: Options menu: opens from the lobby and saves each change
    }
}
