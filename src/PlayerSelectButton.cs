/*
 * Handles hover for one job and gender pick button. Start looks up the job's UnitMeta, finds the
 * shared unit information and tooltip panels by scene path, and sets this button's image from the
 * job's default sprites for its gender. Entering fills the class name and description, refreshes
 * the tooltip panel for this job and gender, then shows both panels. Leaving hides them.
 * PlayerChooseManager sets jobEnum and gender before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PlayerSelectButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
	
	private GameObject unitInfo;
	private GameObject tooltipPanelObj;
	private UnityEngine.UI.Text className;
	private UnityEngine.UI.Text classDescription;
	private UnityEngine.UI.Image image;

	private UnitMeta unitMeta;
	public GenderUtility.GenderEnum gender;
	private UnityEngine.Sprite[] sprites;
	public JobUtility.JobEnum jobEnum;
	
	void Start() {
		// unitMeta stays null for a job that has no entry in jobMap.
		if (JobsMeta.instance.jobMap.ContainsKey(jobEnum)) {
			unitMeta = JobsMeta.instance.jobMap[jobEnum];
		}
		
		unitInfo = GameObject.Find("main canvas/main panel/right panel/game lobby panel/PlayerChooseCanvas/PlayerChoosePanel/UnitInformation");
		// Both panels are shared by every pick button, so whichever button was hovered last
		// decides their content.
		tooltipPanelObj = GameObject.Find("main canvas/crossover panel/tooltip canvas/TooltipPanel");
		
		className = unitInfo.transform.Find("class name").gameObject.GetComponent<UnityEngine.UI.Text>();
		classDescription = unitInfo.transform.Find("class description").gameObject.GetComponent<UnityEngine.UI.Text>();
		
		// A gender other than Male or Female leaves sprites unassigned.
		switch(gender) {
			case GenderUtility.GenderEnum.Male:
				sprites = MetaVisuals.MaleSprites(unitMeta).defaultSprites;
				break;
			case GenderUtility.GenderEnum.Female:
				sprites = MetaVisuals.FemaleSprites(unitMeta).defaultSprites;
				break;
			default:
				break;
		}
		
		image = transform.Find("Image").gameObject.GetComponent<UnityEngine.UI.Image>();
		// Index 5 of the default set is used, so that set needs at least six sprites.
		image.sprite = sprites[5];
	}
	
	
	#region IPointerEnterHandler implementation
	public void OnPointerEnter(PointerEventData eventData) {
		PanelUIThing panelUI = unitInfo.GetComponent<PanelUIThing>();
		PanelUIThing tooltipUI = tooltipPanelObj.GetComponent<PanelUIThing>();
		TooltipPanelManager tpm = tooltipPanelObj.GetComponent<TooltipPanelManager>();
		// The tooltips are refreshed before the panels are shown, so they never show the
		// previously hovered job.
		tpm.RefreshTooltips(jobEnum, gender);

		className.text = unitMeta.jobName;
		classDescription.text = unitMeta.jobDescription;

		panelUI.showMe = true;
		tooltipUI.showMe = true;
	}
	#endregion
	#region IPointerExitHandler implementation
	/// <summary>
	/// Hiding both panels does not clear their texts; the next hover overwrites them.
	/// </summary>
	public void OnPointerExit(PointerEventData eventData) {
		PanelUIThing panelUI = unitInfo.GetComponent<PanelUIThing>();
		PanelUIThing tooltipUI = tooltipPanelObj.GetComponent<PanelUIThing>();

		panelUI.showMe = false;
		tooltipUI.showMe = false;
	}
	#endregion
}
