using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A screen-space tag that follows a unit's "TopOfHead" anchor and shows the unit's name, health
/// bar and overhead text.
/// </summary>
public class AboveBattleUnit : UIThing
{
    public GameObject battleUnit;
    Transform anchor;
    BattleUnitManager bum;
    Image healthJuice;
    Text playerName;
    TextColorOscillator tco;

    // Ephemeral text that floats upward above the unit (e.g. a weakness multiplier).
    private static readonly Color OVERHEAD_COLOR = new Color(1f, 0.82f, 0.2f, 1f);

    private Text overhead;
    private string overheadShown;
    private float overheadSince;
    private const float OVERHEAD_RAISE = 7f;   // px, how far above the name tag it rises
    private const float OVERHEAD_POP = 2f;     // starting scale, settles over OVERHEAD_POP_TIME
    private const float OVERHEAD_POP_TIME = 0.25f;
    Collider2D myCollider;
    Rigidbody2D myRigidBody;
    BattleManager bm;
    // The anchor's screen point the tag was last placed at; the tag's distance from it is how far
    // the trigger callbacks have pushed it.
    Vector2 placed;

    public void Awake()
    {
        // Needs the child objects "PlayerName" and "HealthJuice" and a scene object
        // "LevelManager"; this throws if any is missing.
        playerName = transform.Find("PlayerName").GetComponent<Text>();
        healthJuice = transform.Find("HealthJuice").GetComponent<Image>();
        bm = GameObject.Find("LevelManager").GetComponent<BattleManager>();
        tco = transform.Find("PlayerName").GetComponent<TextColorOscillator>();
        myCollider = GetComponent<BoxCollider2D>();
        myRigidBody = GetComponent<Rigidbody2D>();
        // Has to come after playerName is assigned, because the overhead text is cloned from it.
        overhead = MakeOverheadText();
    }

    // The reveal text that floats off a unit. We fork the name tag's Text so the overhead
    // picks up its font, size, and shadow, then strip the oscillator and drop it upward.
    private Text MakeOverheadText()
    {
        GameObject go = UnityEngine.Object.Instantiate(playerName.gameObject, playerName.transform.parent);
        go.name = "OverheadText";
        // Removed immediately rather than at the end of the frame, so the clone never runs an
        // oscillator that would overwrite its color.
        UnityEngine.Object.DestroyImmediate(go.GetComponent<TextColorOscillator>());
        ((RectTransform)go.transform).anchoredPosition += new Vector2(0f, OVERHEAD_RAISE);

        Text t = go.GetComponent<Text>();
        t.text = "";
        t.fontSize = 16;
        t.fontStyle = FontStyle.Bold;
        t.resizeTextForBestFit = false;
        t.horizontalOverflow = HorizontalWrapMode.Overflow;
        t.verticalOverflow = VerticalWrapMode.Overflow;
        t.alignment = TextAnchor.MiddleCenter;
        t.color = OVERHEAD_COLOR;
        t.raycastTarget = false;
        // Stays hidden until UpdateOverhead has text to show. raycastTarget is off so the text
        // never catches pointer events.
        t.enabled = false;
        return t;
    }

    // Shows the unit's reveal text whenever it changes, popping it in as it appears.
    // Reads the unit through the shown hidden ability state when a reveal sim is available, so a
    // concealed effect never announces itself, then falls back to the unit's own (truth) state.
    private void UpdateOverhead()
    {
        // Uses the shown unit when a sim exists and returns one; otherwise it falls back to
        // bum.battleUnit.
        BattleUnitSerializable shown = bm.sim != null ? bm.sim.ShownUnit(bum.battleUnit.unitId) : null;
        BattleUnitSerializable u = shown ?? bum.battleUnit;
        string text = Effect.OverheadText(u, bm.battleData.rules);
        // The timer resets only when the text changes, so the pop replays for each new text and
        // not on every frame. A null text hides the label.
        if (text != overheadShown)
        {
            overheadShown = text;
            overhead.text = text ?? "";
            overhead.enabled = text != null;
            overheadSince = Time.time;
        }
        if (text == null)
        {
            return;
        }

        // 0 -> 1 over the pop window, ease-out cubic, with a slight overshoot so it settles in.
        float p = Mathf.Clamp01((Time.time - overheadSince) / OVERHEAD_POP_TIME);
        // For example, at 0.125s p is 0.5 and eased is 0.875, so the base scale is lerp(2, 1,
        // 0.875) = 1.125.
        float eased = 1f - (1f - p) * (1f - p) * (1f - p);
        float scale = Mathf.Lerp(OVERHEAD_POP, 1f, eased) * (1f + 0.06f * Mathf.Sin((Time.time - overheadSince) * 6f) * p);
        overhead.transform.localScale = new Vector3(scale, scale, 1f);
    }

    public override void Hide()
    {
        base.Hide();
        // Keeps the tag following the anchor even while it is hidden.
        ForceAboveBattleUnit();
    }

    public override void Start()
    {
        base.Start();
        // battleUnit has to be assigned before Start, and it needs a "TopOfHead" child.
        anchor = battleUnit.transform.Find("TopOfHead");
        bum = battleUnit.GetComponent<BattleUnitManager>();
        var color = TeamsMeta.instance.teamMap[bum.battleTeam.teamType].color;
        color = new Color (color.r, color.g, color.b, 0.75f);
        healthJuice.color = color;
        playerName.text = bum.battlePlayer.playerName;
        // Places the rigidbody at the anchor's screen point before the first frame, so trigger
        // overlaps start from the right spot.
        Vector3 position = Camera.main.WorldToScreenPoint(anchor.position);
        myRigidBody.position = new Vector2(position.x, position.y);
        // Where the tag stands now counts as unpushed, so it starts on its anchor.
        placed = transform.position;
        ForceAboveBattleUnit();
    }

    public override void Update()
    {
        base.Update();
    }

    public void LateUpdate()
    {
        // Done in LateUpdate so the tag follows where the unit and camera ended up this frame.
        ForceAboveBattleUnit();
        // For example, 30 of 120 health scales the bar to 0.25 of its width.
        float healthPct = bum.battleUnit.health / bum.unitMeta.maxHealth;
        healthJuice.transform.localScale = new Vector3(healthPct, healthJuice.transform.localScale.y, healthJuice.transform.localScale.z);

        // Index 0 is the unit acting now. This throws if unitTurnOrder is empty.
        if (bm.battleData.unitTurnOrder[0] == bum.battleUnit.unitId)
        {
            tco.oscillate = true;
        }
        else
        {
            tco.oscillate = false;
        }
        UpdateOverhead();
    }

    public void ForceAboveBattleUnit()
    {
        Vector3 position = Camera.main.WorldToScreenPoint(anchor.position);
        // The tag follows the anchor but keeps the push the trigger callbacks gave it, so tags pushed
        // apart stay apart. Setting both the rigidbody and the transform keeps physics and rendering
        // in agreement this frame.
        Vector2 pushed = (Vector2)transform.position - placed;
        placed = new Vector2(position.x, position.y);
        myRigidBody.position = transform.position = placed + pushed;
    }

    /// <summary>
    /// Splits the separation equally: each tag moves half of normal times distance, in opposite
    /// directions.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("OnTriggerStay2D!");
        var hit = collision.Distance(myCollider);
        if (hit.isOverlapped)
        {
            Vector3 normalAdjustment = hit.normal;
            normalAdjustment *= hit.distance;
            Vector3 collisionAdjustment = collision.gameObject.transform.localPosition + (normalAdjustment/2);
            Vector3 myObjectAdjustment = transform.localPosition - (normalAdjustment/2);
            collision.gameObject.transform.localPosition = collisionAdjustment;
            transform.localPosition = myObjectAdjustment;
        }
    }

    /// <summary>
    /// Same logic as on enter, so the tags keep being pushed apart for as long as they overlap.
    /// </summary>
    public void OnTriggerStay2D(Collider2D collision)
    {
        Debug.Log("OnTriggerStay2D!");
        var hit = collision.Distance(myCollider);
        if (hit.isOverlapped)
        {
            Vector3 normalAdjustment = hit.normal;
            normalAdjustment *= hit.distance;
            Vector3 collisionAdjustment = collision.gameObject.transform.localPosition + (normalAdjustment/2);
            Vector3 myObjectAdjustment = transform.localPosition - (normalAdjustment/2);
            collision.gameObject.transform.localPosition = collisionAdjustment;
            transform.localPosition = myObjectAdjustment;
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        Debug.Log("OnTriggerExit2D!");

    }
}
