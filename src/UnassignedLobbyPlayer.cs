/*
 * Lets the host drag an unassigned player entry onto a team. Starting a drag spawns a copy from a
 * prefab under the lobby panel, with the same label and player id, and the copy follows the
 * pointer. Update publishes that copy as the client's draggablePlayer, which LobbyPlayerContainer
 * reads on drop. Ending the drag clears the dragging flag and destroys the copy. Non-hosts cannot
 * drag and get no hover highlight.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(HoverableImage))]
public class UnassignedLobbyPlayer : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler {
	
	public GameObject draggablePlayer;
	private HoverableImage hi;
	private TyrantGameAndLobbyClient tlc;
	
	private GameObject lobbyPanel;
	private GameObject draggablePlayerPrefab;
	private Text text;
	public int playerId;
	
	// Use this for initialization
	void Start () {
		
		draggablePlayer = null;
		lobbyPanel = GameObject.Find("main canvas/main panel/right panel/game lobby panel");
		draggablePlayerPrefab = Resources.Load("Prefab/UnassignedPlayer") as GameObject;
		text = GetComponentInChildren<Text>();
		tlc = GameObject.Find("Clients").GetComponent<TyrantGameAndLobbyClient>();
		hi = GetComponent<HoverableImage>();
	}
	
	// Update is called once per frame
	public void Update () {
		
		// Interactability is recomputed every frame, so it follows host changes.
		hi.isInteractable = false;
		if(tlc.isHost) {
			hi.isInteractable = true;
		}
		
		if(draggablePlayer != null) {
			// The copy is pushed to the shared client each frame while it exists, and the drop
			// target reads it from there.
			tlc.draggablePlayer = draggablePlayer;
		}
	}
		
	public void OnBeginDrag(PointerEventData eventData) {
		Debug.Log("beginning drag tlc.isHost: " + tlc.isHost + " draggablePlayer null?: " + (draggablePlayer == null));
		// The null check stops a second drag from spawning another copy while one already exists.
		if (draggablePlayer == null && tlc.isHost) {
			draggablePlayer = Instantiate(draggablePlayerPrefab, lobbyPanel.transform);
			draggablePlayer.GetComponentInChildren<Text>().text = text.text;
			// The copy carries the playerId that LobbyPlayerContainer passes to MovePlayerToTeam.
			draggablePlayer.GetComponent<UnassignedLobbyPlayer>().playerId = this.playerId;
			draggablePlayer.transform.position = eventData.position;
		}
	}
	
	public void OnDrag(PointerEventData eventData) {
		if (draggablePlayer != null && tlc.isHost) {
			draggablePlayer.transform.position = eventData.position;
			// isDraggingPlayer is set on the first pointer move, not at drag start, and it enables
			// hover on the team containers.
			tlc.isDraggingPlayer = true;
		}
	}
	
	public void OnDrop(PointerEventData eventData) {
		
	}
	
	/// <summary>
	/// The event system runs the target's OnDrop before this, so the copy still exists when the
	/// move is requested.
	/// </summary>
	public void OnEndDrag(PointerEventData eventData) {
		if (tlc.isHost) {
			tlc.isDraggingPlayer = false;
			Destroy(draggablePlayer);
			draggablePlayer = null;
		}
	}
}
