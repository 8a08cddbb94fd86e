/*
 * Sets a lobby unit's job image to the first default sprite for its job and gender.
 */
using UnityEngine;
using UnityEngine.UI;



public class LobbyUnitDisplay : MonoBehaviour {

	public LobbyUnit lobbyUnit;
	
	Image jobImage;
	
	public void Refresh() {
		// Refresh looks up the image on every call, so it works even before Start has run.
		jobImage = transform.Find("Edit/Job Image").gameObject.GetComponent<Image>();

		// Any other gender, such as Random, leaves the current sprite unchanged.
		switch(lobbyUnit.gender) {
		case GenderUtility.GenderEnum.Male:
			jobImage.sprite = MetaVisuals.MaleSprites(JobsMeta.instance.jobMap[lobbyUnit.job]).defaultSprites[0];
			break;
		case GenderUtility.GenderEnum.Female:
			jobImage.sprite = MetaVisuals.FemaleSprites(JobsMeta.instance.jobMap[lobbyUnit.job]).defaultSprites[0];
			break;
		}
	}
}
