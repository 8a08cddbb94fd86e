// Stand-in for the battle rules authority, which the first commit does not hold. It plays a
// recorded battle: after a recorded countdown, each turn's adjustments are applied to the battle
// data and the turn is then played out on the simulation's clock, raising the events
// BattleManager presents; the next turn begins a turn's length later. A recorded turn may also
// deploy a queued unit, change another unit's premove, be corrected (rolled back and replayed)
// or end the round, which then begins again from the battle's start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

public class BattleSimulation
{
    // Where a rolled-back timeline resumes: the steps (milliseconds) it replays.
    public class RollbackResume
    {
        public BattleSimulation sim;
        public List<float> steps = new List<float>();
        public float animationElapsed;

        // Replays each step on the clock, between the caller's note of what exists before it and
        // its view's advance by the step.
        public void Seek(Action beforeStep, Action<float> afterStep)
        {
            foreach (float step in steps)
            {
                beforeStep();
                sim.Tick(step);
                animationElapsed += step;
                afterStep(step);
            }
        }
    }

    // A recorded battle: the battle at its start (units outside its turn order wait in the
    // deployment queue), the countdown before its first turn in milliseconds, and its turns in
    // order.
    public class Recording
    {
        public BattleSerializable battle = new BattleSerializable();
        public float countdown;
        public List<RecordedTurn> turns = new List<RecordedTurn>();
    }

    // One turn: the acting unit, the life it lost to the clock, its mini events and notices. It
    // may deploy a queued unit on deployTile facing deployFacing, set another unit's premove to
    // plan, be corrected by the server once played, and end the round, which then begins again.
    public class RecordedTurn
    {
        public int unitId;
        public float timeDamage;
        public List<MiniEvent> miniEvents = new List<MiniEvent>();
        public List<BattleNotice> notices = new List<BattleNotice>();
        public int deployUnitId;
        public HexCoordinates deployTile;
        public DirectionUtility.sideHexagonDirections deployFacing;
        public int planUnitId;
        public BattleUnitSerializable.UnitAction plan;
        public bool corrected;
        public bool restart;
    }

    public event Action<float> ClockAdvanced;
    public event Action TurnTimeUp;
    public event Action StateLoaded;
    public event Action BattleRestarting;
    public event Action ScoresChanged;
    public event Action CountdownStarting;
    public event Action<BattleUnitSerializable, float> TimeDamageDealt;
    public event Action<int> ActionExecuted;
    public event Action<int> TurnEnded;
    public event Action BattleWon;
    public event Action BattleEnding;
    public event Action<int, HexCoordinates, DirectionUtility.sideHexagonDirections> UnitDeployed;
    public event Action<int> PremoveChanged;
    public event Action<int> GhostMoved;
    public event Action<bool> RolledBack;
    public event Action<RollbackResume> CaughtUp;

    public BattleSerializable battleData;
    // The battle as it stood at each turn counter: before a turn under its counter, after it under
    // the next one.
    public Dictionary<int, BattleSerializable> gameStates = new Dictionary<int, BattleSerializable>();
    // Per player id.
    public Dictionary<int, ScoreEntry> scores = new Dictionary<int, ScoreEntry>();
    // Per unit, the mini events of its latest turn.
    public Dictionary<int, List<MiniEvent>> latestMiniEventsPerUnit = new Dictionary<int, List<MiniEvent>>();
    public List<Tuple<int, BattleConstants.BATTLE_EVENTS, object>> pastEvents = new List<Tuple<int, BattleConstants.BATTLE_EVENTS, object>>();
    public BattleLogs log;
    public IBattleNetPeer netPeer;
    public bool isNetworkedClient;
    // A recording is never fast-forwarded.
    public bool fastForwarding;
    // The counter the last turn with an action ended on.
    public int lastActingTurn = -1;
    // A turn's clock, in milliseconds: moveTimer counts up to minimumMoveTimerMax while
    // minimumMoveTimer counts down to 0.
    public float minimumMoveTimerMax;
    public float minimumMoveTimer;
    public float moveTimer;
    // The life the acting unit lost to the clock this turn.
    public float timeDamageTaken;

    readonly List<RecordedTurn> turns;
    readonly float countdown;
    // The battle as it started, which a restarted round begins from.
    BattleSerializable start;
    int nextTurn;
    // Milliseconds before the next turn begins: the countdown, then a turn's length between turns.
    float untilNextTurn;
    // The server's correction of the turn just played is due before the next turn begins.
    bool correctionDue;
    // A corrected turn is being solved and replayed again.
    bool replaying;
    int actingUnit = -1;
    List<BattleNotice> lastTurnNotices = new List<BattleNotice>();
    bool turnRunning;
    bool over;

    // Plays the given battle, which has no recorded turns, or else the recording InternalSettings
    // names. The map is not needed: the recording's moves are already solved.
    public BattleSimulation(BattleSerializable battle, GameSettings gameSettings, HexCellDataList map, SimulationSettings settings, BattleLogs log)
    {
        this.log = log;
        minimumMoveTimerMax = settings.minimumTurnLength * 5f / gameSettings.gameSpeed;
        Recording recording = battle != null ? new Recording { battle = battle } : Load(RecordingPath());
        battleData = recording.battle;
        turns = recording.turns;
        countdown = recording.countdown;
        foreach (BattleTeamSerializable team in battleData.battleTeams)
            foreach (BattlePlayerSerializable player in team.battlePlayers) scores[player.playerId] = new ScoreEntry();
    }

    // The recording: gameEventLoaderDir (under the settings folder unless absolute) / trGameName.xml.
    public static string RecordingPath()
    {
        InternalSettings settings = MasterSettings.instance.internalSettings;
        return Path.Combine(DirectoryConstants.PUBLIC_SETTINGS_FULL_PATH, settings.gameEventLoaderDir, settings.trGameName + ".xml");
    }

    public static Recording Load(string path)
    {
        Recording recording;
        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            recording = (Recording)new XmlSerializer(typeof(Recording)).Deserialize(stream);
        recording.battle.RefreshMaps();
        foreach (RecordedTurn turn in recording.turns)
            foreach (MiniEvent miniEvent in turn.miniEvents) miniEvent.RefreshMaps();
        return recording;
    }

    // A countdown is a phase before the battle; the first turn begins once it has run.
    public void StartBattle()
    {
        battleData.levelPhase = BattleSerializable.LevelPhaseType.WAITING_ON_PLAYER;
        start = gameStates[battleData.turnCounter] = Copy(battleData);
        untilNextTurn = countdown;
        if (countdown > 0) battleData.levelPhase = BattleSerializable.LevelPhaseType.PRE_BATTLE;
        StateLoaded?.Invoke();
        if (countdown > 0) CountdownStarting?.Invoke();
    }

    // Advances the clock. A turn begins once the countdown or the wait after the last turn has
    // run, so that the unit up is seen with its premove first; a correction of the last turn
    // comes at that moment instead, and the wait begins again.
    public void Tick(float milliseconds)
    {
        if (over) return;
        if (!turnRunning)
        {
            untilNextTurn -= milliseconds;
            if (untilNextTurn > 0) return;
            if (correctionDue)
            {
                Correct(turns[nextTurn - 1], milliseconds);
                return;
            }
            if (nextTurn >= turns.Count) return;
            // Any countdown is over.
            battleData.levelPhase = BattleSerializable.LevelPhaseType.WAITING_ON_PLAYER;
            BeginTurn(turns[nextTurn++]);
        }
        float previousMinimumMoveTimer = minimumMoveTimer;
        moveTimer = Math.Min(minimumMoveTimerMax, moveTimer + milliseconds);
        minimumMoveTimer = Math.Max(0f, minimumMoveTimer - milliseconds);
        ClockAdvanced?.Invoke(previousMinimumMoveTimer);
        if (minimumMoveTimer > 0) return;
        RecordedTurn played = turns[nextTurn - 1];
        EndTurn();
        if (over || replaying) return;
        correctionDue = played.corrected;
        if (played.restart) Restart();
    }

    public List<MiniEvent> GetLastTurnMiniEvents()
    {
        return latestMiniEventsPerUnit.TryGetValue(actingUnit, out List<MiniEvent> miniEvents) ? miniEvents : new List<MiniEvent>();
    }

    public List<BattleNotice> GetLastTurnNotices()
    {
        return lastTurnNotices;
    }

    // A recording hides nothing, so a unit is shown as it is.
    public BattleUnitSerializable ShownUnit(int unitId)
    {
        battleData.battleUnits.TryGetValue(unitId, out BattleUnitSerializable unit);
        return unit;
    }

    public void AddToPastEvents(int unitId, BattleConstants.BATTLE_EVENTS battleEvent, object detail)
    {
        pastEvents.Add(Tuple.Create(unitId, battleEvent, detail));
        log?.eventLog?.Log("turn " + battleData.turnCounter + ": " + battleEvent + " of unit " + unitId);
    }

    // The turn is solved at once, its states before and after kept; its clock then plays it out.
    void BeginTurn(RecordedTurn turn)
    {
        actingUnit = turn.unitId;
        log?.eventLog?.Log("turn " + battleData.turnCounter + ": unit " + turn.unitId + " acts");
        gameStates[battleData.turnCounter] = Copy(battleData);
        BattleUnitSerializable unit = battleData.battleUnits[turn.unitId];
        // The turn plays the action planned for it, which is then used up.
        if (unit.premove != null)
        {
            unit.premove = null;
            PremoveChanged?.Invoke(turn.unitId);
        }
        timeDamageTaken = turn.timeDamage;
        if (timeDamageTaken > 0)
        {
            unit.health -= timeDamageTaken;
            TimeDamageDealt?.Invoke(unit, timeDamageTaken);
        }
        foreach (MiniEvent miniEvent in turn.miniEvents) Apply(miniEvent);
        // A queued unit deployed by the turn stands on its tile and joins the turn order.
        if (turn.deployTile != null)
        {
            BattleUnitSerializable deployed = battleData.battleUnits[turn.deployUnitId];
            deployed.gridX = turn.deployTile.X;
            deployed.gridZ = turn.deployTile.Z;
            deployed.hexDirection = turn.deployFacing;
            battleData.unitTurnOrder.Add(turn.deployUnitId);
            UnitDeployed?.Invoke(turn.deployUnitId, turn.deployTile, turn.deployFacing);
        }
        if (turn.plan != null)
        {
            battleData.battleUnits[turn.planUnitId].premove = turn.plan;
            GhostMoved?.Invoke(turn.planUnitId);
        }
        latestMiniEventsPerUnit[turn.unitId] = turn.miniEvents;
        lastTurnNotices = turn.notices;
        battleData.turnCounter++;
        lastActingTurn = battleData.turnCounter;
        gameStates[lastActingTurn] = Copy(battleData);
        moveTimer = 0;
        minimumMoveTimer = minimumMoveTimerMax;
        turnRunning = true;
    }

    // The clock ran out: the battle ends when at most one team has a unit alive; otherwise the
    // acting unit goes to the back of the turn order, the dead go behind the living, and the next
    // unit is up. The dead stay in the order, as the views lay a body for each unit in it.
    void EndTurn()
    {
        turnRunning = false;
        untilNextTurn = minimumMoveTimerMax;
        var teamsAlive = new HashSet<BattleTeamSerializable>();
        foreach (BattleUnitSerializable unit in battleData.battleUnits.Values)
            if (unit.health > 0) teamsAlive.Add(battleData.GetTeamFromUnit(unit));
        if (teamsAlive.Count <= 1)
        {
            over = true;
            BattleEnding?.Invoke();
            ScoresChanged?.Invoke();
            BattleWon?.Invoke();
            return;
        }
        TurnTimeUp?.Invoke();
        ScoresChanged?.Invoke();
        ActionExecuted?.Invoke(actingUnit);
        List<int> order = battleData.unitTurnOrder;
        order.Remove(actingUnit);
        order.Add(actingUnit);
        List<int> dead = order.FindAll(id => battleData.battleUnits[id].health <= 0);
        order.RemoveAll(dead.Contains);
        order.AddRange(dead);
        TurnEnded?.Invoke(order[0]);
    }

    // The server corrected the turn played last: the battle goes back to the state before it,
    // solves the turn again (the same, as the recording holds one solve) and replays its clock
    // in ticks of the given length through the resume it hands on.
    void Correct(RecordedTurn turn, float tick)
    {
        correctionDue = false;
        Restore(gameStates[battleData.turnCounter - 1]);
        RolledBack?.Invoke(false);
        replaying = true;
        BeginTurn(turn);
        var resume = new RollbackResume { sim = this };
        for (float left = minimumMoveTimerMax; left > 0; left -= tick) resume.steps.Add(tick);
        CaughtUp?.Invoke(resume);
        replaying = false;
    }

    // The round begins again from the battle's start; the recording's next turns are its own.
    void Restart()
    {
        Restore(start);
        BattleRestarting?.Invoke();
        StateLoaded?.Invoke();
    }

    // Puts a copy of a kept state into battleData, the very object the view holds.
    void Restore(BattleSerializable state)
    {
        BattleSerializable copy = Copy(state);
        foreach (FieldInfo field in typeof(BattleSerializable).GetFields()) field.SetValue(battleData, field.GetValue(copy));
    }

    // Applies a mini event's own effects to the battle data.
    void Apply(MiniEvent miniEvent)
    {
        foreach (KeyValuePair<int, TierOneAdjustment> entry in miniEvent.tierOneAdjustments)
        {
            EntitySerializable entity = Entity(entry.Key);
            TierOneAdjustment adjustment = entry.Value;
            Move(entity, adjustment);
            BattleUnitSerializable user = entity as BattleUnitSerializable;
            if (adjustment is AbilityAdjustment used && user != null)
            {
                AbilityInstance ability = user.Ability(used.abilityType);
                if (ability != null)
                {
                    user.lastAnimation = ability.animationType;
                    ability.animateMe = true;
                }
            }
            foreach (Tuple<HexCoordinates, AbilityObjectSerializable> made in adjustment.newObjects)
            {
                AbilityObjectSerializable obj = made.Item2;
                obj.parent = user;
                if (user != null) user.mapObjects.Add(obj.entityId);
                battleData.battleObjects[obj.entityId] = obj;
            }
            if (adjustment is DissipateAdjustment && entity is AbilityObjectSerializable gone)
            {
                battleData.battleObjects.Remove(gone.entityId);
                battleData.removedObjects[gone.entityId] = gone;
                if (gone.parent != null) gone.parent.mapObjects.Remove(gone.entityId);
            }
        }
        foreach (KeyValuePair<int, List<TierTwoAdjustment>> entry in miniEvent.tierTwoAdjustments)
            foreach (TierTwoAdjustment adjustment in entry.Value)
            {
                BattleUnitSerializable unit = Entity(entry.Key) as BattleUnitSerializable;
                if (adjustment is DamageAdjustment hit)
                {
                    unit.health -= hit.damage;
                    Score(hit, entry.Key);
                }
                if (adjustment is EffectAdjustment landed)
                {
                    landed.parent = Entity(entry.Key);
                    if (unit != null) unit.effects.Add(landed.effect);
                }
            }
        foreach (KeyValuePair<int, TierThreeAdjustment> entry in miniEvent.tierThreeAdjustments)
            if (entry.Value is DeathAdjustment)
            {
                BattleUnitSerializable dead = battleData.battleUnits[entry.Key];
                dead.health = Math.Min(dead.health, 0f);
            }
    }

    EntitySerializable Entity(int entityId)
    {
        if (battleData.battleUnits.TryGetValue(entityId, out BattleUnitSerializable unit)) return unit;
        battleData.battleObjects.TryGetValue(entityId, out AbilityObjectSerializable obj);
        return obj;
    }

    static void Move(EntitySerializable entity, TierOneAdjustment adjustment)
    {
        TileAdjustment tile = adjustment.tileAdjustment;
        HexCoordinates from = new HexCoordinates(entity.gridX, entity.gridZ);
        HexCoordinates to = tile.moveType == MoveType.NONE ? from
            : (tile.moveType == MoveType.FORCE_MOVE ? tile.force : tile.actualMovement).newHexCoordinates(from);
        entity.gridX = to.X;
        entity.gridZ = to.Z;
        if (adjustment.tileFacing != null && entity is BattleUnitSerializable unit) unit.hexDirection = adjustment.tileFacing.Value;
    }

    // A hit counts as dealt for the attacker's player and taken for the defender's; heals and hits
    // without an attacker do not count, nor does a corrected turn's hit again when it is replayed.
    void Score(DamageAdjustment hit, int defenderId)
    {
        if (hit.IsHealing() || hit.attackerId < 0 || replaying) return;
        var key = new DamageBreakdownKey { attackerId = hit.attackerId, defenderId = defenderId, damageOrigin = hit.origin };
        ScoreEntry.Add(scores[PlayerOf(hit.attackerId)].damageHistory, key, hit.damage);
        ScoreEntry.Add(scores[PlayerOf(defenderId)].damageTakenHistory, key, hit.damage);
    }

    int PlayerOf(int unitId)
    {
        foreach (BattleTeamSerializable team in battleData.battleTeams)
            foreach (BattlePlayerSerializable player in team.battlePlayers)
                if (player.units.Exists(u => u.unitId == unitId)) return player.playerId;
        return -1;
    }

    // A deep copy, through the serialized form.
    static BattleSerializable Copy(BattleSerializable battle)
    {
        battle.battleObjectList = new List<AbilityObjectSerializable>(battle.battleObjects.Values);
        battle.removedObjectList = new List<AbilityObjectSerializable>(battle.removedObjects.Values);
        var serializer = new XmlSerializer(typeof(BattleSerializable));
        var writer = new StringWriter();
        serializer.Serialize(writer, battle);
        var copy = (BattleSerializable)serializer.Deserialize(new StringReader(writer.ToString()));
        copy.RefreshMaps();
        return copy;
    }
}
