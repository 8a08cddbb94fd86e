/*
 * Shows one listed lobby game as a clickable row. Start binds the child Text fields by name, hooks
 * the button click and fills the texts from lobbyGame. Selection lives on the shared
 * TyrantMatchMakingClient instance, so clicking a row takes the selection from the previous row
 * and copies the game name into the join field. Hovering shows a shared info panel only while no
 * row is selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LobbyGameDisplay : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	public LobbyGame lobbyGame;
	public Color selectedColor;
	public Color unselectedColor;
	public Text gameNameText;
	public Text numPlayersText;
	public Text passwordProtectedText;
	public Text customSettingsText;

	private GameObject lobbyGameInfoObj;
	public void Start() {
		// Child names must match exactly, or GetComponent is called on a missing transform.
		gameNameText = transform.Find("Game Name").GetComponent<Text>();
		numPlayersText = transform.Find("NumPlayers").GetComponent<Text>();
		passwordProtectedText = transform.Find("Password Protected").GetComponent<Text>();
		customSettingsText = transform.Find("Custom Settings").GetComponent<Text>();
		// Every row looks up the same info panel by its full scene path, so all rows share one
		// panel.
		lobbyGameInfoObj = GameObject.Find("main canvas/main panel/right panel/game lobby panel/JoinCustomGameCanvas/JoinCustomGamePanel/GamesPanel/Game Info Panel");
		GetComponent<Button>().onClick.AddListener(() => { ClickMe(); });
		Refresh();
	}

	public void SetSelected(bool selected) {
		Image selectImage = GetComponent<Image>();
		if (selected) {
			selectImage.color = selectedColor;
		} else {
			selectImage.color = unselectedColor;
		}
	}

	public void Refresh() {
		// The bracketed type name is added only when gameTypeHash is set, giving the game name,
		// two spaces, then the type name in brackets.
		gameNameText.text = lobbyGame.gs.gameName + (string.IsNullOrEmpty(lobbyGame.gs.gameTypeHash) ? "" : "  [" + lobbyGame.gs.gameTypeName + "]");
		// Shows current over maximum players, for example "3 / 4".
		numPlayersText.text = lobbyGame.numPlayers.ToString() + " / " + lobbyGame.gs.players;
		// Shows "True" or "False" from bool.ToString, depending on whether a password is set.
		passwordProtectedText.text = (!String.IsNullOrEmpty(lobbyGame.gs.gamePassword)).ToString();
	}

	public void ClickMe() {
		// The previous row's highlight is cleared before this row takes the selection, so at most
		// one row shows selectedColor.
		if (TyrantMatchMakingClient.instance.selectedLobbyGame != null) {
			TyrantMatchMakingClient.instance.selectedLobbyGame.SetSelected(false);
		}
		this.SetSelected(true);
		TyrantMatchMakingClient.instance.selectedLobbyGame = this;
		TyrantMatchMakingClient.instance.joinGameName.text = lobbyGame.gs.gameName;
	}

	public void OnPointerEnter(PointerEventData eventData) {
		// Once any row is selected the info panel stops following the pointer and keeps its
		// current state.
		if (TyrantMatchMakingClient.instance.selectedLobbyGame == null) {
			PanelUIThing ui = lobbyGameInfoObj.GetComponent<PanelUIThing>();
			Text text = lobbyGameInfoObj.GetComponentInChildren<Text>();
			ui.showMe = true;
			text.text = "Host Name: "+lobbyGame.hostName+"\n" + lobbyGame.gs.ToCustomGameViewString();
		}
	}

	public void OnPointerExit(PointerEventData eventData) {
		// Hiding uses the same guard as showing, so a panel shown before a click stays visible
		// after the pointer leaves.
		if (TyrantMatchMakingClient.instance.selectedLobbyGame == null) {
			PanelUIThing ui = lobbyGameInfoObj.GetComponent<PanelUIThing>();
			ui.showMe = false;
		}
	}
}
