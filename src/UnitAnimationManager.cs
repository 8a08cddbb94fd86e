using UnityEngine;

/// <summary>
/// An entity shown on the board: what it stands for, its tile and facing, its display, and the
/// animation it plays. Units and ability objects (through EntityManager) and ghosts build on it.
/// </summary>
public class UnitAnimationManager : MonoBehaviour
{
    public EntitySerializable battleEntity;
    public HexCoordinates gridPosition;
    public DirectionUtility.sideHexagonDirections hexDirection;
    public EntityDisplay entityDisplay;
    public AnimationType currentAnimation;

    // BattleManager calls Start itself right after filling in a new unit, and the engine calls
    // it again before the first Update, so it must be safe to run twice.
    public virtual void Start()
    {
        entityDisplay = GetComponent<EntityDisplay>();
    }

    // Every unit, object and ghost runs this each frame, so it must not throw while the
    // animation playback it will hold is still missing.
    public virtual void Update()
    {
        // issue 11: Battle: the example battle plays from its start to its end (animation playback)
    }

    /// <summary>Plays the animator state named stateName at the given speed.</summary>
    public void StartAnimation(string stateName, int layer, int normalizedTime, float speed)
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }

    /// <summary>Tints the entity's model.</summary>
    public void ChangeColor(Color color)
    {
        throw new System.NotImplementedException(); // issue 12: Battle: hits, heals, notices and deaths show
    }
}
