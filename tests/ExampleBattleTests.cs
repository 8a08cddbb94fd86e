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
        foreach (BattleUnitSerializable unit in bm.battleData.battleUnits.Values)
        {
            GameObject view = GameObject.Find("Units/" + unit.unitId);
            Assert.NotNull(GameObject.Find("UIManager/UICanvas/AboveUnitPanels/" + unit.unitId));
            Color team = TeamsMeta.instance.teamMap[bm.battleData.GetTeamFromUnit(unit).teamType].color;
            Color shown = view.transform.Find("TeamIndicator").GetComponent<SpriteRenderer>().color;
            Assert.Equal((team.r, team.g, team.b), (shown.r, shown.g, shown.b));
        }

        // After each turn the list follows the order, and a little later every living unit stands
        // on its tile in the battle data (the last mover may still be arriving at the turn's end).
        // The handler only takes notes: an exception there would be the engine's to log.
        var lists = new List<(List<int> order, List<int> listed)>();
        var expected = new Dictionary<GameObject, Vector3>();
        int checkIn = -1, checks = 0;
        bm.sim.TurnEnded += next =>
        {
            var listed = new List<int>();
            foreach (Transform entry in GameObject.Find("UIManager/UICanvas/TurnListPanel").transform) listed.Add(int.Parse(entry.name));
            lists.Add((new List<int>(bm.battleData.unitTurnOrder), listed));
            expected.Clear();
            foreach (BattleUnitSerializable unit in bm.battleData.battleUnits.Values)
            {
                if (unit.health > 0) expected[bm.battleUnits[unit.unitId]] = HexCoordinates.ToWorldPosition(new HexCoordinates(unit.gridX, unit.gridZ));
            }
            checkIn = 10;
        };
        bool won = false;
        bm.sim.BattleWon += () => won = true;
        TestWorld.FramesUntil(() =>
        {
            if (checkIn-- == 0)
            {
                checks++;
                foreach (KeyValuePair<GameObject, Vector3> view in expected) Assert.Equal(view.Value, view.Key.transform.localPosition);
            }
            return won;
        });
        Assert.Equal(5, lists.Count);
        Assert.Equal(5, checks);
        foreach ((List<int> order, List<int> listed) in lists) Assert.Equal(order, listed);

        string log = DebugLog(bm);
        BattleSimulation.Recording recording = BattleSimulation.Load(BattleSimulation.RecordingPath());
        for (int turn = 0; turn < recording.turns.Count; turn++)
        {
            for (int i = 0; i < recording.turns[turn].miniEvents.Count; i++) Assert.Contains("animating mini Event " + i + " on turn " + (turn + 1) + Environment.NewLine, log);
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

        int turns = 0;
        bm.sim.TurnEnded += next => turns++;
        TestWorld.FramesUntil(() => turns == 1);
        Assert.Equal(new[] { "10" }, Names(mapObjects));
        Assert.False(bm.battleObjects.ContainsKey(99));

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

        // The last turn's dead unit is still in the turn order; the one before has left it.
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
}
