/*
 * Builds the character pick screen. On Start it adds a Forbidden column by cloning the Mage header
 * image and panel, then fills each archetype panel with one prefab per job, whose male and female
 * buttons call ClickPickUnit with that job and gender. UpdateCharacters destroys every spawned
 * button and rebuilds them all, and the panels are found by name, so the Forbidden panel must
 * exist before the first fill. GreyOutDisabledChamps disables buttons whose archetype or job is
 * already on the team when the game settings require uniqueness.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PlayerChooseManager : MonoBehaviour {
	
	private GameObject playerSelectMultiButtonPrefab;
	System.Collections.Generic.List<GameObject> playerSelectMultiButtons;
	private GameObject randomButtonObj;
	private bool init = false;
	
	// Use this for initialization
	public void Start () {
		// The list tracks only buttons spawned here, so UpdateCharacters removes nothing else from
		// the panels.
		playerSelectMultiButtons = new System.Collections.Generic.List<GameObject>();
		playerSelectMultiButtonPrefab = Resources.Load("Prefab/PlayerSelectMultiButton") as GameObject;
		randomButtonObj = transform.Find("random button").gameObject;
		randomButtonObj.GetComponent<Button>().onClick.AddListener(() => {
			// The random button picks both job and gender as Random.
			TyrantGameAndLobbyClient.instance.ClickPickUnit(JobUtility.JobEnum.Random, GenderUtility.GenderEnum.Random);
		});

		// This must come before UpdateCharacters, because PopulateArchetypePanel finds the panel
		// by the name "ForbiddenPanel" and skips it if it is absent.
		AddForbiddenPanel();
		UpdateCharacters();
		init = true;
	}
	
	public void UpdateCharacters() {
		foreach (GameObject button in playerSelectMultiButtons) {
			// DestroyImmediate removes the old buttons at once, so the rebuilt set does not sit
			// beside them for the rest of the frame.
			UnityEngine.Object.DestroyImmediate(button);
		}
		playerSelectMultiButtons.Clear();

		// Panels that are missing, or archetypes without a map entry, are skipped silently.
		PopulateArchetypePanel("FighterPanel", JobUtility.ArchetypeEnum.Fighter);
		PopulateArchetypePanel("RoguePanel", JobUtility.ArchetypeEnum.Rogue);
		PopulateArchetypePanel("RangerPanel", JobUtility.ArchetypeEnum.Ranger);
		PopulateArchetypePanel("MagePanel", JobUtility.ArchetypeEnum.Mage);
		PopulateArchetypePanel("ForbiddenPanel", JobUtility.ArchetypeEnum.Forbidden);
	}

	// Side effect heavy!
	void AddForbiddenPanel() {
		// This guard makes the method idempotent, so a second Start does not add a second column.
		if (GameObject.Find("ForbiddenPanel") != null) {
			return;
		}
		
		// Find a panel we can clone
		Transform magePanelT = GameObject.Find("MagePanel").transform;
		Transform panelsParent = magePanelT.parent;
		
		// Adjust the parent grid layout's column count up, if we have one.
		GridLayoutGroup gridLayoutGroup = panelsParent.GetComponent<GridLayoutGroup>();
		if (gridLayoutGroup != null) {
			// Only a fixed column count is raised; other constraint modes are left alone. For
			// example, 4 columns become 5.
			if (gridLayoutGroup.constraint == GridLayoutGroup.Constraint.FixedColumnCount) {
				gridLayoutGroup.constraintCount += 1;
			}
		}
		
		// Clone the sibling image of the mage panel
		Transform imageT = null;
		foreach (Transform child in panelsParent) {
			// Children are visited in sibling order, so the last match wins: the nearest "Image"
			// child before MagePanel. For example, with children ImgF, ImgR, ImgRa, ImgM, PanF,
			// PanR, PanRa, MagePanel, the chosen image is ImgM.
			if (child.name.StartsWith("Image") && child.GetSiblingIndex() < magePanelT.GetSiblingIndex()) {
				imageT = child;
			}
		}
		if (imageT != null) {
			GameObject forbiddenImageG = UnityEngine.Object.Instantiate(imageT.gameObject, panelsParent);
			forbiddenImageG.name = "ForbiddenImage";
			// Placing the clone right after the chosen image puts it at index 4 in that example,
			// which pushes MagePanel to 8.
			forbiddenImageG.transform.SetSiblingIndex(imageT.GetSiblingIndex() + 1);
			Image forbiddenImage = forbiddenImageG.GetComponent<Image>();
			if (forbiddenImage != null) {
				forbiddenImage.color = new Color(0.75f, 0.45f, 0.85f);
			}
		}
		
		// Clone the mage panel
		GameObject forbiddenPanelG = UnityEngine.Object.Instantiate(magePanelT.gameObject, panelsParent);
		// The clone is renamed before anything searches for it, and this name is both the guard
		// above and the lookup key in UpdateCharacters.
		forbiddenPanelG.name = "ForbiddenPanel";
		
		// Destroy the children of it and clean it up
		foreach (Transform childT in forbiddenPanelG.transform) {
			// Destroy is deferred to the end of the frame, so the copied Mage buttons still exist
			// while the first UpdateCharacters runs and vanish afterwards.
			Destroy(childT.gameObject);
		}
		
		// MagePanel's index is read after the image insertion, so in the example the panel lands
		// at 9, right after MagePanel. With 5 columns the images and panels then line up as two
		// rows.
		forbiddenPanelG.transform.SetSiblingIndex(magePanelT.GetSiblingIndex() + 1);
	}

	public void OnEnable() {
	}

	public void GreyOutDisabledChamps(string panelName, JobUtility.ArchetypeEnum archetype) {
		// Reads team and settings from the shared client, so it reflects whatever the client last
		// received.
		LobbyTeam team = TyrantGameAndLobbyClient.instance.lobbyTeam;
		GameSettings gs = TyrantGameAndLobbyClient.instance.gameSettings;

		GameObject panel = GameObject.Find(panelName);
		IEnumerator panelIter = panel.transform.GetEnumerator();
		while (panelIter.MoveNext()) {
			// Every child of the panel is expected to have MaleButton and FemaleButton children,
			// and the male button's script supplies the job.
			Transform child = (Transform)panelIter.Current;
			GameObject malePSObj = child.Find("MaleButton").gameObject;
			GameObject femalePSObj = child.Find("FemaleButton").gameObject;
			Button maleButton = malePSObj.GetComponent<Button>();
			Button femaleButton = femalePSObj.GetComponent<Button>();
			PlayerSelectButton psb = maleButton.GetComponent<PlayerSelectButton>();

			JobUtility.JobEnum jobEnum = psb.jobEnum;
			//restore possibly wrongly removed buttons
			maleButton.interactable=femaleButton.interactable=true;
			// The buttons are re-enabled first so they come back once the team no longer holds the
			// archetype or job. They are disabled again only when the matching uniqueness setting
			// is on and the team already has a match.
			bool archetypeUnique = gs.archetypeUnique && team.ContainsArchetype(archetype);
			bool classUnique = gs.classUnique && team.ContainsJob(jobEnum);
			if (archetypeUnique || classUnique) {
				maleButton.interactable=femaleButton.interactable=false;
			}
		}
	}
	
	/// <summary>
	/// Returns the largest job count over all archetypes except Random and MBTeam. For example,
	/// counts of 3, 2 and 2 give 3.
	/// </summary>
	static int MostJobsInAnArchetype() {
		int most = 0;
		
		foreach (var kv in JobsMeta.instance.archetypeMap) {
			if (kv.Key != JobUtility.ArchetypeEnum.Random && kv.Key != JobUtility.ArchetypeEnum.MBTeam) {
				most = Mathf.Max(most, kv.Value.Count);
			}
		}
		
		return most;
	}

	
	private void PopulateArchetypePanel(string panelName, JobUtility.ArchetypeEnum archetype) {
		GameObject panel = GameObject.Find(panelName);

		GameSettings currentGameSettings = TyrantGameAndLobbyClient.instance.gameSettings;
		// Rebuilds the settings' maps when the archetype map on its jobsMeta has not been built.
		if (currentGameSettings.jobsMeta.archetypeMap == null) {
			currentGameSettings.Refreshmaps();
		}

		List<UnitMeta> metas;
		if (panel == null ||
			!JobsMeta.instance.archetypeMap.TryGetValue(archetype, out metas))
		{
			return;
		}

		// Give the grid layout a little extra space if it'll help.
		GridLayoutGroup gridLayoutGroup = panel.GetComponent<GridLayoutGroup>();
		if (gridLayoutGroup != null) {
			// The check is global, so one archetype with 3 or more jobs sets a vertical spacing of
			// 10 on every panel that has a grid layout.
			if (MostJobsInAnArchetype() > 2) { // 2 currently fits without any visual adjustment
				gridLayoutGroup.spacing = new Vector2(gridLayoutGroup.spacing.x, 10);
			}
		}
		
		// For each job button spawned in
		foreach (var meta in metas) {
			GameObject playerSelectMultiButton = UnityEngine.Object.Instantiate(playerSelectMultiButtonPrefab, panel.transform);
			// Each spawned button is recorded so the next UpdateCharacters can destroy it.
			playerSelectMultiButtons.Add(playerSelectMultiButton);

			GameObject maleJobObj = playerSelectMultiButton.transform.Find("MaleButton").gameObject;
			PlayerSelectButton psbScript;
			psbScript = maleJobObj.GetComponent<PlayerSelectButton>();
			// These fields are set right after Instantiate and before the button's Start runs, so
			// Start sees the right job and gender.
			psbScript.jobEnum = meta.job;
			psbScript.gender = GenderUtility.GenderEnum.Male;
			maleJobObj.GetComponent<Button>().onClick.AddListener(() => {
				// Both listeners capture the same psbScript variable, which ends up holding the
				// female button's script. Both scripts hold meta.job, so the job passed is the
				// same. The gender is fixed in each lambda.
				TyrantGameAndLobbyClient.instance.ClickPickUnit(psbScript.jobEnum, GenderUtility.GenderEnum.Male);
			});

			GameObject femaleJobObj = playerSelectMultiButton.transform.Find("FemaleButton").gameObject;
			psbScript = femaleJobObj.GetComponent<PlayerSelectButton>();
			psbScript.jobEnum = meta.job;
			psbScript.gender = GenderUtility.GenderEnum.Female;
			femaleJobObj.GetComponent<Button>().onClick.AddListener(() => {
				TyrantGameAndLobbyClient.instance.ClickPickUnit(psbScript.jobEnum, GenderUtility.GenderEnum.Female);
			});
		}
	}
}
