/*
 * While the pointer rests over this UI object, sets the PlayerController instance's
 * handleInputThisFrame to false, both on entry and on every Update, whenever an instance exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BlockPlayerControllerInput : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private bool hovering;

    public void OnPointerEnter(PointerEventData eventData)
    {
        hovering = true;
        if(PlayerController._instance != null)PlayerController._instance.handleInputThisFrame = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hovering = false;
    }

    public void Update()
    {
        if(hovering && PlayerController._instance != null)PlayerController._instance.handleInputThisFrame = false;
    }
}
