using UnityEngine;

/// <summary>
/// A battle entity (unit or ability object) on the board: it stands on a tile and moves between
/// tiles through its translator, which runs on the frame clock and on replayed time.
/// </summary>
public class EntityManager : UnitAnimationManager
{
    public EntityTranslator translator;

    public virtual void Awake()
    {
        translator = new EntityTranslator(this);
    }

    public override void Update()
    {
        base.Update();
        FaceDisplay();
        // Durations count in milliseconds, like the battle clock.
        translator.Advance(Time.deltaTime * 1000f);
    }

    /// <summary>Moves the view on by replayed time, as if that many milliseconds of frames had run.</summary>
    public void AdvanceView(float milliseconds)
    {
        translator.Advance(milliseconds);
    }

    /// <summary>Puts the entity on tile at once, dropping any move in progress.</summary>
    public void ForcePosition(HexCoordinates tile)
    {
        translator.Stop();
        gridPosition = tile;
        transform.localPosition = HexCoordinates.ToWorldPosition(tile);
    }
}
