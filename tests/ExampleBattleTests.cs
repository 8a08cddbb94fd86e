using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The example battle, played through its scene.</summary>
public class ExampleBattleTests
{
    static BattleManager Load()
    {
        TestWorld.Fresh();
        TestWorld.Load("ExampleBattle");
        return BattleManager._instance;
    }

    static string DebugLog(BattleManager bm)
    {
        return File.ReadAllText(Path.Combine(DirectoryConstants.GAMES_LOG_PATH, bm.gameName, "debug.log"));
    }

    [Fact]
    public void PlaysTheRecordingFromStartToEnd()
    {
        // The engine logs a script's exception and goes on, so the errors are watched here.
        var errors = new StringWriter();
        TextWriter console = Console.Error;
        Console.SetError(errors);
        try
        {
            PlaysTheRecording();
        }
        finally
        {
            Console.SetError(console);
        }
        Assert.Equal("", errors.ToString());
    }

    static void PlaysTheRecording()
    {
        BattleManager bm = Load();
        BattleSimulation.Recording recording = BattleSimulation.Load(BattleSimulation.RecordingPath());
        // The queued necromancer (5) waits off the board, out of the turn order, until it deploys.
        foreach (BattleUnitSerializable unit in bm.battleData.battleUnits.Values)
        {
            GameObject view = bm.battleUnits[unit.unitId];
            Assert.Equal(unit.unitId != 5, view.activeSelf && GameObject.Find("UIManager/UICanvas/AboveUnitPanels/" + unit.unitId) != null);
            Color team = TeamsMeta.instance.teamMap[bm.battleData.GetTeamFromUnit(unit).teamType].color;
            Color shown = view.transform.Find("TeamIndicator").GetComponent<SpriteRenderer>().color;
            Assert.Equal((team.r, team.g, team.b), (shown.r, shown.g, shown.b));
        }

        // The countdown runs before the first turn. After each turn the list follows the order,
        // and a little later every living unit in it stands on its tile in the battle data (the
        // last mover may still be arriving at the turn's end), also after the round restarts.
        // The wizard's changed plan shows from the archer's turn until the wizard plays it, while
        // it is next too. The handlers only take notes: an exception there would be the engine's
        // to log.
        Assert.Equal(BattleSerializable.LevelPhaseType.PRE_BATTLE, bm.battleData.levelPhase);
        ulong firstTick = 0;
        bm.sim.ClockAdvanced += previous => firstTick = firstTick > 0 ? firstTick : bm.frame;
        var lists = new List<(List<int> order, List<int> listed)>();
        var plans = new List<HexCoordinates>();
        bool planned = false;
        bm.sim.GhostMoved += unitId => planned = unitId == 2;
        int checkIn = -1, checks = 0, restarts = 0;
        var restarted = new List<(int, int, int)>();
        bm.sim.BattleRestarting += () => restarts++;
        bm.sim.StateLoaded += () => restarted.Add((restarts, bm.battleData.battleUnits[1].gridX, bm.battleData.battleUnits[1].gridZ));
        bm.sim.TurnEnded += next =>
        {
            var listed = new List<int>();
            foreach (Transform entry in GameObject.Find("UIManager/UICanvas/TurnListPanel").transform) listed.Add(int.Parse(entry.name));
            lists.Add((bm.battleData.unitTurnOrder.FindAll(id => bm.battleData.battleUnits[id].health > 0), listed));
            checkIn = 10;
        };
        bool won = false;
        bm.sim.BattleWon += () => won = true;
        TestWorld.FramesUntil(() =>
        {
            if (checkIn-- == 0)
            {
                checks++;
                if (planned) plans.Add(GameObject.Find("TileVisuals/premove 2")?.GetComponent<PathDots>().to);
                foreach (int unitId in bm.battleData.unitTurnOrder)
                {
                    BattleUnitSerializable unit = bm.battleData.battleUnits[unitId];
                    if (unit.health > 0) Assert.Equal(HexCoordinates.ToWorldPosition(new HexCoordinates(unit.gridX, unit.gridZ)), bm.battleUnits[unitId].transform.localPosition);
                }
            }
            return won;
        });
        Assert.True(firstTick * 20 >= recording.countdown);
        // The corrected turn ends twice: once played, once replayed.
        Assert.Equal(7, lists.Count);
        Assert.Equal(7, checks);
        Assert.Equal(new[] { (1, -2, 0) }, restarted);
        foreach ((List<int> order, List<int> listed) in lists) Assert.Equal(order, listed);
        Assert.Equal(new[] { new HexCoordinates(3, -1), new HexCoordinates(3, -1), new HexCoordinates(3, -1) }, plans);
        Assert.Null(GameObject.Find("TileVisuals/premove 2"));

        // The last turn deploys the necromancer on its tile, facing as recorded, into the list.
        BattleUnitManager necromancer = bm.getBattleUnitManager(5);
        Assert.True(necromancer.gameObject.activeSelf);
        Assert.Equal(HexCoordinates.ToWorldPosition(new HexCoordinates(-3, 1)), necromancer.transform.localPosition);
        Assert.Equal(DirectionUtility.sideHexagonDirections.NE, necromancer.hexDirection);
        Assert.NotNull(GameObject.Find("UIManager/UICanvas/TurnListPanel/5"));

        // The turn counter begins again with the restarted round.
        string log = DebugLog(bm);
        int turn = 1;
        foreach (BattleSimulation.RecordedTurn played in recording.turns)
        {
            for (int i = 0; i < played.miniEvents.Count; i++) Assert.Contains("animating mini Event " + i + " on turn " + turn + Environment.NewLine, log);
            turn = played.restart ? 1 : turn + 1;
        }
        Assert.Contains("killing unit 3 ", log);
        Assert.Contains("killing unit 4 ", log);

        TestWorld.Frames(60);
        Assert.Equal(log, DebugLog(bm));
    }

    [Fact]
    public void StaleMapObjectsAreDroppedAfterATurn()
    {
        BattleManager bm = Load();
        TestWorld.FramesUntil(() => GameObject.Find("MapObjects/10") != null);
        Transform mapObjects = GameObject.Find("MapObjects").transform;
        new GameObject("orphan").transform.SetParent(mapObjects);
        GameObject gone = new GameObject("99");
        gone.transform.SetParent(mapObjects);
        gone.AddComponent<AbilityObjectManager>().battleEntity = new AbilityObjectSerializable { entityId = 99 };
        bm.battleObjects.Add(99, gone);

        // Noted as the turn ends, before its correction rebuilds the view.
        List<string> left = null;
        bool fake = true;
        bm.sim.TurnEnded += next =>
        {
            if (left != null) return;
            left = Names(mapObjects);
            fake = bm.battleObjects.ContainsKey(99);
        };
        TestWorld.FramesUntil(() => left != null);
        Assert.Equal(new[] { "10" }, left);
        Assert.False(fake);

        // The trap dissipates in the last turn.
        bool won = false;
        bm.sim.BattleWon += () => won = true;
        TestWorld.FramesUntil(() => won);
        Assert.Empty(Names(mapObjects));
    }

    static List<string> Names(Transform parent)
    {
        var names = new List<string>();
        foreach (Transform child in parent) names.Add(child.name);
        return names;
    }

    [Fact]
    public void DeadUnitsLieOnTheirBodyTilesAfterARebuild()
    {
        BattleManager bm = Load();
        bool won = false;
        bm.sim.BattleWon += () => won = true;
        TestWorld.FramesUntil(() => won);

        // Both dead units are still in the turn order.
        bm.sim.StartBattle();
        TestWorld.Frames(1);
        foreach (int dead in new[] { 3, 4 })
        {
            Assert.Equal(HexCoordinates.ToWorldPosition(bm.battleData.battleUnits[dead].BodyTile()), bm.battleUnits[dead].transform.localPosition);
        }
        Assert.True(bm.battleUnits[4].activeSelf);
        Assert.False(bm.battleUnits[4].transform.Find("TeamIndicator").gameObject.activeSelf);
        Assert.Null(GameObject.Find("UIManager/UICanvas/AboveUnitPanels/4"));
    }

    [Fact]
    public void TheTurnChimesOnlyForTheLocalPlayersLivingUnitWithoutAPremove()
    {
        BattleManager bm = Load();
        TestWorld.FramesUntil(() => GameObject.Find("SoundPlayer") != null);
        AudioSource sound = GameObject.Find("SoundPlayer").GetComponent<AudioSource>();
        Assert.Equal("turn", sound.lastPlayed.name);
        int chimes = sound.playCount;

        // Each case on a turn of its own; frames of no time leave the battle's clock where it is.
        BattleSerializable battle = bm.battleData;
        void Chimes(int first, bool expected)
        {
            battle.turnCounter++;
            battle.unitTurnOrder.Remove(first);
            battle.unitTurnOrder.Insert(0, first);
            EngineLoop.Frame(0f);
            Assert.Equal(expected ? chimes + 1 : chimes, sound.playCount);
            chimes = sound.playCount;
        }
        Chimes(2, false); // the local player's, with a premove
        Chimes(3, false); // the rival's
        battle.battleUnits[1].health = 0;
        Chimes(1, false); // the local player's, dead
        battle.battleUnits[1].health = 1;
        Chimes(1, true);
    }

    [Fact]
    public void ARebuildAfterACorrectionMakesNoSecondGhostOrObject()
    {
        BattleManager bm = Load();
        // The knight's killing strike is corrected, with the archer's trap on the board.
        bool caughtUp = false;
        bm.sim.CaughtUp += resume => caughtUp = true;
        TestWorld.FramesUntil(() => caughtUp);
        TestWorld.Frames(1);
        Assert.Single(Array.FindAll(bm.battleUnitContainer.GetComponentsInChildren<GhostManager>(), ghost => ghost.name == "ghost 3"));
        Assert.Equal(new[] { "10" }, Names(GameObject.Find("MapObjects").transform));
        Assert.Single(bm.battleObjects);

        // The wizard's shot, which now only wounds the archer, is corrected instead: the thief,
        // dead the turn before, lies on its body tile with one ghost and is not listed.
        string shipped = File.ReadAllText(Path.Combine(TestWorld.Repo, "Settings", "Recordings", "ExampleBattle.xml"));
        bm = BattleFogAndPreviewTests.Load(false, shipped.Replace("<corrected>true</corrected>", "").Replace("<damage>22</damage>", "<damage>2</damage>")
            .Replace("<Adjustment xsi:type=\"DeathAdjustment\"><entityId>4</entityId></Adjustment>", "")
            .Replace("<deployUnitId>", "<corrected>true</corrected><deployUnitId>"));
        caughtUp = false;
        bm.sim.CaughtUp += resume => caughtUp = true;
        TestWorld.FramesUntil(() => caughtUp);
        TestWorld.Frames(1);
        Assert.True(bm.battleUnits[3].activeSelf);
        Assert.Equal(HexCoordinates.ToWorldPosition(bm.battleData.battleUnits[3].BodyTile()), bm.battleUnits[3].transform.localPosition);
        Assert.Single(Array.FindAll(bm.battleUnitContainer.GetComponentsInChildren<GhostManager>(), ghost => ghost.name == "ghost 3"));
        Assert.Null(GameObject.Find("UIManager/UICanvas/TurnListPanel/3"));
        Assert.NotNull(GameObject.Find("UIManager/UICanvas/TurnListPanel/4"));
    }

    [Fact]
    public void AQueuedUnitIsNeitherShownNorAdvancedBeforeItDeploys()
    {
        BattleManager bm = Load();
        // The correction rebuilds the view and replays the turn's clock while the necromancer
        // waits; a move left pending on its view must not run.
        bool rolledBack = false, moved = false, caughtUp = false;
        bm.sim.RolledBack += fastForward => rolledBack = true;
        bm.sim.ClockAdvanced += previous =>
        {
            if (!rolledBack || moved) return;
            bm.getBattleUnitManager(5).translator.SetUpLinearMove(new HexCoordinates(-3, 1), 0, 10);
            moved = true;
        };
        bm.sim.CaughtUp += resume => caughtUp = true;
        TestWorld.FramesUntil(() => caughtUp);
        GameObject necromancer = bm.battleUnits[5];
        Assert.False(necromancer.activeSelf);
        Assert.Equal(HexCoordinates.ToWorldPosition(new HexCoordinates(-9, 0)), necromancer.transform.localPosition);
        Assert.Null(GameObject.Find("UIManager/UICanvas/TurnListPanel/5"));
    }
}
