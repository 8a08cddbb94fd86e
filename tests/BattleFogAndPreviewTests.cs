using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Fog of war, cast tiles, premove previews and the tile cursor in the example battle.</summary>
public class BattleFogAndPreviewTests
{
    // The archer dies to the clock where none of the player's units sees it, the knight to the
    // thief's stab out of the wizard's sight; the wizard's premove, a dash, brings the archer's
    // tile into sight; the thief dies to the clock.
    const string Unseen = """
        <Recording xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance"><battle><battleTeams>
        <BattleTeamSerializable><teamType>Red</teamType><battlePlayers><BattlePlayerSerializable><playerId>1</playerId><playerName>Player</playerName><units>
        <BattleUnitSerializable><entityId>1</entityId><gridX>2</gridX><gridZ>0</gridZ><job>Knight</job><health>100</health></BattleUnitSerializable>
        <BattleUnitSerializable><entityId>2</entityId><gridX>-3</gridX><gridZ>0</gridZ><job>Wizard</job><health>100</health>
        <abilities><AbilityInstance><abilityType>Dash</abilityType><animationType>MOVE</animationType></AbilityInstance></abilities>
        <premove><abilityType>Dash</abilityType><targetX>-3</targetX><targetZ>1</targetZ></premove></BattleUnitSerializable>
        </units></BattlePlayerSerializable></battlePlayers></BattleTeamSerializable>
        <BattleTeamSerializable><teamType>Blue</teamType><battlePlayers><BattlePlayerSerializable><playerId>2</playerId><playerName>Rival</playerName><units>
        <BattleUnitSerializable><entityId>3</entityId><gridX>3</gridX><gridZ>0</gridZ><job>Thief</job><health>30</health></BattleUnitSerializable>
        <BattleUnitSerializable><entityId>4</entityId><gridX>-3</gridX><gridZ>4</gridZ><job>Archer</job><health>25</health></BattleUnitSerializable>
        </units></BattlePlayerSerializable></battlePlayers></BattleTeamSerializable>
        </battleTeams><unitTurnOrder><int>4</int><int>3</int><int>2</int><int>1</int></unitTurnOrder></battle><turns>
        <RecordedTurn><unitId>4</unitId><timeDamage>25</timeDamage><miniEvents><MiniEvent><adjustments>
        <Adjustment xsi:type="DeathAdjustment"><entityId>4</entityId></Adjustment></adjustments></MiniEvent></miniEvents></RecordedTurn>
        <RecordedTurn><unitId>3</unitId><miniEvents><MiniEvent><adjustments>
        <Adjustment xsi:type="DamageAdjustment"><entityId>1</entityId><attackerId>3</attackerId><damage>100</damage></Adjustment>
        <Adjustment xsi:type="DeathAdjustment"><entityId>1</entityId></Adjustment></adjustments></MiniEvent></miniEvents></RecordedTurn>
        <RecordedTurn><unitId>2</unitId><miniEvents><MiniEvent><adjustments><Adjustment xsi:type="AbilityAdjustment"><entityId>2</entityId><abilityType>Dash</abilityType>
        <tileAdjustment><moveType>TOTAL_MOVE</moveType><actualMovement><X>0</X><Z>1</Z></actualMovement></tileAdjustment></Adjustment></adjustments></MiniEvent></miniEvents></RecordedTurn>
        <RecordedTurn><unitId>3</unitId><timeDamage>30</timeDamage><miniEvents><MiniEvent><adjustments>
        <Adjustment xsi:type="DeathAdjustment"><entityId>3</entityId></Adjustment></adjustments></MiniEvent></miniEvents></RecordedTurn>
        </turns></Recording>
        """;

    internal static BattleManager Load(bool fog, string recording = null)
    {
        string root = TestWorld.Fresh();
        string settings = Path.Combine(root, "Settings", "GameConfig", "GameSettings.xml");
        File.WriteAllText(settings, File.ReadAllText(settings).Replace("<fogOfWar>false</fogOfWar>", "<fogOfWar>" + (fog ? "true" : "false") + "</fogOfWar>"));
        if (recording != null) File.WriteAllText(Path.Combine(root, "Settings", "Recordings", "ExampleBattle.xml"), recording);
        TestWorld.Load("ExampleBattle");
        return BattleManager._instance;
    }

    static HexCoordinates Tile(int x, int z)
    {
        return new HexCoordinates(x, z);
    }

    static FogVeil Veil()
    {
        return GameObject.Find("TileVisuals/fog veil").GetComponent<FogVeil>();
    }

    [Fact]
    public void FogHidesTheUnitNoneOfThePlayersUnitsSeesUntilOneDoes()
    {
        BattleManager bm = Load(fog: true);
        PlayerController pc = PlayerController._instance;
        BattleUnitManager archer = bm.getBattleUnitManager(4);
        // The archer stands 5 tiles from either of the player's units, the thief 3 from the knight.
        Assert.False(archer.visible);
        Assert.False(archer.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
        Assert.True(bm.getBattleUnitManager(3).visible);
        Assert.Equal(bm.grid.map.cells.Count - pc.visibleTiles.Count, Veil().FoggedCount);
        Assert.True(Veil().FoggedCount > 0);

        // The knight dashes to (0, 0), 3 tiles from the archer.
        int turns = 0;
        bm.sim.TurnEnded += next => turns++;
        TestWorld.FramesUntil(() => turns == 1);
        Assert.True(archer.visible);
        Assert.True(archer.GetComponentInChildren<SkinnedMeshRenderer>().enabled);

        // The archer's trap appears on its tile, seen.
        TestWorld.FramesUntil(() => GameObject.Find("MapObjects/10") != null);
        GameObject trap = GameObject.Find("MapObjects/10");
        Assert.Equal(HexCoordinates.ToWorldPosition(Tile(2, -1)), trap.transform.position);
        Assert.True(trap.GetComponent<AbilityObjectManager>().visible);
    }

    [Fact]
    public void AUnitDyingUnseenLeavesTheBattleGoingAndItsGhostHiddenUntilSeen()
    {
        BattleManager bm = Load(fog: true, Unseen);
        int turns = 0;
        bool won = false;
        bm.sim.TurnEnded += next => turns++;
        bm.sim.BattleWon += () => won = true;
        // The archer's ghost, raised on its unseen tile, stays hidden with its aura.
        TestWorld.FramesUntil(() => turns == 2);
        GameObject ghost = bm.battleUnitContainer.transform.Find("ghost 4").gameObject;
        Assert.False(ghost.activeSelf);
        Assert.Null(GameObject.Find("ghost 4 aura"));
        // The wizard's dash brings the archer's tile into sight, not the knight's.
        TestWorld.FramesUntil(() => turns == 3 && ghost.activeSelf);
        Assert.NotNull(GameObject.Find("ghost 4 aura"));
        Assert.False(bm.battleUnitContainer.transform.Find("ghost 1").gameObject.activeSelf);
        // Each turn but the last ends and passes the turn on.
        TestWorld.FramesUntil(() => won);
        Assert.Equal(3, turns);
    }

    [Fact]
    public void VisionReachesHighGroundOnlyCloseByOrFromAsHigh()
    {
        BattleManager bm = Load(fog: true);
        PlayerController pc = PlayerController._instance;
        // The knight stands on (-2, 0) and the wizard on (-2, 1): (0, 0) is 2 tiles away, (-1, 0)
        // 1 (within fullVisionRadius), (1, 0) 3 (visionRadius) and (2, 0) 4.
        Assert.Subset(pc.visibleTiles, new HashSet<HexCoordinates> { Tile(0, 0), Tile(-1, 0), Tile(1, 0) });
        Assert.DoesNotContain(Tile(2, 0), pc.visibleTiles);

        bm.grid.CreateCellFromHexCoordAndAddToCellList(new HexCoordinates(0, 0, 2), Color.white);
        bm.grid.CreateCellFromHexCoordAndAddToCellList(new HexCoordinates(-1, 0, 2), Color.white);
        bm.grid.Refresh();
        pc.RefreshVisibleTiles();
        Assert.DoesNotContain(Tile(0, 0), pc.visibleTiles);
        Assert.Contains(Tile(-1, 0), pc.visibleTiles);
        Assert.Equal(bm.grid.map.cells.Count - pc.visibleTiles.Count, Veil().FoggedCount);

        MasterSettings.instance.internalSettings.visionOffset = 2;
        pc.RefreshVisibleTiles();
        Assert.Contains(Tile(0, 0), pc.visibleTiles);

        // Without fog every tile is seen, every unit shown, and the veil is gone.
        MasterSettings.instance.gameSettings.fogOfWar = false;
        pc.RefreshVisibleTiles();
        Assert.Equal(bm.grid.map.cells.Count, pc.visibleTiles.Count);
        Assert.True(bm.getBattleUnitManager(4).visible);
        Assert.Equal(0, Veil().FoggedCount);
    }

    [Fact]
    public void ACastsTilesAreHighlightedUntilTheTurnEnds()
    {
        BattleManager bm = Load(fog: false);
        Color move = new Color(1f, 1f, 1f, 0.5f);
        // The knight's dash passes (-1, 0), then (0, 0).
        TestWorld.FramesUntil(() => bm.castTiles != null && bm.castTiles.Highlights(Tile(0, 0), move));
        Assert.True(bm.castTiles.Highlights(Tile(-1, 0), move));
        int turns = 0;
        bm.sim.TurnEnded += next => turns++;
        TestWorld.FramesUntil(() => turns == 1);
        Assert.Equal(0, bm.castTiles.Count);

        // Painted at half intensity, a tile is half as opaque.
        TierOneAdjustment dash = bm.sim.latestMiniEventsPerUnit[1][0].tierOneAdjustments[1];
        AdjustmentPresenter.AddTileHighlights(dash, bm.castTiles, todaysTilesOnly: false, intensity: 0.5f);
        Assert.True(bm.castTiles.Highlights(Tile(-1, 0), new Color(1f, 1f, 1f, 0.25f)));
    }

    [Fact]
    public void APremoveShowsItsArrowAndDotsUntilItIsPlayed()
    {
        BattleManager bm = Load(fog: false);
        // The recorded dash, through the mini events that carry it.
        List<MiniEvent> dash = BattleSimulation.Load(BattleSimulation.RecordingPath()).turns[0].miniEvents;
        Assert.Equal(new[] { Tile(-2, 0), Tile(-1, 0), Tile(0, 0) }, PathArrow.MovePath(1, Tile(-2, 0), Tile(0, 0), dash));
        Assert.Equal(new[] { Tile(-2, 0), Tile(-1, 0) }, PathArrow.MovePath(1, Tile(-2, 0), Tile(-1, 0), dash));
        Assert.Null(PathArrow.MovePath(1, Tile(0, 0), new HexCoordinates(0, 0, 1), dash));

        // The wizard's heal on (0, 0) is shown once the wizard is next, until its turn plays it; it
        // moves no one, so it shows no ghost.
        // The handler only takes notes: an exception there would be the engine's to log.
        MasterSettings.instance.userSettings.showPreviewGhost = true;
        GameObject arrow = null, dots = null;
        bm.sim.TurnEnded += next =>
        {
            if (next != 2) return;
            arrow = GameObject.Find("TileVisuals/premove path 2");
            dots = GameObject.Find("TileVisuals/premove 2");
        };
        TestWorld.FramesUntil(() => arrow != null);
        Assert.Equal(new[] { Tile(-2, 1), Tile(0, 0) }, arrow.GetComponent<PathArrow>().path);
        Assert.Equal(Tile(0, 0), dots.GetComponent<PathDots>().to);
        Assert.Null(bm.battleUnitContainer.transform.Find("premove ghost 2"));
        TestWorld.FramesUntil(() => bm.battleData.turnCounter == 3);
        Assert.True(arrow == null && dots == null);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void APlannedMoveShowsTheUnitWhereItEndsWithShowPreviewGhost(bool on)
    {
        BattleManager bm = Load(fog: false, Unseen);
        MasterSettings.instance.userSettings.showPreviewGhost = on;
        // The wizard's dash to (-3, 1) is shown once the wizard is next, until its turn plays it.
        GameObject arrow = null;
        bm.sim.TurnEnded += next =>
        {
            if (next == 2) arrow = GameObject.Find("TileVisuals/premove path 2");
        };
        TestWorld.FramesUntil(() => arrow != null);
        GhostManager ghost = bm.battleUnitContainer.transform.Find("premove ghost 2")?.GetComponent<GhostManager>();
        Assert.Equal(on, ghost != null);
        if (on) Assert.Equal((GhostManager.Look.Plan, Tile(-3, 1)), (ghost.look, ghost.gridPosition));
        // It stands there while the next turn waits.
        TestWorld.Frames(5);
        if (on) Assert.Equal(HexCoordinates.ToWorldPosition(Tile(-3, 1)), ghost.transform.localPosition);
        TestWorld.FramesUntil(() => bm.battleData.turnCounter == 3);
        Assert.True(arrow == null && ghost == null);
    }

    [Fact]
    public void AQueuedUnitSeesNothingUntilItDeploys()
    {
        // The example's queued necromancer waits on a board tile none of the others sees.
        string shipped = File.ReadAllText(Path.Combine(TestWorld.Repo, "Settings", "Recordings", "ExampleBattle.xml"));
        BattleManager bm = Load(fog: true, shipped.Replace("<gridX>-9</gridX><gridZ>0</gridZ>", "<gridX>4</gridX><gridZ>-4</gridZ>"));
        bool deployed = false;
        bm.sim.UnitDeployed += (unitId, tile, facing) => deployed = true;
        TestWorld.FramesUntil(() =>
        {
            Assert.DoesNotContain(Tile(4, -4), PlayerController._instance.visibleTiles);
            return deployed;
        });
    }

    [Fact]
    public void TheCursorLiesOnTheTileUnderThePointer()
    {
        Load(fog: false);
        HexCoordinates tile = new HexCoordinates(1, -1);
        Input.mousePosition = Camera.main.WorldToScreenPoint(HexCoordinates.ToWorldPosition(tile));
        EngineLoop.Frame();
        Assert.Equal(HexCoordinates.ToWorldPosition(tile), GameObject.Find("CursorManager/TileCursor").transform.position);
        MeshFilter onGround = GameObject.Find("TileCursor (on ground)").GetComponent<MeshFilter>();
        Assert.True(onGround.GetComponent<MeshRenderer>().enabled);
        Assert.NotEmpty(onGround.sharedMesh.vertices);
    }
}
