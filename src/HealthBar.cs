using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/*
 * This class sets the healthbar to show on mouseover.
 */

public class HealthBar : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Text healthText;
    private string healthString;
    private PlayerController pc;
    private MasterSettings ms;
    private BattleManager bm;

    // During setup, the controllers and settings are found and the text is hidden

    public void Start(){
        healthText = GetComponentInChildren<Text>();
        pc = GameObject.Find("PlayerController").GetComponent<PlayerController>();
        ms = GameObject.Find("Settings").GetComponent<MasterSettings>();
        bm = GameObject.Find("LevelManager").GetComponent<BattleManager>();
        // Hidden until a hover shows it.
        healthText.enabled = false;
    }

    // Every update cycle, we check the active unit and populate its health and maxHealth params into the healthText.
    public void Update(){

        if(pc != null && pc.bum != null){
                // Refreshed every frame, even while hidden, so a hover shows current values. With
                // a rounding place of 1, 42 of 50 reads "42.0 / 50.0", with group separators past
                // a thousand.
                healthString = pc.bum.battleUnit.health.ToString("n"+ ms.userSettings.combatNumberRoundingPlace) + " / " + pc.bum.unitMeta.maxHealth.ToString("n" + ms.userSettings.combatNumberRoundingPlace);
                healthText.text = healthString;
        }
        
    }

    // Show the number on hover and hide it on exit.
    private void Hover() {
        healthText.enabled = true;
    }

    private void UnHover() {
        healthText.enabled = false;
    }

    // Uses Unity to hook into that hover/exit capability.
    protected virtual void OnMouseOver(){
        // Both the collider mouse path and the UI event path drive the same show and hide.
        Hover();
    }

    protected virtual void OnMouseExit(){
        UnHover();
    }

    // Uses Unity's event system to hook into hover/exit capability.
    public void OnPointerEnter(PointerEventData eventData){
        Hover();
    }

    public void OnPointerExit(PointerEventData eventData){
        UnHover();
    }
}
