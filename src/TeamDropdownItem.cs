/*
 * Holds a team value and an image for a dropdown entry; Start does nothing.
 */
using UnityEngine;
using UnityEngine.UI;


public class TeamDropdownItem : MonoBehaviour {

	public TeamUtility.TeamType team;
	
	public Image image;
	
	public void Start () {
	}
}
