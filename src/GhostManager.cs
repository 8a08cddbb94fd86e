using UnityEngine;

/// <summary>
/// Animates a ghost by animating its animatable ancestors,
/// and makes it hover above and move toward its HexGridPosition.
/// Intended for a BattleUnitManager's 'ghost' GameObject.
/// </summary>
[RequireComponent(typeof(EntityDisplay))]
public class GhostManager : UnitAnimationManager
{
    public enum Look { Faded, Dead, Plan }

    public Vector3 customFace;

    /// <summary>Glide toward the center of the tile, bobbing at hover height, instead of snapping there.</summary>
    public bool glide;
    public float glideTilesPerSecond = 2.5f;
    public float bob = 0.05f;
    public float hover;

    /// <summary>The look of a faded ghost.</summary>
    public Color color = new Color(1f, 1f, 1f, 0.6f);
    public Look look;
    /// <summary>Strength of the planning look.</summary>
    public float planStrength = 1;
    bool lookApplied;

    public override void Start() {
        base.Start();
        // Start may run again, but the look is applied only once.
        if (lookApplied) { return; }
        lookApplied = true;
        switch (look) {
            case Look.Dead:
                // Each entity gets a different value, and 0 without a battle entity.
                UnitLooks.Ghost(this, color, battleEntity != null ? battleEntity.entityId * 1.7f : 0);
                break;
            case Look.Plan:
                UnitLooks.Plan(this, color, planStrength);
                break;
            default:
                ChangeColor(color);
                break;
        }
    }

    public override void Update() {
        base.Update();

        Vector3 loc = HexCoordinates.ToWorldPosition(gridPosition);
        if (glide) {
            // Needs battleEntity here, unlike Start. The entityId phase puts ghosts out of step.
            // The bob is ±0.05 with a period of π seconds.
            Vector3 rest = loc + Vector3.up * (hover + Mathf.Sin(Time.time * 2f + battleEntity.entityId) * bob);
            transform.position = Vector3.MoveTowards(transform.position, rest,
                glideTilesPerSecond * HexCoordinates.INNERRADIUS * 2 * Time.deltaTime);
        } else {
            // Without glide it snaps to the tile center, ignoring hover and bob.
            transform.position = loc;
        }
        entityDisplay.hexDirection = hexDirection;
        entityDisplay.faceHexDirection();
        // Applied after the hex facing so it wins. Zero means no custom facing.
        if (customFace != Vector3.zero) {
            entityDisplay.faceVector(customFace);
        }
    }
}
