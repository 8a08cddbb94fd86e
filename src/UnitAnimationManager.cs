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
    /// <summary>The animator state playing, how far through its clip (0 to 1), and how many clips a second it plays.</summary>
    public string animationState;
    public float animationTime;
    public float animationSpeed;

    // BattleManager calls Start itself right after filling in a new unit, and the engine calls
    // it again before the first Update, so it must be safe to run twice.
    public virtual void Start()
    {
        entityDisplay = GetComponent<EntityDisplay>();
    }

    // Plays the clip on (a clip lasts a second at speed 1). Facing is left to the subclasses:
    // GhostManager faces its display itself, after its glide.
    public virtual void Update()
    {
        animationTime = Mathf.Min(1f, animationTime + Time.deltaTime * animationSpeed);
    }

    /// <summary>Turns the display, if any, to the entity's side of its hex at once.</summary>
    public void FaceDisplay()
    {
        if (entityDisplay != null)
        {
            entityDisplay.hexDirection = hexDirection;
            entityDisplay.faceHexDirection();
        }
    }

    /// <summary>Plays the animator state named stateName at the given speed.</summary>
    public void StartAnimation(string stateName, int layer, int normalizedTime, float speed)
    {
        // One layer: the stand-in's units have no layered animator.
        animationState = stateName;
        animationTime = normalizedTime;
        animationSpeed = speed;
    }

    /// <summary>Tints the entity's model.</summary>
    public void ChangeColor(Color color)
    {
        // renderer.materials gives this renderer's own copies, so other entities keep their look.
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
        {
            foreach (Material material in renderer.materials) material.color = color;
        }
    }
}
