using UnityEngine;

/// <summary>
/// A unit's view on the board: its data, player and team, its model and animations, effects
/// and premove previews.
/// </summary>
public class BattleUnitManager : EntityManager
{
    public BattlePlayerSerializable battlePlayer;
    public BattleTeamSerializable battleTeam;
    public UnitMeta unitMeta;
    public EffectsManager effectsManager;
    /// <summary>Whether the unit is drawn (fog of war hides units it cannot see).</summary>
    public bool visible;
    public bool lastFrameVisible;

    // What ShowPremove drew: the dots to the chosen tile.
    private PathDots targetDots;

    /// <summary>The unit this view shows: the same object as battleEntity.</summary>
    public BattleUnitSerializable battleUnit
    {
        get { return (BattleUnitSerializable)battleEntity; }
        set { battleEntity = value; }
    }

    // Places the unit on its tile and loads its model once; the engine's own later Start must not
    // undo where BattleManager has put the unit since.
    public override void Start()
    {
        base.Start();
        if (unitMeta != null) return;
        unitMeta = JobsMeta.instance.jobMap[battleUnit.job];
        visible = lastFrameVisible = true;
        ForceMoveAndFace(new HexCoordinates(battleUnit.gridX, battleUnit.gridZ), battleUnit.hexDirection);
        GameObject model = battleUnit.gender == GenderUtility.GenderEnum.Female ? unitMeta.FemaleModel() : unitMeta.MaleModel();
        if (model != null) Instantiate(model, transform.Find("Model"));
        ((EntityDisplay3D)entityDisplay).skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>(true);
    }

    /// <summary>Puts the unit on tile, facing direction, at once.</summary>
    public void ForceMoveAndFace(HexCoordinates tile, DirectionUtility.sideHexagonDirections direction)
    {
        ForcePosition(tile);
        hexDirection = direction;
    }

    /// <summary>Keeps the current clip from playing on until the swing is due.</summary>
    public void HoldAnimation()
    {
        animationSpeed = 0f;
    }

    /// <summary>Shows the last animation's pose without playing (or announcing) it again.</summary>
    public void FreezeLastAnimation()
    {
        FreezeAnimationPose(battleUnit.lastAnimation);
    }

    /// <summary>Shows the end pose of animation at once.</summary>
    public void FreezeAnimationPose(AnimationType animation)
    {
        currentAnimation = animation;
        StartAnimation(animation.ToString(), 0, 1, 0f);
    }

    public void ShowPremove(HexGrid grid, BattleManager bm)
    {
        WipePremovePreviews();
        BattleUnitSerializable.UnitAction premove = battleUnit.premove;
        if (premove == null) return;
        Color color = TeamsMeta.instance.teamMap[battleTeam.teamType].color;
        targetDots = AbilityPresenter.Track(PathDots.Create(GameObject.Find("TileVisuals").transform, "premove " + battleUnit.unitId,
            gridPosition, new HexCoordinates(premove.targetX, premove.targetZ), color));
        // issue 13: Battle: fog of war, cast tiles, premove previews and ability objects (the
        // PathArrow along PathArrow.MovePath of the plan's own mini events)
    }

    public void WipePremovePreviews()
    {
        WipeAttackPreviews();
    }

    /// <summary>Removes the dots to the tile the unit's planned ability aims at.</summary>
    public void WipeAttackPreviews()
    {
        if (targetDots != null) DestroyImmediate(targetDots.gameObject);
    }
}
