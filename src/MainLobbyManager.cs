using UnityEngine;
using UnityEngine.UI;

/// <summary>The lobby's manager in SALTMasterRoom: the player's name and the options button.</summary>
public class MainLobbyManager : MonoBehaviour
{
    // Set in the scene.
    public Text playerNameText;
    public RectTransform optionsPopup;
    /// <summary>The create panel, whose controls the options menu clones.</summary>
    public Transform createPanel;

    private OptionsMenu optionsMenu;

    void Start()
    {
        ShowPlayerName();
    }

    /// <summary>Writes the user's player name into the lobby's name text.</summary>
    public void ShowPlayerName()
    {
        playerNameText.text = MasterSettings.instance.userSettings.playerName;
    }

    /// <summary>The options button: the menu is built on the first click and shown again after.</summary>
    public void ShowOptions()
    {
        // Shown first: Build finds the cloned buttons' texts with GetComponentInChildren, which
        // skips inactive objects.
        optionsPopup.gameObject.SetActive(true);
        if (optionsMenu == null)
        {
            optionsMenu = OptionsMenu.Build(optionsPopup, createPanel, MasterSettings.instance.userSettings, this,
                SettingsConstants.MIN_NAME_LENGTH);
        }
    }
}
