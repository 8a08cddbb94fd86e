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

    /// <summary>The unit this view shows: the same object as battleEntity.</summary>
    public BattleUnitSerializable battleUnit
    {
        get { return (BattleUnitSerializable)battleEntity; }
        set { battleEntity = value; }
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
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }

    /// <summary>Shows the last animation's pose without playing (or announcing) it again.</summary>
    public void FreezeLastAnimation()
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }

    /// <summary>Shows the end pose of animation at once.</summary>
    public void FreezeAnimationPose(AnimationType animation)
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }

    public void ShowPremove(HexGrid grid, BattleManager bm)
    {
        throw new System.NotImplementedException(); // issue 13: Battle: fog of war, cast tiles, premove previews and ability objects
    }

    public void WipePremovePreviews()
    {
        throw new System.NotImplementedException(); // issue 13: Battle: fog of war, cast tiles, premove previews and ability objects
    }

    public void WipeAttackPreviews()
    {
        throw new System.NotImplementedException(); // issue 13: Battle: fog of war, cast tiles, premove previews and ability objects
    }
}
