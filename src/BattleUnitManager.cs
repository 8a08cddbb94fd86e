using System.Collections.Generic;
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

    // What ShowPremove drew: the dots to the chosen tile, the arrow of the move and the ghost
    // where the move leaves the unit.
    private PathDots targetDots;
    private PathArrow moveArrow;
    private GhostManager planGhost;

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
        Transform tileVisuals = GameObject.Find("TileVisuals").transform;
        HexCoordinates target = new HexCoordinates(premove.targetX, premove.targetZ);
        targetDots = AbilityPresenter.Track(PathDots.Create(tileVisuals, "premove " + battleUnit.unitId, gridPosition, target, color));
        // A plan holds no solved mini events of its own, so its path is the straight way to the
        // chosen tile; none when the unit stays where it is.
        List<HexCoordinates> path = PathArrow.MovePath(battleUnit.unitId, gridPosition, target, new List<MiniEvent>());
        if (path != null) moveArrow = AbilityPresenter.Track(PathArrow.Create(tileVisuals, "premove path " + battleUnit.unitId, path, color, 1f));
        // With the user's showPreviewGhost, a plan that moves the unit shows it, in the plan's look,
        // where the move ends.
        if (path != null && battleUnit.Ability(premove.abilityType)?.animationType == AnimationType.MOVE && MasterSettings.instance.userSettings.showPreviewGhost)
            planGhost = AbilityPresenter.Track(MakeGhost(bm, "premove ghost " + battleUnit.unitId, GhostManager.Look.Plan, target));
    }

    /// <summary>A ghost of the unit, with its model, in look, standing on tile.</summary>
    public GhostManager MakeGhost(BattleManager bm, string name, GhostManager.Look look, HexCoordinates tile)
    {
        GameObject ghost = Instantiate(bm.ghostPrefab, bm.battleUnitContainer.transform);
        ghost.name = name;
        Instantiate(transform.Find("Model").gameObject, ghost.transform).name = "Model";
        GhostManager manager = ghost.GetComponent<GhostManager>();
        manager.look = look;
        manager.battleEntity = battleUnit;
        manager.gridPosition = tile;
        manager.hexDirection = battleUnit.hexDirection;
        return manager;
    }

    /// <summary>Removes the arrow and ghost of the unit's planned move, and the dots to its chosen tile.</summary>
    public void WipePremovePreviews()
    {
        if (moveArrow != null) DestroyImmediate(moveArrow.gameObject);
        if (planGhost != null) DestroyImmediate(planGhost.gameObject);
        WipeAttackPreviews();
    }

    /// <summary>Removes the dots to the tile the unit's planned ability aims at.</summary>
    public void WipeAttackPreviews()
    {
        if (targetDots != null) DestroyImmediate(targetDots.gameObject);
    }
}
