/*
 * Acts as the drop target for one team in the lobby: when a dragged player copy is released over
 * it, it asks the shared lobby client to move that player to this container's team.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


[RequireComponent(typeof(HoverableImage))]
public class LobbyPlayerContainer : MonoBehaviour, IDropHandler {

	private HoverableImage hoverObj;
	private TyrantGameAndLobbyClient tlc;

	public TeamUtility.TeamType team;

	public void OnDrop(PointerEventData eventData) {
		if (tlc.draggablePlayer != null) {
			UnassignedLobbyPlayer ulp = tlc.draggablePlayer.GetComponent<UnassignedLobbyPlayer>();
			// The player id comes from the drag copy that UnassignedLobbyPlayer publishes to the
			// client.
			tlc.MovePlayerToTeam(ulp.playerId, team);
		}
	}
	// Use this for initialization
	void Start () {
		tlc = GameObject.Find("Clients").GetComponent<TyrantGameAndLobbyClient>();
		hoverObj = GetComponent<HoverableImage>();
	}
	
	// Update is called once per frame
	void Update () {
		// Hover highlighting is enabled only while a player drag is in progress.
		hoverObj.isInteractable = tlc.isDraggingPlayer;
	}
}
