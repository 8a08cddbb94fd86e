/*
 * Tints the attached Image every frame. Pointer enter and exit events set isHovering, and Update
 * shows hoverColor only while both isHovering and isInteractable are true, otherwise regularColor.
 */
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.EventSystems;


[RequireComponent(typeof(Image))]
public class HoverableImage : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	public Color hoverColor;
	public Color regularColor;

	Image image;
	public bool isHovering;
	public bool isInteractable;

	// Start is called before the first frame update
	void Start()
    {
		image = GetComponent<Image>();
		// Start overwrites both flags, so any inspector value for isInteractable becomes true.
		isHovering = false;
		isInteractable = true;
    }

    // Update is called once per frame
    void Update()
    {
		if(isHovering && isInteractable) {
			image.color = hoverColor;
		} else {
			image.color = regularColor;
		}
    }

	public void OnPointerEnter(PointerEventData eventData) {
		isHovering = true;
	}
	public void OnPointerExit(PointerEventData eventData) {
		isHovering = false;
	}
}
