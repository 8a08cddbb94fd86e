using UnityEngine;

/// <summary>
/// Moves an entity from where it stands to a tile over a duration in milliseconds: in a straight line,
/// eased in and out, or as a hop. The entity's gridPosition becomes the target when it arrives.
/// </summary>
public class EntityTranslator
{
    // How high a hop rises at its middle, in world units (one height step is 0.5).
    private const float HOP_HEIGHT = 0.5f;

    private readonly EntityManager entity;

    /// <summary>Length of the move in milliseconds; the move ends once elapsed reaches it.</summary>
    public float duration;

    private bool moving;
    private float elapsed;
    private HexCoordinates target;
    private Vector3 from;
    private Vector3 to;
    private bool smooth;
    private bool hop;

    public EntityTranslator(EntityManager entity)
    {
        this.entity = entity;
    }

    /// <summary>Finishes the move in progress, so the next one starts from its end.</summary>
    public void PreSetupMove()
    {
        if (moving)
        {
            Arrive();
        }
    }

    /// <summary>
    /// Moves from where the entity stands to target at an even pace, starting after delay
    /// milliseconds; with hop it arcs over the ground between the tiles.
    /// </summary>
    public void SetUpLinearMove(HexCoordinates target, int delay, float duration, bool hop = false)
    {
        SetUp(target, delay, duration, false, hop);
    }

    /// <summary>Like a linear move, but easing out of the start and into the end.</summary>
    public void SetUpSmoothMove(HexCoordinates target, int delay, float duration)
    {
        SetUp(target, delay, duration, true, false);
    }

    /// <summary>Moves the entity on by that many milliseconds of its move.</summary>
    public void Advance(float milliseconds)
    {
        if (!moving)
        {
            return;
        }
        elapsed += milliseconds;
        if (elapsed >= duration)
        {
            Arrive();
            return;
        }
        // A negative elapsed is the delay still running: the entity waits on its start tile.
        Place(Mathf.Clamp01(elapsed / duration));
    }

    /// <summary>Drops the move in progress where it is (ForcePosition places the entity itself).</summary>
    public void Stop()
    {
        moving = false;
    }

    private void SetUp(HexCoordinates target, int delay, float duration, bool smooth, bool hop)
    {
        PreSetupMove();
        this.target = target;
        this.duration = duration;
        this.smooth = smooth;
        this.hop = hop;
        elapsed = -delay;
        // From where the entity is drawn: ForcePosition has put a unit on its gridPosition, while
        // an ability object is placed by its world position alone.
        from = entity.transform.localPosition;
        to = HexCoordinates.ToWorldPosition(target);
        moving = true;
    }

    private void Arrive()
    {
        moving = false;
        entity.transform.localPosition = to;
        entity.gridPosition = target;
    }

    private void Place(float t)
    {
        float s = smooth ? Mathf.SmoothStep(0f, 1f, t) : t;
        Vector3 position = from + (to - from) * s;
        if (hop)
        {
            // A parabola: 0 at both ends, HOP_HEIGHT halfway.
            position.y += 4f * HOP_HEIGHT * t * (1f - t);
        }
        entity.transform.localPosition = position;
    }
}
