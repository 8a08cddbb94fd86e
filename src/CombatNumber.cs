using UnityEngine;
using UnityEngine.UI;

/*
 * CombatNumbers are floating text capturing damage done in battle.
*/
public class CombatNumber : UIThing
{
    public enum Relevance { NONE, MINE, OTHERS } // Whether the number is about the player's own unit

    //Visual properties of the combat number
    public GameObject battleUnit; // battle unit (e.g. character) that the combat number is supposed to be hovering over
    public GameObject container; // parent object holding this object in the hierarchy
    private MasterSettings ms;
    private Transform anchor; // bone/empty in the unit's model the floater is tracking world-to-screen
    public Color textColor; // color of the text for the floater
    public Text damageText; // value of the damage text itself (e.g. 20, or Miss)
    public float damage; // value of the damage itself
    public float timer; // time shown on screen, at max color
    public float maxTimer;
    public float height; // how high the number should be, over time
    public float delay; // time between being called and being shown

    // Number buildup/punch tuning
    public const float MINE_SIZE = 1.25f;
    public const float OTHERS_SIZE = 0.75f;
    public const float OTHERS_ALPHA = 0.7f;
    public const float PUNCH = 1.6f;
    private const float RISE_SPEED = 8f; // pixels per frame at the moment of landing
    private const float RISE_DECAY = 0.75f; // the rise rate multiplier each frame — an ease-out curve

    public Relevance relevance;
    private float speed; // how fast the number is going up
    private bool landed; // whether the number has started its run up

    /// <summary>
    /// Runs before Start, so maxScale holds the authored scale before Start zeroes it. Height
    /// starts 25 pixels below the anchor, and the rise begins from here, whether or not Land has
    /// run.
    /// </summary>
    public new void Awake() {
        damageText = GetComponentInChildren<Text>();
        speed = RISE_SPEED; // the number starts flying the moment it lands
        height = -25f;
        ss = GetComponent<SmoothScale>();
        maxScale = transform.localScale;
    }

    public override void Start()
    {
        // The number opens invisible at the hit point — it only pops while it rises
        if (!landed){
            // Land may have run before Start; the scale is zeroed only when it has not, so an
            // early Land keeps its pop.
            transform.localScale = Vector3.zero;
        }
        ms = GameObject.Find("Settings").GetComponent<MasterSettings>();
        // The starting timer becomes the value ResetTimer restores.
        maxTimer = timer;
        if(battleUnit != null){
            anchor = battleUnit.transform.Find("TopOfHead");
        }
        
    }

    // Starts the number rising — called when the number is initially shown
    public void Land() {
        landed = true;
        speed = RISE_SPEED;
        if (anchor == null && battleUnit != null) {
            anchor = battleUnit.transform.Find("TopOfHead");
        }
        Place();
        ss.newScale = maxScale * Size();
        // Snap gets PUNCH times the resting size. For MINE that is 1.25 × 1.6 = 2× the authored
        // scale, against a resting 1.25×.
        ss.Snap(maxScale * Size() * PUNCH);
    }

    // Keeps the number above the unit's anchor, as the unit moves
    private void Place() {
        if (anchor == null || Camera.main == null) { return; }
        Vector3 loc = Camera.main.WorldToScreenPoint(anchor.position);
        transform.position = new Vector3(loc.x, loc.y + height);
    }

    // Resets the timer in several cases - the number has been called again
    public void ResetTimer() {
        timer = maxTimer;
    }

    // How large the number is drawn, by how relevant it is to the player
    public float Size() {
        switch (relevance){
            case Relevance.MINE:
                return MINE_SIZE;
            case Relevance.OTHERS:
                return OTHERS_SIZE;
            default:
                return 1f;
        }
    }

    // How visible the number is drawn, by how relevant it is to the player
    public float ShownAlpha() {
        // The setting is capped at 1, so OTHERS never gets more than 0.7 alpha.
        float alpha = Mathf.Min(1, MasterSettings.instance.internalSettings.combatNumberAlpha);
        switch (relevance){
            case Relevance.OTHERS:
                return alpha * OTHERS_ALPHA; // others' numbers are dimmed, so the player's own stand out
            default:
                return alpha;
        }
    }

    // Called when the number is initially shown
    public override void Show(){
        ss.newScale = maxScale * Size();
    }

    //Update the number and takes care of showing/hiding as appropriate
    public override void Update() {
        base.Update();
        if (anchor == null) {
            if (battleUnit == null) { return; }
            anchor = battleUnit.transform.Find("TopOfHead");
        }

        // timer and delay count in milliseconds, so one frame at 60fps takes about 16.7 off each.
        float elapsedMs = Time.deltaTime * 1000;
        delay -= elapsedMs; // convert to milliseconds from (fractional) seconds

        Place();
        // Frame-rate independent ease-out, matching a fixed per-frame rate at 60fps
        float carry = Mathf.Pow(RISE_DECAY, Time.deltaTime * 60f);
        height += speed * (1f - carry) / (1f - RISE_DECAY);
        speed *= carry;

        timer -= elapsedMs;
        // Destroy the floater after time's up (this doesn't actually destroy the combat number itself, but the container holding it).
        if (timer <= 0){
            // Needs the number to sit under a container, or transform.parent is null here.
            Destroy(transform.parent.gameObject);
        }
    }
}
