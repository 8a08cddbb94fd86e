using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//manages an instance of a battle
//saves the battleState used for this battle and visualizeds it
public class BattleManager : MonoBehaviour, IBattleComponent {

    public static BattleManager _instance;

    public readonly GhostPresenter ghosts = new GhostPresenter();

    //data
    [NonSerialized]
    private SaltGameClientHelper _networkClient;
    public bool isNetworkedClient = false;
    public SaltGameClientHelper networkClient {
      get => _networkClient;
      set {
        _networkClient = value;
        // Keeps an existing simulation's peer in step. A simulation made later reads the peer in
        // EnsureSimulation, so either order works.
        if (sim != null) sim.netPeer = NetPeer();
      }
    }
    IBattleNetPeer NetPeer() => networkClient != null ? networkClient.peer : null;
    public LocalBots bots;
    public BattleSimulation sim;
    public BattleLogs logs;

    //visual
    public ulong frame;

    public Dictionary<int, GameObject> battleUnits;
    public Dictionary<int, GameObject> battleObjects;
    public Dictionary<int, BattlePlayerSerializable> battlePlayers;
    public BattleSerializable battleData;

    public GameObject linePrefab;
    public HexGrid grid;
    public GameObject ghostPrefab;
    public GameObject battleUnitPrefab;
    public GameObject battleObjectPrefab;
    public GameObject battleUnitContainer;


    public GameObject combatNumberPrefab;
    public GameObject abilityCombatNumberContainer;
    public GameObject timeDamageCombatNumberContainer;
    public GameObject turnListContainer;
    public GameObject playerTurnEntryPrefab;
    private TurnListView turnList;
    public GameObject aboveUnitPanelsContainer;
    public GameObject aboveUnitPrefab;
    public GameObject effectsManagerPrefab;
    public GameObject effectsManagerContainer;

    private PanelUIThing tooltipPanel;
    private Tooltip tooltipDisplay;

    public List<GameObject> combatNumbers;
    public List<CombatNumber> futureCombatNumbers;


    public MasterSettings ms;
    public TileHighlights castTiles;
    public EventLog eventLog = null;
    public EventLog debugLog = null;
    public EventLog networkingLog = null;
    public string gameName;
    public string gamesFolderGameName;

    public void Awake() {
        // Only the first instance stays as _instance. Any later one destroys its own object.
        if (_instance != null && _instance != this){
            Destroy(gameObject);
        } else {
            _instance = this;
        }
        battleUnits = new Dictionary<int, GameObject>();
        battleObjects = new Dictionary<int, GameObject>();
        futureCombatNumbers = new List<CombatNumber>();
        battlePlayers = new Dictionary<int,BattlePlayerSerializable>();
        combatNumbers = new List<GameObject>();
        battleUnitPrefab = Resources.Load("Prefab/BattleUnit3D") as GameObject;
        battleObjectPrefab = Resources.Load("Prefab/AbilityObject") as GameObject;
        effectsManagerPrefab = Resources.Load("Prefab/EffectsManager") as GameObject;
        ghostPrefab = Resources.Load("Prefab/Ghost3D") as GameObject;
        playerTurnEntryPrefab = Resources.Load("Prefab/PlayerTurnEntry") as GameObject;
        aboveUnitPrefab = Resources.Load("Prefab/AboveUnitCanvas") as GameObject;
        combatNumberPrefab = Resources.Load("Prefab/CombatNumberCanvas") as GameObject;
        abilityCombatNumberContainer = GameObject.Find("UIManager/UICanvas/CombatNumbers/Ability");
        timeDamageCombatNumberContainer = GameObject.Find("UIManager/UICanvas/CombatNumbers/TimeDamage");
        linePrefab = Resources.Load("Prefab/LineObject") as GameObject;
        scoreboardManager = GameObject.Find("UIManager/UICanvas/Scoreboard").GetComponent<ScoreboardManager>();

        effectsManagerContainer = GameObject.Find("Effects");//effects is special due to being guaranteed there by being on the pre-built units
        battleUnitContainer = GameObject.Find("Units");
        this.turnListContainer = GameObject.Find("UIManager/UICanvas/TurnListPanel");
        // Only the kept instance sets up the turn list and the turn timer.
        if (this.turnListContainer != null && _instance == this) {
            this.turnList = this.turnListContainer.GetComponent<TurnListView>();
            if (this.turnList == null) this.turnList = this.turnListContainer.AddComponent<TurnListView>();
            this.turnList.Init(this);
            //the player's turn timer must track the held turn list - the
            //smallest-ring Display pick overlaps it otherwise
            var passPanel = this.turnListContainer.transform.parent.gameObject;
            if (passPanel.GetComponent<TurnTimerView>() == null)
                passPanel.AddComponent<TurnTimerView>().Init(this);
        }
        aboveUnitPanelsContainer = GameObject.Find("UIManager/UICanvas/AboveUnitPanels");

        testRunnerObj = GameObject.Find("TestRunner");
        if (testRunnerObj != null)
        {
            testRunner = testRunnerObj.GetComponent<TestRunner>();
        }

        Application.targetFrameRate = 60; //client runs at 60, vm runs at 30

        lastMiniEventPos = -1;
        miniEventPos = -1;
    }

    public void PreInit() {
        this.grid = GameObject.Find("Hex Grid").GetComponent<HexGrid>();
        this.tooltipPanel = GameObject.Find("UIManager/UICanvas/Tooltip Panel/Tooltip").GetComponent<PanelUIThing>();
        this.tooltipDisplay = tooltipPanel.GetComponent<Tooltip>();
        this.ms = MasterSettings.instance;
        MakeDebugFoldersAndFiles();
        AbilityPresenter.ForgetAllPreviews(); //tooltip preview trackers reset with the view layer
        this.PreloadArt();
        BattleSounds.Preload(ms.gameSettings); //decode the round's SFX up front so nothing hitches between turns
    }

    //load and decompile each abillitiy and particle asset on init to prevent stalling
    //in the middle of battle
    void PreloadArt() {
        foreach (AbilityMeta abilityMeta in ms.gameSettings.abilitiesMeta.abilityMap.Values) {
            MetaVisuals.Model(abilityMeta);
            MetaVisuals.Particle(abilityMeta);
            MetaVisuals.ParticleDissipate(abilityMeta);

            String particlePath = abilityMeta.Get("cloudParticlePath") as string;
            if (particlePath != null) MetaVisuals.Prefab(particlePath);
        }
        foreach (EffectMeta em in ms.gameSettings.effectsMeta.effectMap.Values) {
            MetaVisuals.AdjustmentParticle(em);
        }
    }

    public void Update() {
        float frameMs = Time.unscaledDeltaTime * 1000.0f;
        if (frameMs > SLOW_FRAME_MILLISECONDS && sim != null && debugLog != null)
            debugLog.Log("slow frame: " + frameMs.ToString("F0") + " ms on turn " + battleData.turnCounter + " (" + battleData.levelPhase + ")");
        if (sim != null) {
            ghosts.Refresh(this);
            ChimeIfWaitingOnPlayer();
        }
    }

    //the round-start chime - the match audibly starts when the
    //player's first turn is theirs, not only on the first swing
    void ChimeIfWaitingOnPlayer() {
        // Chimes at most once per turn counter. It needs the first unit in the turn order to
        // belong to the local player, be alive and have no premove.
        if (PlayerController._instance == null || sim.fastForwarding || battleData.levelPhase != BattleSerializable.LevelPhaseType.WAITING_ON_PLAYER || battleData.unitTurnOrder.Count == 0 || waitingChimedTurn == battleData.turnCounter) return;
        if (!battleData.battleUnits.TryGetValue(battleData.unitTurnOrder[0], out var unit) || unit.health <= 0f || unit.premove != null || CombatNumberRelevance(unit.unitId, -1) != CombatNumber.Relevance.MINE) return;
        waitingChimedTurn = battleData.turnCounter;
        SoundPlayer.Play("ui/turn", 1.0f, 1.0f);
    }

    /// <summary>
    /// -1 never equals a turn counter of zero or more, so the first turn can chime.
    /// </summary>
    private int waitingChimedTurn = -1;

    public void MakeDebugFoldersAndFiles() {
        gameName = ms.gameSettings.gameName;
        gamesFolderGameName = DirectoryConstants.GAMES_LOG_PATH + Path.DirectorySeparatorChar + gameName;
        logs = BattleLogs.Create(
            DirectoryConstants.GAMES_LOG_PATH,
            gameName,
            ms.userSettings.debugLogEnabled,
            ms.userSettings.eventLogEnabled,
            ms.userSettings.networkingLogEnabled,
            surviving: true); // the in-game Diagnostic Log opens this IMMEDIATELY (not the two-tap-delayed Game Log)
        eventLog = logs.eventLog;
        debugLog = logs.debugLog;
        networkingLog = logs.networkingLog;
        if (sim != null) sim.log = logs;
    }

    public void Init() {
        EnsureSimulation();
        sim.StartBattle();
    }

    // Builds the authority once. Normally PreloadBattle does it (it has to:
    // tutorial bots are pre-committed against the sim). A replay is given the
    // battle rather than going through PreloadBattle - and is read-only through
    // and through, so it gets none of PreloadBattle's player-side setup - and
    // whoever drives its clock must find the sim already there.
    public BattleSimulation EnsureSimulation() {
        // PreInit fills in ms and grid, which the simulation needs. It runs here only if it has
        // not run yet.
        if (sim == null) {
            if (ms == null) PreInit();
            var made = new BattleSimulation(battleData, ms.gameSettings, grid.map, ms.GetSimulationSettings(), logs);
            made.isNetworkedClient = isNetworkedClient;
            made.netPeer = NetPeer();
            Attach(made);
        }
        return sim;
    }

    // Binds this view to an existing authority. Keeps no
    // battleSim reference: the PlayerController is the sole writer of the one
    // static
    public void Attach(BattleSimulation simulation) {
        // Each call subscribes the handlers again, so attaching the same simulation twice runs
        // every handler twice.
        sim = simulation;
        this.battleData = sim.battleData;
        sim.ClockAdvanced += OnClockAdvanced;
        sim.TurnTimeUp += OnTurnTimeUp;
        sim.StateLoaded += OnStateLoaded;
        sim.BattleRestarting += OnBattleRestarting;
        sim.ScoresChanged += OnScoresChanged;
        sim.CountdownStarting += OnCountdownStarting;
        sim.TimeDamageDealt += OnTimeDamageDealt;
        sim.ActionExecuted += OnActionExecuted;
        sim.TurnEnded += OnTurnEnded;
        sim.BattleWon += OnBattleWon;
        sim.BattleEnding += OnBattleEnding;
        sim.UnitDeployed += OnUnitDeployed;
        sim.PremoveChanged += RefreshPremovePreview;
        sim.GhostMoved += OnGhostMoved;
        sim.RolledBack += OnRolledBack;
        sim.CaughtUp += OnCaughtUp;
    }

    public void FixedUpdate() {
        this.frame++;

        if (this.testRunner != null) {
            this.testRunner.TryHandleDebugAction(this.frame);
        }

        if (sim == null) return; //the authority may not be built yet; it is built on a later frame
        //handle players and AI
        if (bots != null) bots.Play(sim, UnityEngine.Time.deltaTime * 1000.0f);

        // Both receive the fixed step in milliseconds, which is 20 with a 0.02 s step.
        sim.Tick(UnityEngine.Time.deltaTime * 1000.0f);
    }

    //queries the simulation for how the last turn played out.
    public List<MiniEvent> GetLastTurnMiniEvents() {
        return sim.GetLastTurnMiniEvents();
    }

    // The visuals only follow the clock. `previousMinimumMoveTimer`
    // is an old notification detail - the step it announced no longer
    // crosses to anyone - so it is ignored.
    void OnClockAdvanced(float _previousMinimumMoveTimer) {
        // The replay phase plays no mini-events from the clock.
        if (battleData.levelPhase == BattleSerializable.LevelPhaseType.REPLAY) return;

        // Remembers the last event animated before this advance. MTLEnd post-animates from this
        // index, so it must be taken before AnimateMiniEventsUpTo moves miniEventPos on.
        lastMiniEventPos = miniEventPos;

        var miniEvents = GetLastTurnMiniEvents();
        // Nothing animates once the minimum move timer is zero or below.
        if (miniEvents != null && miniEvents.Count > 0 && sim.minimumMoveTimer > 0) {
            // Each mini-event gets an equal share of the full clock, and the index reached is
            // moveTimer divided by that share, capped at the last event. With minimumMoveTimerMax
            // 1000 and 4 events the share is 250, so a moveTimer of 600 reaches event 2, and 1000
            // would give 4, which is capped to 3.
            miniEventTiming = sim.minimumMoveTimerMax / miniEvents.Count;
            AnimateMiniEventsUpTo(Math.Min((int)(sim.moveTimer / miniEventTiming), miniEvents.Count - 1));
            // Progress is the clock fraction that hit times and the held swing are compared
            // against, so 600 of 1000 gives 0.6. The Max keeps a zero maximum from dividing by
            // zero.
            float progress = sim.moveTimer / Math.Max(1f, sim.minimumMoveTimerMax);
            SwingWhenDue(progress);
            ShowHitsLandedBy(progress);
        }
    }

    // The held swing begins: strike state, its sound, its player listening -
    // the three reads its old Strike method did, now one deferred step. A run
    // that ends without it landing drops it instead (MTLEnd).
    void SwingWhenDue(float progress) {
        // Runs once per held swing. heldSwing is cleared after it starts, so later clock advances
        // and the forced call in MTLEnd do not restart it.
        if (heldSwing == null || progress < heldSwingStartsAt) return;
        heldSwing.StartAnimation(heldSwingClip, 0, 1, heldSwingSpeedFactor);
        // The fog decision was captured when the swing was held, so a swing that was hidden then
        // stays silent when it finally plays.
        if (heldSwingHeard && !seeking && !sim.fastForwarding)
            BattleSounds.Cast(heldSwingSound, heldSwingAnimation, CombatNumberRelevance(heldSwing.battleUnit.unitId, -1));
        heldSwing = null;
    }

    // MTLEnd's per-run boundary - everything here indexes one run's miniEvents.
    void PlanHits() {
        plannedHits.Clear();
        shownHits.Clear();
        heldSwing = null;
        var miniEvents = GetLastTurnMiniEvents();
        if (miniEvents == null || miniEvents.Count == 0) return;

        // Whose swing a coming hit belongs to - looked up here because a hit's
        // own adjustment can be what ends the run, so "the striker" is not over
        // there in the mini-events it is pathed through.
        int strikerId = -1;
        float contact = 0;
        // If several units strike in the first event, the last one enumerated becomes the striker
        // and sets contact.
        foreach (KeyValuePair<int, TierOneAdjustment> entry in miniEvents[0].tierOneAdjustments)
            if (entry.Value is AbilityAdjustment && battleUnits.TryGetValue(entry.Key, out GameObject unitObj) && unitObj != null) {
                BattleUnitManager bum = unitObj.GetComponent<BattleUnitManager>();
                var strikeOf = bum.battleEntity.lastAnimation;
                if (HitTiming.IsStrike(strikeOf)) {
                    strikerId = entry.Key;
                    AbilityInstance strike = bum.battleUnit.AbilityToAnimate();
                    contact = HitTiming.Contact(bum, strike != null ? strike.StrikeState(strikeOf) : strikeOf.ToString());
                }
            }

        for (int i = 0; i < miniEvents.Count; i++)
            foreach (KeyValuePair<int, List<TierTwoAdjustment>> entry in miniEvents[i].tierTwoAdjustments)
                foreach (TierTwoAdjustment adj in entry.Value)
                    if (adj is DamageAdjustment damage) {
                        // Only the striker's own hits are timed to its contact. Every other hit is
                        // timed by its mini-event index alone (null contact).
                        bool bySwing = strikerId >= 0 && damage.attackerId == strikerId;
                        plannedHits.Add(new PlannedHit { landsAt = HitTiming.LandsAt(i, miniEvents.Count, bySwing ? contact : (float?)null), miniEvent = i, defenderId = entry.Key, adjustment = damage });
                    }

        HoldSwingUntilItLands(miniEvents, strikerId, contact);
    }

    // A run long enough to reach the swing and then stop (a displacing strike,
    // whose movement is read off its own clock "POSITION_" entry) has no hit
    // coming for the play-later plan above to find: the clocked-out run ends
    // where the striker does - the lunge spans the whole clock - and nothing
    // is left to land. So the swing is held here, out of context and then at
    // run start, for as long as the solved battle's own hit - looked up at
    // the remaining step index plus one, never at a run position - takes to
    // land; the matching PlannedHit now lands with the swing. A run that
    // ENDS on the landing - a whole-turn lunge, or one latched onto its
    // target - needs neither: MTLEnd reaches the hit as its final mini-event.
    void HoldSwingUntilItLands(List<MiniEvent> miniEvents, int strikerId, float contact) {
        // This parses as strikerId < 0 || (neither state found). Without a striker there is
        // nothing to hold. The last acting turn's state is preferred, with the state before the
        // current counter as the fallback.
        if (strikerId < 0 || !sim.gameStates.TryGetValue(sim.lastActingTurn, out BattleSerializable bs) && !sim.gameStates.TryGetValue(battleData.turnCounter - 1, out bs)) return;
        float? landsIn = HitTiming.ArrivesAt(miniEvents, strikerId, bs, contact, out int landingAt);
        if (!landsIn.HasValue) return;
        for (int i = 0; i < plannedHits.Count; i++) {
            PlannedHit hit = plannedHits[i];
            // PlannedHit is a struct, so the changed copy has to be written back into the list.
            if (hit.miniEvent == landingAt && hit.adjustment.attackerId == strikerId) { hit.landsAt = landsIn.Value; plannedHits[i] = hit; }
        }
        // The swing starts contact before the landing, so its contact frame meets the hit. A
        // landing at 0.8 with contact 0.3 starts the swing at 0.5. When the landing is no later
        // than the contact, nothing is held and the swing plays at once.
        if (landsIn.Value - contact > 0 && battleUnits.TryGetValue(strikerId, out GameObject striker) && striker != null) {
            heldSwing = striker.GetComponent<BattleUnitManager>();
            heldSwingStartsAt = landsIn.Value - contact;
        }
    }

    // Shows the damage numbers of everything that has now landed. Timed per
    // hit so mulitple hits in one animation run arrive spread out, instead of
    // the previous step's numbers all bursting on the next frame.
    void ShowHitsLandedBy(float progress) {
        foreach (PlannedHit hit in plannedHits)
            if (hit.landsAt <= progress && !shownHits.Contains(hit.adjustment)) ShowHit(hit.defenderId, hit.adjustment);
    }

    void ShowHit(int defenderId, DamageAdjustment da) {
        // HashSet.Add returns false for a hit already shown. Each DamageAdjustment therefore
        // paints its number once, whether it comes from the plan or from the PostTurnAnimate
        // catch-up.
        if (!shownHits.Add(da) || !battleUnits.TryGetValue(defenderId, out GameObject unitObj) || unitObj == null) return;
        BattleUnitSerializable bus = unitObj.GetComponent<BattleUnitManager>().battleUnit;
        // Healing is shown as a positive green number under its own "healing" key. Heals and
        // damage on one unit in one turn therefore sum into separate numbers.
        if (da.IsHealing()) InstantiateCombatNumber(-da.damage, bus, da.attackerId, abilityCombatNumberContainer, Color.green, sim.minimumMoveTimerMax * 0.9f, 20, true, "healing");
        else InstantiateCombatNumber(da.damage, bus, da.attackerId, abilityCombatNumberContainer, Color.white, sim.minimumMoveTimerMax * 0.9f, -20, true, "leader");
        CombatNumber.Relevance relevance = CombatNumberRelevance(bus.unitId, da.attackerId);
        // Hits on or by the local player's units always sound. Other hits are silent under fog of
        // war when the defender's tile is not visible, but the number itself is still made.
        bool fogHidden = PlayerController._instance != null && ms.gameSettings.fogOfWar && relevance != CombatNumber.Relevance.MINE && !PlayerController._instance.visibleTiles.Contains(new HexCoordinates(bus.gridX, bus.gridZ));
        if (!seeking && !sim.fastForwarding && !fogHidden) {
            BattleSounds.Hit(da, relevance, ms.gameSettings);
            // A parried hit flourishes instead; only a positive, non-healing hit flashes the unit.
            if (da.parried) ParryFlourish.Play(unitObj.GetComponent<BattleUnitManager>());
            else if (!da.IsHealing() && da.damage > 0) HitFlash.Strike(unitObj.GetComponent<BattleUnitManager>());
        }
    }

    //animate the mini-events that share the minimum move timer spacing
    //(moveTimer is clamped back to the mtl or to 0 each Step, so at most one
    //boundary can be crossed per refresh; the range is kept for safety)
    void AnimateMiniEventsUpTo(int reached) {
        // miniEventPos is -1 at the start of a battle state. The first pass therefore starts at
        // event 0, plans the hits there, and its PostAnimateMiniEvent(-1) call does nothing.
        int first = miniEventPos + 1;
        for (int i = first; i <= reached; i++) {
            if (i > first) FinishMoves(); //a newly landed run snaps its movers to their reported tile; within one refresh only the last landing can be unfinished
            // Must be set before AnimateMiniEvent, which checks miniEventPos == 0 to place movers
            // and start ability animations.
            miniEventPos = i; //progress marker: per-run checks compare against the mini event position
            // Hits are planned once per battle state, at event 0, because each plan indexes this
            // run's mini-events only.
            if (i == 0) PlanHits();
            PostAnimateMiniEvent(i - 1);
            AnimateMiniEvent(i);
        }
    }

    // moveTimer hit zero at a boundary before the battle ended - the variant
    // whose counter saw no action runs the same last-turn ceremony too.
    void OnTurnTimeUp() {
        UnityEngine.Debug.Log("mtl end on turn " + battleData.turnCounter);
        MTLEnd();
    }

    // Two views of one clock - the replay's mid-battle bar descrubs
    // the same OnStateLoaded a mid-run rollback announces
    void OnStateLoaded() {
        battleData = sim.battleData;
        // Order matters. WipeEverything destroys the old views and empties battleUnits,
        // HardInitUnits rebuilds every unit disabled, and only then are the units in the turn
        // order enabled.
        this.WipeEverything();
        this.HardInitUnits(); //so the player's last turn does not linger as the final frame, once per player
        foreach (KeyValuePair<int, BattleUnitSerializable> entry in battleData.battleUnits)
            if (battleData.unitTurnOrder.Contains(entry.Value.unitId)) { //deployment_queue members exist in battleUnits but stay disabled until they deploy
                this.EnableUnit(entry.Value.unitId);
                if (entry.Value.health <= 0) ghosts.DeathShown(entry.Key); //a unit already dead where the timeline stands must not summon a second corpse
            }
        foreach (KeyValuePair<int, AbilityObjectSerializable> aoEntry in battleData.battleObjects) {
            AbilityObjectSerializable bao = aoEntry.Value;
            HexCoordinates tile = new HexCoordinates(bao.gridX, bao.gridZ);
            this.InitMapObject(bao, tile);
        }

        GameObject playerController = GameObject.Find("PlayerController");
        if (playerController != null && battleData.levelPhase != BattleSerializable.LevelPhaseType.PRE_BATTLE && battleData.levelPhase != BattleSerializable.LevelPhaseType.TURN_SELECT) {
            PlayerController pc = playerController.GetComponent<PlayerController>();
            pc.AfterRefreshBattle();
            pc.handleInputThisFrame = false; // this is the refresh loop version when done functions.. handle it normally
        }
    }

    //The round begins again on the same units: drop the prior
    //round's turn-scoped visuals - hidden flash-cast targets, other players'
    //ability previews, and their premove paths as the host's restore below
    //rebuilds only the bound player's - so the first turn starts clean.
    void OnBattleRestarting() {
        PlayerController.WipeEverything();
        if (PlayerController._instance != null) { PlayerController._instance.RefreshVisibleTiles(); PlayerController._instance.divination.Forget(); }
        stopAnimating = false;
    }

    // Score presentation reacts to the authority's own signal (which
    // the bots' hypothetical completions no longer raise), nothing polls
    void OnScoresChanged() {
        if (!sim.fastForwarding) scoreboardManager.RefreshScoreboard();
    }

    void OnCountdownStarting() {
        PlayerController.WipeEverything();
        if (PlayerController._instance != null) PlayerController._instance.RefreshVisibleTiles();
    }

    void OnTimeDamageDealt(BattleUnitSerializable defender, float damage) {
        // Skipped if the defender has no view object yet.
        if (sim.fastForwarding || GameObject.Find("Units/" + defender.unitId) == null) return;
        bool visible = true;
        if (PlayerController._instance != null) { var spot = new HexCoordinates(defender.gridX, defender.gridZ); if (!PlayerController._instance.visibleTiles.Contains(spot)) visible = false; }
        InstantiateCombatNumber(damage, defender, -1, timeDamageCombatNumberContainer, Color.red, sim.minimumMoveTimerMax * 0.5f, 20, visible, "leader");
    }

    // The authority installed the chosen action and reloaded - these
    // are its two readers of that moment, unchanged in substance
    void OnActionExecuted(int unitId) {
        if (PlayerController._instance != null && !sim.fastForwarding) {
            PlayerController._instance.ReturnToDefaultAbilityAfterUse(unitId);
            PlayerController._instance.OnActionExecuted();
        }
    }

    void OnTurnEnded(int unitId) {
        // Reset before the fast-forward check, so it happens on every turn end.
        this.lastMiniEventPos = -1;
        if (sim.fastForwarding) return;
        BattleUnitManager newActive = this.getBattleUnitManager(unitId);
        bool thisTurnLocked = false;
        if (PlayerController._instance != null) {
            PlayerController._instance.RefreshVisibleTiles(); //locked prediction: effects that expired with this turn drop, and new ones show from the next paint
            thisTurnLocked = PlayerController._instance.divination.TurnEnded(unitId); //the plan's remainder is next
        }
        // The next unit's premove is shown only to its own team. Otherwise a locked turn's
        // previews are wiped.
        if (this.ShowsNextTurn(newActive.battleUnit)) {
            newActive.ShowPremove(this.grid, this);
        } else if (thisTurnLocked) {
            newActive.WipePremovePreviews(); //the next turn stays hidden during the prediction too
        }
        this.RefreshTurnListPanel(true); //re-rank after action points were applied
    }

    void OnBattleWon() {
        stopAnimating = true;
    }

    //This battle ended. If it was the round's last, MTLEnd is the
    //round's strings being played out to their length (it returns before
    //doing anything when the round still holds a tick) - so however far the
    //animation had got, the REST of the round happened too, and going on to
    //the death shown below without it is what showed the leader the opponent's
    //aftermath without their final blow landing on them. This is not a test
    //"skip" in routine clothing: it IS the client keeping pace with what the
    //authority already decided, which is what this path has always had to do
    //whenever a queue empties. The counting of a ROUND is not the
    //authority's business.
    void OnBattleEnding() {
        PlayerController.WipeEverything();
        if (PlayerController._instance != null) PlayerController._instance.RefreshVisibleTiles();
        var lastRound = GetLastTurnMiniEvents();
        // stopAnimating is lifted just for this MTLEnd so that PostTurnAnimate still plays the
        // round's remaining events. It is set again afterwards so nothing animates after the
        // battle. With an empty list, lastMiniEventPos becomes -1 and MTLEnd skips its replay
        // part.
        if (lastRound != null) { lastMiniEventPos = lastRound.Count - 1; stopAnimating = false; MTLEnd(); stopAnimating = true; }
        //the round's counter - win = dawn refrain over the fight
        //fade, loss = the falling horn. Whether a round was won is derivable
        //(any player-team unit alive), not needed from the authority
        var won = PlayerWonRound();
        if (won.HasValue && !sim.fastForwarding)
            SoundPlayer.Play(won.Value ? "battle/round_won" : "battle/round_lost", 1.0f, 1.0f);
    }

    // null when the local player is unknown or has no units - nothing to count.
    bool? PlayerWonRound() {
        // Only the local player's first unit picks the team. The round counts as won while any
        // unit of that team has health above zero. A player with no units gives null.
        if (PlayerController._instance == null || !battlePlayers.TryGetValue(PlayerController._instance.playerId, out var player)) return null;
        foreach (var unit in player.units) {
            var team = battleData.GetTeamFromUnit(unit);
            foreach (var survivor in battleData.battleUnits.Values)
                if (survivor.health > 0 && battleData.GetTeamFromUnit(survivor) == team) return true;
            return false;
        }
        return null;
    }

    // A unit enters the board - the authority installed it, the view
    // obeys. CombatNumberRelevance resolves from the local player's own units.
    void OnUnitDeployed(int unitId, HexCoordinates gridPos, DirectionUtility.sideHexagonDirections hexDirection) {
        this.EnableUnit(unitId);
        this.getBattleUnitManager(unitId).ForceMoveAndFace(gridPos, hexDirection);
        this.RefreshTurnListPanel(false); //deployed units rank in immediately
        if (!sim.fastForwarding && this.CombatNumberRelevance(unitId, -1) == CombatNumber.Relevance.MINE) SoundPlayer.Play("battle/deploy", 0.8f, 1.0f);
        if (PlayerController._instance != null && ms.gameSettings.fogOfWar) PlayerController._instance.RefreshVisibleTiles(); //the deployed unit's own vision - a movement tick must not be the first thing to reveal them
    }

    void OnGhostMoved(int unitId) {
        if (sim.fastForwarding) return; //a restart replays a turn or two of premoving - intermediate finals, not the intended plan
        this.RefreshPremovePreview(unitId); //a move showed only the dash, because the loop ended on MovementComplete - which carries no instruction
        if (PlayerController._instance != null) PlayerController._instance.RefreshVisibleTiles(); //premove showed dishonest vision because nothing refreshed once the plan reached its unit
    }

    void OnRolledBack(bool fastForward) {
        // Poses are reset here only when not fast-forwarding.
        if (!fastForward) this.ResetAnimations();
        GameObject previewPlayerController = GameObject.Find("PlayerController");
        if (previewPlayerController != null) {
            PlayerController ppc = previewPlayerController.GetComponent<PlayerController>();
            ppc.handleInputThisFrame = false;
            ppc.RefreshVisibleTiles(); //the declined cast is still the prediction's cast - its reveal must drop before the re-solve announces the landed position
        }
    }

    //the resumed timeline finished its replay: settle the poses.
    void OnCaughtUp(BattleSimulation.RollbackResume resume) {
        // RebuildView must run first, because SeekAnimation advances the rebuilt unit and object
        // views.
        this.RebuildView();
        this.SeekAnimation(resume);
    }

    TileHighlights CastTiles() {
        if (castTiles == null) {
            castTiles = TileHighlights.Create(GameObject.Find("TileVisuals/CastTiles").transform, "turn tiles");
            castTiles.flashes = true; // turn tiles flash to be seen through the effect ground
        }
        return castTiles;
    }

    void ClearCastTiles() { if (castTiles != null) castTiles.Clear(); }

    public ScoreboardManager scoreboardManager;
    public TestRunner testRunner;
    public GameObject testRunnerObj;

    public void WipeEverything() {
        this.futureCombatNumbers.Clear();
        this.plannedHits.Clear();
        this.shownHits.Clear();
        ghosts.ForgetDeaths(); //so the next restore summons the round's corpse again
        ClearCastTiles();
        foreach(KeyValuePair<int, GameObject> entry in this.battleUnits) {
            // DeleteUnit destroys objects but leaves battleUnits unchanged, so this loop can run
            // over it. The dictionary is cleared after the loop.
            entry.Value.GetComponent<BattleUnitManager>().WipeAttackPreviews();
            entry.Value.GetComponent<BattleUnitManager>().WipePremovePreviews();
            this.DeleteUnit(entry.Key);
        }
        this.battleUnits.Clear();
        foreach(KeyValuePair<int, GameObject> entry in this.battleObjects) {
            GameObject.DestroyImmediate(entry.Value);
        }
        this.battleObjects.Clear();
        Utility.ClearGameObject("MapObjects");
        foreach(GameObject go in this.combatNumbers) {
            GameObject.DestroyImmediate(go);
        }
        this.combatNumbers.Clear();
    }

    ///rolls each unit's animator back to its reported pose, in one step (no
    ///timeline walking - the rollback model re-solves instead of seeking)
    public void ResetAnimations() {
        foreach (KeyValuePair<int, BattleUnitSerializable> entry in battleData.battleUnits) {
            BattleUnitManager bum = entry.Value.GetBattleUnitManager();
            ResetAnimation(bum);
            if (this.ShowsNextTurn(bum.battleUnit)) bum.ShowPremove(this.grid, this);
        }
    }

    public void ResetAnimation(BattleUnitManager bum) {
        // A dead unit gets the death state and loses its panels instead of a pose.
        if (bum.battleUnit.health <= 0) {
            this.PostDeath(bum.battleUnit.unitId);
            return;
        }
        // A channeling unit resumes its channel animation.
        if (bum.battleUnit.currentlyChanneledAbility() != null) {
            Tuple<BattleUnitSerializable.UnitAction, AbilityInstance> action = bum.battleUnit.currentlyChanneledAbility();
            bum.currentAnimation = action.Item2.animationType;
        }
    }

    public void HideUnit(int unitId) {
        GameObject battleUnit = UnityEngine.GameObject.Find("Units").transform.Find(unitId.ToString()).gameObject; //find proper unit object
        GameObject teamIndicator = battleUnit.transform.Find("TeamIndicator").gameObject;
        GameObject effectsManager = UnityEngine.GameObject.Find("Effects").transform.Find(unitId.ToString()).gameObject;
        GameObject aboveUnitPanel = UnityEngine.GameObject.Find("UIManager/UICanvas/AboveUnitPanels").transform.Find(unitId.ToString()).gameObject;
        // Hiding turns off renderers and fades panels to alpha 0, so the objects stay active while
        // unseen.
        foreach (SkinnedMeshRenderer skinnedMeshRenderer in battleUnit.GetAllComponentsInChildren<SkinnedMeshRenderer>()) {
            skinnedMeshRenderer.enabled = false;
        }
        foreach (Transform child in UnityEngine.GameObject.Find("UIManager/UICanvas/CombatNumbers/TimeDamage").transform) {
            // Time damage numbers are matched by a name starting with the unit id and a space,
            // following InstantiateCombatNumber's naming, so unit 1 does not match unit 12's.
            if (child.gameObject.name.StartsWith(unitId + " ")) {
                foreach (CanvasRenderer renderer in child.gameObject.GetAllComponentsInChildren<CanvasRenderer>()) {
                    renderer.SetAlpha(0);
                }
            }
        }
        foreach (SpriteRenderer spriteRenderer in effectsManager.GetAllComponentsInChildren<SpriteRenderer>()) {
            spriteRenderer.enabled = false;
        }
        foreach (CanvasRenderer canvasRenderer in aboveUnitPanel.GetAllComponentsInChildren<CanvasRenderer>()) {
            canvasRenderer.SetAlpha(0);
        }
        teamIndicator.GetComponentInChildren<SpriteRenderer>().enabled = false;
        battleUnit.GetComponent<BattleUnitManager>().visible = false;
        battleUnit.GetComponent<BattleUnitManager>().lastFrameVisible = false;
    }

    public void ShowUnit(int unitId) {
        GameObject battleUnit = UnityEngine.GameObject.Find("Units").transform.Find(unitId.ToString()).gameObject; //find proper unit object
        GameObject teamIndicator = battleUnit.transform.Find("TeamIndicator").gameObject;
        GameObject effectsManager = UnityEngine.GameObject.Find("Effects").transform.Find(unitId.ToString()).gameObject;
        GameObject aboveUnitPanel = UnityEngine.GameObject.Find("UIManager/UICanvas/AboveUnitPanels").transform.Find(unitId.ToString()).gameObject;
        foreach (SkinnedMeshRenderer skinnedMeshRenderer in battleUnit.GetAllComponentsInChildren<SkinnedMeshRenderer>()) {
            skinnedMeshRenderer.enabled = true;
        }
        foreach (Transform child in UnityEngine.GameObject.Find("UIManager/UICanvas/CombatNumbers/TimeDamage").transform) {
            if (child.gameObject.name.StartsWith(unitId + " ")) {
                CombatNumber cn = child.GetComponentInChildren<CombatNumber>();
                foreach (CanvasRenderer renderer in child.gameObject.GetAllComponentsInChildren<CanvasRenderer>()) {
                    renderer.SetAlpha(cn.ShownAlpha());
                }
            }
        }
        foreach (SpriteRenderer spriteRenderer in effectsManager.GetAllComponentsInChildren<SpriteRenderer>()) {
            spriteRenderer.enabled = true;
        }
        foreach (CanvasRenderer canvasRenderer in aboveUnitPanel.GetAllComponentsInChildren<CanvasRenderer>()) {
            // Panels come back at the configured health bar alpha, not at full opacity.
            canvasRenderer.SetAlpha((float)ms.internalSettings.healthbarAlpha);
        }
        teamIndicator.GetComponentInChildren<SpriteRenderer>().enabled = true;
        battleUnit.GetComponent<BattleUnitManager>().visible = true;
        battleUnit.GetComponent<BattleUnitManager>().lastFrameVisible = true;
    }

    public void EnableUnit(int unitId) {
        // Dead units are enabled as bodies only, without panels or team indicator.
        this.EnableUnit(unitId, this.battleUnits[unitId].GetComponent<BattleUnitManager>().battleUnit.health > 0);
    }

    public void EnableUnit(int unitId, bool showAlive) {
        GameObject battleUnit = UnityEngine.GameObject.Find("Units").transform.Find(unitId.ToString()).gameObject; //find proper unit object
        GameObject teamIndicator = battleUnit.transform.Find("TeamIndicator").gameObject;
        GameObject effectsManager = UnityEngine.GameObject.Find("Effects").transform.Find(unitId.ToString()).gameObject;
        GameObject aboveUnitPanel = UnityEngine.GameObject.Find("UIManager/UICanvas/AboveUnitPanels").transform.Find(unitId.ToString()).gameObject;
        BattleUnitManager bum = battleUnit.GetComponent<BattleUnitManager>();
        battleUnit.SetActive(true);
        if (showAlive) {
            effectsManager.SetActive(true);
            aboveUnitPanel.SetActive(true);
            teamIndicator.SetActive(true);
        }
        bum.FreezeLastAnimation(); //restore-time footing: this happens every tick, so it must not ANNOUNCE
    }

    public void DisableUnit(int unitId) {
        GameObject battleUnit = UnityEngine.GameObject.Find("Units").transform.Find(unitId.ToString()).gameObject; //find proper unit object
        GameObject teamIndicator = battleUnit.transform.Find("TeamIndicator").gameObject;
        GameObject effectsManager = UnityEngine.GameObject.Find("Effects").transform.Find(unitId.ToString()).gameObject;
        GameObject aboveUnitPanel = UnityEngine.GameObject.Find("UIManager/UICanvas/AboveUnitPanels").transform.Find(unitId.ToString()).gameObject;
        battleUnit.SetActive(false);
        effectsManager.SetActive(false);
        aboveUnitPanel.SetActive(false);
        teamIndicator.SetActive(false);
    }

    public void DeleteUnit(int unitId) {
        GameObject battleUnit = UnityEngine.GameObject.Find("Units").transform.Find(unitId.ToString()).gameObject; //find proper unit object
        GameObject effectsManager = UnityEngine.GameObject.Find("Effects").transform.Find(unitId.ToString()).gameObject;
        GameObject aboveUnitPanel = UnityEngine.GameObject.Find("UIManager/UICanvas/AboveUnitPanels").transform.Find(unitId.ToString()).gameObject;
        battleUnit.GetComponent<BattleUnitManager>().WipeAttackPreviews();
        GameObject.DestroyImmediate(battleUnit);
        GameObject.DestroyImmediate(effectsManager);
        GameObject.DestroyImmediate(aboveUnitPanel);
    }

    public void InitMapObject(AbilityObjectSerializable aos, HexCoordinates startPos) {
        if (battleObjects.TryGetValue(aos.entityId, out GameObject cached)) {
            // This compares references. The same serializable keeps its view, while a new instance
            // under the same id replaces it.
            if (cached != null && cached.GetComponent<AbilityObjectManager>().battleObject == aos) return; //same live object: reloads repaint it, never rebuild it
            if (cached != null) GameObject.DestroyImmediate(cached);
            battleObjects.Remove(aos.entityId);
        }
        GameObject mapObjects = GameObject.Find("MapObjects");
        GameObject newObj = GameObject.Instantiate(battleObjectPrefab, mapObjects.transform);
        GameObject teamIndicator = newObj.transform.Find("TeamIndicator").gameObject;
        IndicatorManager indicatorManager = teamIndicator.GetComponent<IndicatorManager>();
        SpriteRenderer teamIndicatorRenderer = teamIndicator.GetComponent<SpriteRenderer>();
        newObj.name = aos.entityId.ToString();
        AbilityObjectManager aom = newObj.GetComponent<AbilityObjectManager>();
        indicatorManager.battleObject = newObj;
        // The team colour comes from the owning unit's team, but the prefab's own alpha is kept.
        float alpha = teamIndicatorRenderer.color.a;
        // Needs aos.parent to be set. RebuildView calls this only for objects that have a parent.
        BattleUnitManager user = aos.parent.GetBattleUnitManager();
        teamIndicatorRenderer.color = TeamsMeta.instance.teamMap[user.battleTeam.teamType].color; //obj is created before unit, but the aos has parent var from init
        teamIndicatorRenderer.color = new Vector4(
            teamIndicatorRenderer.color.r,
            teamIndicatorRenderer.color.g,
            teamIndicatorRenderer.color.b,
            alpha
        );
        aom.battleEntity = aos;
        aom.Start();
        if (aom.updateParticleSystem != null) initParticle(aom.updateParticleSystem, true);
        if (!battleObjects.ContainsKey(aos.entityId)) battleObjects.Add(aos.entityId, newObj);
        Vector3 worldPos = HexCoordinates.ToWorldPosition(startPos);
        aom.transform.position = new Vector3(worldPos.x, worldPos.y, worldPos.z);
        newObj.SetActive(true);
        // An object the controller cannot see is built and then hidden, not skipped.
        if (PlayerController._instance != null && !PlayerController._instance.SeesObject(aos, startPos)) HideMapObject(aos.entityId);
    }

    // presentation for OBJECTS THAT NO LONGER EXIST - dissipated or caught in a
    // blast. Only presentation: the tear-down matches the authority's own
    // removal list.
    private void DropStaleMapObjects() {
        var stale = new List<int>();
        foreach (KeyValuePair<int, GameObject> entry in battleObjects) {
            AbilityObjectManager aom = entry.Value != null ? entry.Value.GetComponent<AbilityObjectManager>() : null;
            if (aom == null || !StillInBattle(entry.Key, aom.battleObject)) stale.Add(entry.Key);
        }
        // Ids are collected first because removing from a dictionary while enumerating it throws.
        foreach (int id in stale) { if (battleObjects[id] != null) GameObject.DestroyImmediate(battleObjects[id]); battleObjects.Remove(id); }
        //children of the container that no tracked object owns are caught
        //here instead
        GameObject container = GameObject.Find("MapObjects");
        if (container != null) {
            var orphans = new List<GameObject>();
            foreach (Transform child in container.transform)
                if (!battleObjects.ContainsValue(child.gameObject)) orphans.Add(child.gameObject);
            // Orphans are collected first and destroyed afterwards, not while the container's
            // children are being enumerated.
            foreach (GameObject orphan in orphans) GameObject.DestroyImmediate(orphan);
        }
    }

    //a view object survives a re-solve only if the rebuilt timeline holds the
    //very object it shows (a rebuilt battleData swaps every serializable out)
    bool StillInBattle(int id, AbilityObjectSerializable shown) {
        // Matches by reference, not by id. An object counts only if this battleData holds that
        // very instance, either live or in removedObjects.
        return (battleData.battleObjects.TryGetValue(id, out var live) && live == shown) || (battleData.removedObjects.TryGetValue(id, out var gone) && gone == shown);
    }

    public void SetMapObjectVisible(int objId, bool visible) {
        if (battleObjects.ContainsKey(objId)) {
            GameObject obj = battleObjects[objId];
            if (obj) {
                Transform teamIndicatorTransform = obj.transform.Find("TeamIndicator");
                if (teamIndicatorTransform != null) {
                    teamIndicatorTransform.gameObject.GetComponent<SpriteRenderer>().enabled = visible;
                }
                Transform particleTransform = obj.transform.Find("Particle");
                if (particleTransform != null) {
                    particleTransform.gameObject.SetActive(visible);
                }
                var model = obj.transform.Find("Model");
                if (model != null) {
                    model.gameObject.GetComponentInChildren<Renderer>().enabled = visible;
                }
                obj.GetComponent<AbilityObjectManager>().visible = visible;
                obj.GetComponent<AbilityObjectManager>().lastFrameVisible = visible;
            }
        }
    }
    public void ShowMapObject(int objId) { SetMapObjectVisible(objId, true); }
    public void HideMapObject(int objId) { SetMapObjectVisible(objId, false); }

    //makes a battle setup from the pieces. Used for restarting from an existing setup and also for player interface
    public void HardInitUnits() {
        //hard reset version for compiled setup for swapping battle states
        foreach (KeyValuePair<int, GameObject> entry in this.battleUnits) {
            // Every unit owns three objects named by its unitId, under Units, Effects and
            // AboveUnitPanels. The per-unit Find calls throughout this class rely on that naming.
            GameObject battleUnit = GameObject.Find("Units").transform.Find(entry.Value.name).gameObject;
            GameObject effectsManager = GameObject.Find("Effects").transform.Find(entry.Value.name).gameObject;
            GameObject aboveUnitPanel = GameObject.Find("UIManager/UICanvas/AboveUnitPanels").transform.Find(entry.Value.name).gameObject;
            GameObject.DestroyImmediate(battleUnit);
            GameObject.DestroyImmediate(effectsManager);
            GameObject.DestroyImmediate(aboveUnitPanel);
            GameObject.DestroyImmediate(entry.Value);
        }

        if (this.battleObjects == null) debugLog.Log("battleObjects null");
        foreach (KeyValuePair<int, GameObject> entry in this.battleObjects) {
            GameObject.DestroyImmediate(entry.Value);
        }
        this.battleObjects.Clear();
        this.battleUnits.Clear();
        this.battlePlayers.Clear();

        if (this.battleData == null) debugLog.Log("battleData null");
        foreach (BattleTeamSerializable bt in this.battleData.battleTeams) {
            foreach (BattlePlayerSerializable bp in bt.battlePlayers) {
                // Dictionary.Add throws on a duplicate id, so player ids and unit ids must be
                // unique across all teams.
                this.battlePlayers.Add(bp.playerId, bp);
                foreach (BattleUnitSerializable bus in bp.units) {
                    GameObject newUnit = GameObject.Instantiate(this.battleUnitPrefab, this.battleUnitContainer.transform);
                    newUnit.name = bus.unitId.ToString();
                    battleUnits.Add(bus.unitId, newUnit);
                    BattleUnitManager bum = newUnit.GetComponent<BattleUnitManager>();
                    bum.battleUnit = bus;
                    bum.battlePlayer = bp;
                    bum.battleTeam = bt;

                    GameObject effectsManager = GameObject.Instantiate(effectsManagerPrefab, effectsManagerContainer.transform);
                    effectsManager.GetComponent<EffectsManager>().bum = bum;
                    effectsManager.name = bus.unitId.ToString();
                    bum.effectsManager = effectsManager.GetComponent<EffectsManager>();

                    GameObject aboveUnit = GameObject.Instantiate(aboveUnitPrefab, aboveUnitPanelsContainer.transform);
                    aboveUnit.name = bus.unitId.ToString();

                    aboveUnit.GetComponentInChildren<AboveBattleUnit>().battleUnit = newUnit;

                    var teamIndicator = newUnit.transform.Find("TeamIndicator").gameObject;
                    var teamIndicatorRenderer = teamIndicator.GetComponent<SpriteRenderer>();

                    teamIndicator.GetComponent<IndicatorManager>().battleUnit = newUnit;

                    var alpha = teamIndicatorRenderer.color.a;
                    teamIndicatorRenderer.color = TeamsMeta.instance.teamMap[bum.battleTeam.teamType].color;
                    teamIndicatorRenderer.color = new Vector4(
                        teamIndicatorRenderer.color.r,
                        teamIndicatorRenderer.color.g,
                        teamIndicatorRenderer.color.b,
                        alpha
                    );

                    bum.Start();
                    // A dead unit is placed at its body tile, so the corpse shows where it fell.
                    if(bus.health <= 0) {
                        bum.ForcePosition(bus.BodyTile());
                    }
                    // Every unit starts disabled. Callers enable only those in the turn order,
                    // which leaves queued deployments hidden.
                    newUnit.SetActive(false);
                    effectsManager.SetActive(false);
                    aboveUnit.SetActive(false);
                    teamIndicator.SetActive(false);
                }
            }
        }
        this.RefreshTurnListPanel();
    }

    void RefreshTurnListPanel(bool turnEnded = false) {
        if (this.turnList != null) this.turnList.OrderChanged(turnEnded);
    }

    public BattleUnitManager getActiveBattleUnitManager() {
        // Requires a non-empty turn order, since index 0 throws otherwise.
        int active_unit_id = this.battleData.unitTurnOrder[0];
        return this.battleUnits[active_unit_id].GetComponent<BattleUnitManager>();
    }

    public BattleUnitManager getNextActiveBattleUnitManager() {
        int active_unit_id = this.battleData.unitTurnOrder[0];
        return this.battleUnits[active_unit_id].GetComponent<BattleUnitManager>();
    }

    public BattleUnitManager getBattleUnitManager(int unitId) {
        return this.battleUnits[unitId].GetComponent<BattleUnitManager>();
    }

    //just post animate the things that happen last
    void PostTurnAnimate(int miniEventPosition, float speedFactor = 1.0f) {
        if (sim.latestMiniEventsPerUnit == null || this.stopAnimating) {
            return;
        }

        var miniEvents = GetLastTurnMiniEvents();
        if (miniEvents.Count > 0) {
            // miniEventPosition must index the list. MTLEnd passes lastMiniEventPos only after
            // checking that it is in range.
            foreach (KeyValuePair<int, TierOneAdjustment> entry in miniEvents[miniEventPosition].tierOneAdjustments) {
                TierOneAdjustment toa = entry.Value;
                foreach (Tuple<HexCoordinates, AbilityObjectSerializable> x in toa.newObjects) { //things that post newObjects don't alter themselves
                    this.InitMapObject(x.Item2, x.Item1);
                }
                AbilityObjectManager aom = null;
                if (battleObjects.ContainsKey(entry.Key) && battleObjects[entry.Key]) {
                    aom = battleObjects[entry.Key].GetComponent<AbilityObjectManager>();
                    if (toa is ObjectUpdateAdjustment && aom.updateParticleSystem != null) aom.updateParticleSystem.Pause();
                }

                if (toa is DissipateAdjustment) {
                    if (battleObjects.ContainsKey(entry.Key)) GameObject.DestroyImmediate(battleObjects[entry.Key]);
                    battleObjects.Remove(entry.Key);
                }
            }
        }

        miniEvents = GetLastTurnMiniEvents();
        // Unlike the block above, this walks every mini-event of the turn.
        foreach (MiniEvent miniEvent in miniEvents) {
            foreach (KeyValuePair<int, List<TierTwoAdjustment>> entry in miniEvent.tierTwoAdjustments) {
                List<TierTwoAdjustment> adjustments = entry.Value;
                for (int i = 0; i < adjustments.Count; i++) {
                    TierTwoAdjustment ttadj = adjustments[i];
                    // hit numbers are shown as they land, in ShowHitsLandedBy now;
                    // this catch-up only paints hits that never got a mini-event
                    if (ttadj is DamageAdjustment && !shownHits.Contains((DamageAdjustment)ttadj)) ShowHit(entry.Key, (DamageAdjustment)ttadj);
                    if (ttadj is EffectAdjustment) {
                        EffectAdjustment ea = (EffectAdjustment)ttadj;
                        Effect effect = ea.effect;
                        // The indexer throws if the effect type is missing from the effect map.
                        EffectMeta effectMeta = MasterSettings.instance.gameSettings.effectsMeta.effectMap[effect.effectType];
                        if (MetaVisuals.AdjustmentParticle(effectMeta)) {
                            var lingeringContainer = GameObject.Find("LingeringParticles");
                            GameObject currentObject = GameObject.Instantiate(MetaVisuals.AdjustmentParticle(effectMeta), lingeringContainer.transform);
                            currentObject.name = "effect " + effect.effectId;
                            ParticleSystem ps = currentObject.GetComponent<ParticleSystem>();
                            initParticle(ps, true);
                            foreach (ParticleSystem p in currentObject.GetAllComponentsInChildren<ParticleSystem>()) {
                                initParticle(p, true);
                            }
                            Vector3 worldPosition = HexCoordinates.ToWorldPosition(new HexCoordinates(ea.parent.gridX, ea.parent.gridZ));
                            currentObject.transform.position = new Vector3(worldPosition.x, worldPosition.y, worldPosition.z);
                        }
                    }
                }
            }
            foreach (KeyValuePair<int, TierThreeAdjustment> entry in miniEvent.tierThreeAdjustments) {
                TierThreeAdjustment ttadj = entry.Value;
                // Deaths play at the end of the turn. Under fog, the killer's relevance decides
                // whether the death sound is heard.
                if (ttadj is DeathAdjustment) {
                    BattleUnitManager bum = battleUnits[entry.Key].GetComponent<BattleUnitManager>();
                    bum.battleUnit.lastAnimation = AnimationType.DEATH;
                    bum.currentAnimation = AnimationType.DEATH;
                    bum.StartAnimation(bum.battleUnit.lastAnimation.ToString(), 0, 1, speedFactor); //move 21
                        //howevermove 21 makes him appear to die 1/2 second before further actions are taken, but it feels more like he
                        //actually is killed on the bar swap at miniEvent 0
                    PostDeath(bum.battleUnit.unitId);
                    CombatNumber.Relevance kr = CombatNumberRelevance(bum.battleUnit.unitId, KillerOf(bum.battleUnit.unitId, miniEvents));
                    bool fogHidden = PlayerController._instance != null && ms.gameSettings.fogOfWar && kr != CombatNumber.Relevance.MINE && !PlayerController._instance.visibleTiles.Contains(new HexCoordinates(bum.battleUnit.gridX, bum.battleUnit.gridZ));
                    if (!seeking && !sim.fastForwarding && !fogHidden) BattleSounds.Death(kr);
                }
            }
        }
    }

    static int KillerOf(int unitId, List<MiniEvent> miniEvents) {
        int killer = -1;
        // Scans every mini-event in order, so the last non-healing hit with a known attacker names
        // the killer. Returns -1 when there is none.
        foreach (MiniEvent miniEvent in miniEvents)
            if (miniEvent.tierTwoAdjustments.TryGetValue(unitId, out List<TierTwoAdjustment> adjs))
                foreach (TierTwoAdjustment a in adjs)
                    if (a is DamageAdjustment da && !da.IsHealing() && da.attackerId != -1) killer = da.attackerId;
        return killer;
    }

    void initParticle(ParticleSystem ps, bool changeDuration) {
        ps.Pause();

        var main = ps.main;
        var velocity = main.startSpeed;
        var delay = main.startDelay;
        var lifetime = main.startLifetime;
        velocity = velocity.constant * (this.ms.gameSettings.gameSpeed / 5f);
        delay = delay.constant * (this.ms.gameSettings.gameSpeed / 5f);
        lifetime = lifetime.constant / ((this.ms.gameSettings.gameSpeed + 0.01f) / 5f);

        // Looping is turned off, so each effect plays once.
        main.loop = false;
        // Particle speed scales with game speed over 5. A gameSpeed of 10 plays particles at twice
        // normal speed, and 5 plays them at normal speed.
        main.simulationSpeed = ms.gameSettings.gameSpeed / 5f;

        ps.Play();
    }

    void initLingeringParticles(GameObject lingeringParticlePrefab, HexCoordinates position) {
        if (lingeringParticlePrefab != null) {
            var lingeringContainer = GameObject.Find("LingeringParticles");
            GameObject currentObject = GameObject.Instantiate(lingeringParticlePrefab, lingeringContainer.transform);
            ParticleSystem ps = currentObject.GetComponent<ParticleSystem>();
            initParticle(ps, true);
            foreach (ParticleSystem p in currentObject.GetAllComponentsInChildren<ParticleSystem>()) {
                initParticle(p, true);
            }
            Vector3 worldPosition = HexCoordinates.ToWorldPosition(position);
            currentObject.transform.position = new Vector3(worldPosition.x, worldPosition.y, worldPosition.z);
        }
    }

    private int lastMiniEventPos;
    public int miniEventPos;
    private bool stopAnimating = false;
    private float miniEventTiming;
    private bool seeking;

    public void AnimateMiniEvent(int miniEventPosition, float speedFactor = 1.0f) {
        debugLog.Log("animating mini Event " + miniEventPosition + " on turn " + battleData.turnCounter);
        MiniEvent me = GetLastTurnMiniEvents()[miniEventPosition];

        //the state before this turn: a run's unit movers start from their tile there
        BattleSerializable miniEventStart;
        // When the previous turn's state is missing, miniEventStart stays null and movers start
        // from where they stand.
        sim.gameStates.TryGetValue(battleData.turnCounter - 1, out miniEventStart);

        foreach (KeyValuePair<int, TierOneAdjustment> entry in me.tierOneAdjustments) {
            
            EntityManager em = null;
            TierOneAdjustment toa = entry.Value;
            
            if (battleUnits.ContainsKey(entry.Key)) {
                em = battleUnits[entry.Key].GetComponent<BattleUnitManager>();
            }else if (battleObjects.ContainsKey(entry.Key)) { //gameObject for abilityObject exists
                
                GameObject mo = battleObjects[entry.Key]; // mapObject
                em = battleObjects[entry.Key].GetComponent<AbilityObjectManager>();

                AbilityObjectManager aom = (AbilityObjectManager)em;
                if (toa is ObjectUpdateAdjustment) {
                    if (aom.updateParticleSystem != null) aom.updateParticleSystem.Play();
                    AbilityObjectPresenter.ObjectAnimateOverride((AbilityObjectSerializable)aom.battleEntity, aom, this.miniEventTiming);
                }

                if (toa is DissipateAdjustment) {
                    initLingeringParticles(MetaVisuals.ParticleDissipate(aom.am), em.gridPosition);
                    // Destroy is deferred to the end of the frame, but the entry leaves
                    // battleObjects at once, so later lookups this frame miss it.
                    GameObject.Destroy(mo);
                    battleObjects.Remove(entry.Key);
                }
            }
            else {
                debugLog.Log("em not found");
                continue;
            }

            // Only at event 0 are units snapped to their tile from the previous turn before the
            // first move is set up. Later events continue from where the last one ended.
            if (miniEventPos == 0 && battleUnits.ContainsKey(entry.Key) && miniEventStart != null) { //unit conga
                //maintain correct gridPosition: the run's own actual_movement lines
                //are written relative to the tile before this turn, and gridPosition
                //must be the tile SetUpLinearMove animates from.
                BattleUnitSerializable previous = miniEventStart.battleUnits[entry.Key];
                em.ForcePosition(new HexCoordinates(previous.gridX, previous.gridZ));
            }

            // The target tile is computed from the entity's current local position, so the
            // ForcePosition above must run first.
            HexCoordinates position = HexCoordinates.FromPosition(em.transform.localPosition);
            switch (toa.tileAdjustment.moveType) {
                case MoveType.TOTAL_MOVE: {
                        HexCoordinates targetHex = toa.tileAdjustment.actualMovement.newHexCoordinates(position);
                        em.translator.SetUpLinearMove(targetHex, 0, this.miniEventTiming); //pass duantion up from mini event
                        break;
                    }
                case MoveType.TOTAL_LINK: {
                        HexCoordinates targetHex = toa.tileAdjustment.actualMovement.newHexCoordinates(position);
                        // Unlike the other moves, a link move uses a fixed duration of 1 instead
                        // of miniEventTiming.
                        em.translator.SetUpLinearMove(targetHex, 0, 1); //pass duantion up from mini event
                        break;
                    }
                case MoveType.FORCE_MOVE: {
                        HexCoordinates targetHex = toa.tileAdjustment.force.newHexCoordinates(position);
                        UnityEngine.Debug.Log("miniEventTiming: " + miniEventTiming);
                        em.translator.SetUpSmoothMove(targetHex, 0, this.miniEventTiming);
                        break;
                    }
                case MoveType.DISPLACE_MOVE: {
                        HexCoordinates targetHex = toa.tileAdjustment.actualMovement.newHexCoordinates(position);
                        em.translator.SetUpLinearMove(targetHex, 0, this.miniEventTiming, true); //a frog hop between tiles
                        break;
                    }

            }

            if (toa.tileFacing != null) em.hexDirection = toa.tileFacing.Value;
            // Fog is judged by the entity's tile in the solved state, not by where it is drawn.
            bool fogHidden = PlayerController._instance != null && ms.gameSettings.fogOfWar && !PlayerController._instance.visibleTiles.Contains(new HexCoordinates(em.battleEntity.gridX, em.battleEntity.gridZ));
            //ANIMATION QUEUEING (per turn animation possibly dropping anim 1)
            //between turns during game - miniEvent 0, as I think we agreed on earlier
            //when animations bleed over and get queued (dash's last tile unit animation issue) =
            //needs mini events
            if (miniEventPos == 0) {
                EntitySerializable es = em.battleEntity;
                
                if (toa is AbilityAdjustment ) { //ability animations
                    em.currentAnimation = es.lastAnimation;
                    em.StartAnimation(es.lastAnimation.ToString(), 0, 1, speedFactor);

                    //a strike fires on the run's LAST clock step - physically so (short-ending run) or by a hold in
                    //PlanHits (a run that outlasts its clock): the lunge reaches its crest when the hit lands, not
                    //speedFactor-early and not on some earlier step.
                    if (es is BattleUnitSerializable) {
                        BattleUnitSerializable bus = (BattleUnitSerializable)es;
                        BattleUnitManager bum = (BattleUnitManager)em;
                        AbilityInstance strikeCast = bus.AbilityToAnimate();
                        bool plannedToStrike = heldSwing != null && heldSwing == bum;
                        // The held striker's clip, speed, sound and audibility are stored for
                        // SwingWhenDue instead of playing now. A striker that is not held sounds
                        // at once, unless fog hides it or a seek or fast-forward is running.
                        if (plannedToStrike) {
                            heldSwingClip = strikeCast != null ? strikeCast.StrikeState(es.lastAnimation) : es.lastAnimation.ToString();
                            heldSwingSpeedFactor = speedFactor;
                            heldSwingSound = strikeCast != null ? strikeCast.am : null;
                            heldSwingAnimation = es.lastAnimation;
                            heldSwingHeard = !fogHidden;
                        } else if (!fogHidden && !seeking && !sim.fastForwarding) BattleSounds.Cast(strikeCast != null ? strikeCast.am : null, es.lastAnimation, CombatNumberRelevance(bus.unitId, -1));
                        if (strikeCast != null) {
                            strikeCast.animateMe = false; //now it has been animated we can instead refer to the adjustments lastAnimation
                            strikeCast.UnitAnimateOverride(bum); //needs to run extra every now and then (new NO-GO added) - we call from here so we don't have to rewrite all the individual methods
                        }
                        if (plannedToStrike) bum.HoldAnimation(); //a leap's crest must wait for its contact, not preview it in the casting clip
                    }
                }
            }

            // Cast tiles are not painted for entities in fog, but the post-animation below still
            // runs for them.
            if (!fogHidden)
                AdjustmentPresenter.AddTileHighlights(toa, this.CastTiles(), todaysTilesOnly: true, intensity: 1); //render cast range for the last xx amount of time before disappear (duration carried by the same mini event)
            AdjustmentPresenter.PostAdjustmentAnimate(toa, em);
        }
    }

    public void PostAnimateMiniEvent(int miniEventPosition) {
        if(miniEventPosition < 0) return;
        foreach(KeyValuePair<int, TierOneAdjustment> entry in GetLastTurnMiniEvents()[miniEventPosition].tierOneAdjustments) {
            TierOneAdjustment toa = entry.Value;
            foreach(Tuple<HexCoordinates, AbilityObjectSerializable> x in toa.newObjects) {
                this.InitMapObject(x.Item2, x.Item1);
            }

            if (battleObjects.ContainsKey(entry.Key)) {
                if (battleObjects[entry.Key] != null) {
                    AbilityObjectManager aom = battleObjects[entry.Key].GetComponent<AbilityObjectManager>();
                    GameObject go = battleObjects[entry.Key];

                    // Update particles play during their event and pause once it has passed.
                    if (toa is ObjectUpdateAdjustment && aom.updateParticleSystem != null) aom.updateParticleSystem.Pause();


                    if (toa is DissipateAdjustment) {
                        // A dissipating object's cast tiles are painted before its view is
                        // destroyed.
                        AdjustmentPresenter.AddTileHighlights(toa, this.CastTiles(), todaysTilesOnly: true, intensity: 1); // render cast range for the last xx amount of time before disappear
                        GameObject.DestroyImmediate(go);
                        battleObjects.Remove(entry.Key);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends a battle state's animation in this order: notices, any events not yet animated, the
    /// held swing, post-animation, stale object cleanup and vision refresh. It then resets the
    /// positions for the next state.
    /// </summary>
    private void MTLEnd() {
        this.ShowNotices();
        if (sim.latestMiniEventsPerUnit != null && sim.latestMiniEventsPerUnit.Count > 0) {
            var miniEvents = GetLastTurnMiniEvents();
            // Runs only when some event of this battle state was animated (lastMiniEventPos 0 or
            // more) and that index is still inside the list.
            if (miniEvents.Count > lastMiniEventPos && lastMiniEventPos >= 0) {
                if (miniEventPos >= 0) { //flush a catch-up: landings announced after the tick's last clock boundary (see OnClockAdvanced)
                    AnimateMiniEventsUpTo(miniEvents.Count - 1); //the striker's terminal landing included
                    lastMiniEventPos = miniEventPos;
                }
                SwingWhenDue(1f); //an empty round has no boundary at all to do it
                PostTurnAnimate(lastMiniEventPos); //only post-animate events that have been animated for this battle state
            }
            //presentation of objects that no longer exist (dissipated, caught in a
            //blast) - matches the authority's removal list per round
            DropStaleMapObjects();
            ClearCastTiles(); //nothing highlighted after a battle, move or pause
            foreach(KeyValuePair<int, GameObject> entry in this.battleUnits) {
                if (entry.Value.GetComponent<BattleUnitManager>().battleUnit.health > 0) {
                    entry.Value.GetComponent<BattleUnitManager>().effectsManager.Refresh();
                }
            }
            if (PlayerController._instance != null) PlayerController._instance.RefreshVisibleTiles(); //locked prediction: whatever the full replay revealed

        }

        // Both positions go back to -1, so the next battle state starts at event 0 and re-plans
        // its hits.
        this.miniEventPos = -1;
        this.lastMiniEventPos = -1; //start over for next battle state; leave lastBattleState there holding last battle state
    }

    private void ShowNotices() {
        // Notices are skipped after the battle is won and during fast-forward.
        if (this.stopAnimating || sim.fastForwarding) return;
        foreach (BattleNotice note in sim.GetLastTurnNotices()) {
            BattleUnitSerializable bus;
            if (battleData.battleUnits.TryGetValue(note.unitId, out bus)) {
                bool visible = true;
                if (PlayerController._instance != null) { var spot = new HexCoordinates(bus.gridX, bus.gridZ); if (!PlayerController._instance.visibleTiles.Contains(spot)) visible = false; }
                InstantiateCombatText(note.text, bus, abilityCombatNumberContainer, new Color(1, 0.6f, 0.2f), sim.minimumMoveTimerMax * 0.9f, 50, visible);
            }
        }
    }

    public void InstantiateCombatText(string text, BattleUnitSerializable unit, GameObject container, Color color, float timer, int height, bool visible) {
        // The name keys the text by unit, turn and text, so the same notice for the same unit in
        // one turn is made only once.
        string s = unit.unitId + " " + battleData.turnCounter + " text " + text;
        foreach (Transform child in container.transform) {
            if (s.Equals(child.gameObject.name)) return;
        }
        GameObject newObject = GameObject.Instantiate(combatNumberPrefab, container.transform);
        newObject.name = s;
        this.combatNumbers.Add(newObject);
        CombatNumber cn = newObject.GetComponentInChildren<CombatNumber>();
        foreach (CanvasRenderer child in newObject.GetAllComponentsInChildren<CanvasRenderer>()) {
            // Under fog a notice on a tile that is not visible is still made, at alpha 0.
            child.SetAlpha(ms.gameSettings.fogOfWar && !visible ? 0 : (float)ms.internalSettings.combatNumberAlpha);
        }
        cn.damageText.resizeTextForBestFit = false;
        cn.damageText.fontSize = 14;
        cn.damageText.horizontalOverflow = HorizontalWrapMode.Overflow;
        cn.damageText.verticalOverflow = VerticalWrapMode.Overflow;
        cn.damageText.text = text;
        cn.damageText.color = color;
        cn.battleUnit = GameObject.Find("Units/" + unit.unitId);
        cn.height = height;
        cn.timer = timer;
        cn.delay = 0;
        cn.container = container;
        cn.Land();
    }

    //CombatNumberRelevance: how a number is framed for this player. MINE =
    //either party is this client's unit (a defense of your own unit counts);
    //OTHERS = no unit of ours involved; NONE = no local player to judge by.
    //One definition for presentation code and number-suppression alike.
    public CombatNumber.Relevance CombatNumberRelevance(int defenderId, int attackerId) {
        // Returns NONE when there is no controller or its player is not in this battle. Callers
        // pass -1 as attackerId to judge by the defender alone.
        if (PlayerController._instance == null || !battlePlayers.TryGetValue(PlayerController._instance.playerId, out var mine)) return CombatNumber.Relevance.NONE;
        foreach (var unit in mine.units) if (unit.unitId == defenderId || unit.unitId == attackerId) return CombatNumber.Relevance.MINE;
        return CombatNumber.Relevance.OTHERS;
    }

    public void InstantiateCombatNumber(float damage, BattleUnitSerializable defender,
        int attackerId, GameObject container, Color color, float timer, int height, bool visible, string kind = "leader") {
        CombatNumber.Relevance relevance = CombatNumberRelevance(defender.unitId, attackerId);
        // Numbers group by defender, turn and kind. Two hits of 5 and 7 on unit 3 in turn 4 land
        // in one "3 4 leader" object showing 12, not two objects.
        string s = defender.unitId + " " + battleData.turnCounter + " " + kind; //e.g. "3 4 healing"
        var defenderUnit = GameObject.Find("Units/" + defender.unitId);
        GameObject newObject = null;
        CombatNumber cn = null;
        bool found = false;
        string valueString = "";

        foreach (Transform child in container.transform) {
            if (s.Equals(child.gameObject.name)) {
                newObject = child.gameObject;
                cn = newObject.GetComponentInChildren<CombatNumber>();
                found = true;
                break;
            }
        }

        if (found) {
            cn.damage += damage;
            // Inside a group, relevance only ever rises to MINE. A later OTHERS hit does not lower
            // it.
            if (relevance == CombatNumber.Relevance.MINE) cn.relevance = relevance; // if any hit in the group involves the local player, the group's number stays
        }
        else {
            newObject = GameObject.Instantiate(combatNumberPrefab, container.transform);
            newObject.name = s;
            cn = newObject.GetComponentInChildren<CombatNumber>();
            this.combatNumbers.Add(newObject);
            cn.damage = damage;
            cn.relevance = relevance;
        }
        if (newObject != null) {
            // Under fog a hidden number is still summed, but it is drawn at alpha 0.
            if (ms.gameSettings.fogOfWar && !visible) {
                foreach (var child in newObject.GetAllComponentsInChildren<CanvasRenderer>()) child.SetAlpha(0f); //count is updated this batch, but the finished number still doesn't enter view until currently visible
            }
            else {
                foreach (CanvasRenderer child in newObject.GetAllComponentsInChildren<CanvasRenderer>()) {
                    child.SetAlpha(cn.ShownAlpha());
                }
            }
        }
        // The "n" format adds group separators and the given number of decimals in the current
        // culture's format. With a setting of 1, a total of 1234.56 reads like "1,234.6".
        valueString = cn.damage.ToString(
            "n" + ms.userSettings.combatNumberRoundingPlace); //decimal place c sharp wants a number between 0 and 15, cleanest hack I could come up with to force an error if user gives out of bounds value

        cn.battleUnit = defenderUnit;
        cn.damageText.text = valueString;
        cn.damageText.color = color;
        cn.height = height;
        cn.timer = timer;
        cn.delay = 0;
        cn.container = container;
        cn.Land();
    }

    //Rebuilds every view from the authority's battleData
    //once a rollback's replay has caught up. When the last turn
    //had mini events, the poses and objects come from the last acting
    //turn's state instead.
    void RebuildView() {
        BattleSerializable endOfSolve = null;
        // Poses come from the last acting turn only when the last turn had mini events. Otherwise
        // battleData's own units are used.
        if (GetLastTurnMiniEvents().Count > 0) sim.gameStates.TryGetValue(sim.lastActingTurn, out endOfSolve);
        this.WipeEverything(); //wipes out battle without destroying controller/commander
        this.HardInitUnits(); //restore work to original states

        foreach (KeyValuePair<int, BattleUnitSerializable> entry in battleData.battleUnits)
            if (battleData.unitTurnOrder.Contains(entry.Key)) { //deployment_queue members exist in battleUnits but stay disabled until they deploy
                BattleUnitSerializable unit = entry.Value; //the timeline's shape stays in effect
                // Turn-order membership and premoves come from battleData, while position, facing
                // and animation come from pose.
                BattleUnitSerializable pose = endOfSolve != null ? endOfSolve.battleUnits[entry.Key] : unit; //the unit's physical presence at the last acting turn
                this.EnableUnit(entry.Key, pose.health > 0);
                BattleUnitManager bum = this.getBattleUnitManager(entry.Key);
                // A unit that is dead in the pose is placed at its body tile from battleData.
                bum.ForcePosition(pose.health > 0 ? new HexCoordinates(pose.gridX, pose.gridZ) : unit.BodyTile());
                bum.hexDirection = pose.hexDirection;
                //the model previews its authority's CURRENT state - kept until the sim says otherwise
                bum.FreezeAnimationPose(pose.health > 0 ? pose.lastAnimation : AnimationType.DEATH);
                if (pose.health <= 0) this.PostDeath(entry.Key);
                else if (unit.health > 0) bum.effectsManager.Refresh(); //player-posited floaters come back in the right place
            }

        if (PlayerController._instance != null) PlayerController._instance.RefreshVisibleTiles(); //views are up: vision follows the authority exactly

        // the timeline's effect objects: a FULL rebuild means the next turn
        // reads live objects now, not after the first replayed swap
        foreach (KeyValuePair<int, AbilityObjectSerializable> entry in endOfSolve != null ? endOfSolve.battleObjects : battleData.battleObjects) {
            AbilityObjectSerializable bao = entry.Value;
            AbilityObjectSerializable rebuilt = bao;
            if (endOfSolve != null) {
                // Prefers the current instance when it has the same ability type, so StillInBattle
                // later finds the very object this view shows.
                if (battleData.battleObjects.TryGetValue(entry.Key, out var current) && current.abilityType == bao.abilityType) {
                    rebuilt = current;
                } else if (rebuilt.parent == null) {
                    //its owner still holds it, and the owner's map_objects is the truthful parent
                    foreach (var unit in endOfSolve.battleUnits.Values)
                        if (unit.mapObjects.Contains(entry.Key)) rebuilt.parent = battleData.battleUnits[unit.unitId];
                }
            }
            // InitMapObject reads the parent's team, so objects still without a parent are not
            // built.
            if (rebuilt.parent != null) this.InitMapObject(rebuilt, new HexCoordinates(bao.gridX, bao.gridZ));
        }

        foreach (KeyValuePair<int, BattleUnitSerializable> bus in battleData.battleUnits) {
            if (battleData.unitTurnOrder.Contains(bus.Key)) this.RefreshPremovePreview(bus.Key); //the host's premove working copy is restored by its ApplyClockActions handler; this rebuilds the matching view
        }
        if (PlayerController._instance != null) { PlayerController._instance.AfterRefreshBattle(); PlayerController._instance.handleInputThisFrame = false; } //the controller is up: ownership released exactly once

        //re-display pending time damage from the solve; TimeDamageDealt never
        //fires during a replay, so the numbers vanished when the diff
        //replaced the array
        if (battleData.levelPhase == BattleSerializable.LevelPhaseType.WAITING_ON_PLAYER && sim.timeDamageTaken > 0) {
            BattleUnitSerializable td = this.getActiveBattleUnitManager().battleUnit;
            // Without a controller the number is visible.
            bool visible = PlayerController._instance == null || PlayerController._instance.visibleTiles.Contains(new HexCoordinates(td.gridX, td.gridZ));
            InstantiateCombatNumber(sim.timeDamageTaken, td, -1, timeDamageCombatNumberContainer, Color.red, sim.minimumMoveTimerMax * 0.5f, 20, visible, "leader");
        }
    }

    //resumes the authority where the rebuilt timeline stands and advances the
    //presentation along with the replay
    void SeekAnimation(BattleSimulation.RollbackResume resume) {
        miniEventPos = -1; //every run of the rebuilt timeline queues afresh, even one whose final tile the presentation already was on
        lastMiniEventPos = -1;
        //combat numbers that are made during the replay keep their own countdown,
        //measured from the moment they were made
        float time = 0;
        int numbersBefore = 0;
        var numbersMade = new List<KeyValuePair<GameObject, float>>(); //instantiated by delegates that run inside this Seek

        // seeking silences casts, hits and deaths while the replay runs. The finally block clears
        // it even if Seek throws.
        seeking = true;

        try {
            resume.Seek(
                () => { numbersBefore = combatNumbers.Count; },
                step => {
                    time += step;
                    for (int i = numbersBefore; i < combatNumbers.Count; i++) numbersMade.Add(new KeyValuePair<GameObject, float>(combatNumbers[i], time)); //numbers made inside the step exist but have not run a frame yet
                    this.AdvanceView(step); //floaters and swap effects ride the replay too
                }
            );
        } finally { seeking = false; }

        foreach (KeyValuePair<GameObject, float> numberMade in numbersMade) {
            GameObject number = numberMade.Key;
            CombatNumber cn = number != null ? number.GetComponentInChildren<CombatNumber>() : null;
            //what remains of the timer runs out from the moment the number was made; one already over is dropped
            if (cn != null) { cn.timer -= resume.animationElapsed - numberMade.Value; if (cn.timer <= 0) GameObject.DestroyImmediate(number); }
        }
    }

    // Snap the pose of every unit and object to the end of its current move,
    // run once per landed run
    void FinishMoves() {
        var entities = new List<GameObject>(this.battleUnits.Values);
        entities.AddRange(this.battleObjects.Values); //objects complete their final displacement too
        foreach (var entity in entities) {
            EntityManager em = entity != null ? entity.GetComponent<EntityManager>() : null;
            // PreSetupMove with a zero duration puts each mover at the end of its current move at
            // once.
            if (em != null && em.translator != null) { em.translator.PreSetupMove(); em.translator.duration = 0; }
        }
    }

    // advances the view of every active unit and object by the replayed time
    void AdvanceView(float milliseconds) {
        foreach (var entity in this.battleUnits.Values) {
            // Inactive units, such as queued deployments, are not advanced.
            if (entity != null && entity.activeInHierarchy) entity.GetComponent<EntityManager>().AdvanceView(milliseconds);
        }
        foreach (var entity in this.battleObjects.Values) {
            if (entity != null && entity.activeInHierarchy) entity.GetComponent<EntityManager>().AdvanceView(milliseconds);
        }
    }

    public void PostDeath(int unitId) {
        debugLog.Log("killing unit " + unitId + " on turn: " + battleData.turnCounter + " on moveTimer: " + sim.moveTimer);
        GameObject battleUnit = UnityEngine.GameObject.Find("Units").transform.Find(unitId.ToString()).gameObject;
        GameObject teamIndicator = battleUnit.transform.Find("TeamIndicator").gameObject;
        GameObject effectsManager = UnityEngine.GameObject.Find("Effects").transform.Find(unitId.ToString()).gameObject;
        GameObject aboveBattleUnit = UnityEngine.GameObject.Find("UIManager/UICanvas/AboveUnitPanels").transform.Find(unitId.ToString()).gameObject;
        teamIndicator.SetActive(false);
        effectsManager.SetActive(false);
        aboveBattleUnit.SetActive(false);
        battleUnit.GetComponent<BattleUnitManager>().currentAnimation = AnimationType.DEATH;
        ghosts.DeathShown(unitId); //the client's own corpse points at this death
        // Each call records one death event in the simulation's past events.
        sim.AddToPastEvents(unitId, BattleConstants.BATTLE_EVENTS.DEATH, null);
    }

    public void RefreshPremovePreview(int unitId) {
        BattleUnitManager unitManager = getBattleUnitManager(unitId);
        if (this.ShowsNextTurn(unitManager.battleUnit)) unitManager.ShowPremove(this.grid, this);
    }

    //premove previews are drawn only for units on the team of the unit the
    //player currently controls
    private bool ShowsNextTurn(BattleUnitSerializable unit) {
        // Without a controller, every unit's premove shows.
        if (PlayerController._instance == null) return true;
        // currentUnitId must be in battleUnits, or the indexer throws.
        var watched = getBattleUnitManager(PlayerController._instance.currentUnitId).battleUnit;
        return battleData.GetTeamFromUnit(watched) == battleData.GetTeamFromUnit(unit);
    }

    public void ShowTooltipPanel(AbilityUtility.AbilityEnum abilityId, string additionalText) {
        this.tooltipPanel.showMe = true;
        this.tooltipDisplay.abilityType = abilityId;
        this.tooltipDisplay.tooltipType = Tooltip.typeOfTooltip.ABILITY;
        this.tooltipDisplay.LoadAbility(additionalText);
    }

    public void ShowTooltipPanel(AbilityUtility.PassiveEnum passiveId, string additionalText) {
        this.tooltipPanel.showMe = true;
        this.tooltipDisplay.passiveType = passiveId;
        this.tooltipDisplay.tooltipType = Tooltip.typeOfTooltip.PASSIVE;
        this.tooltipDisplay.LoadAbility(additionalText);
    }

    public void ShowTooltipPanel(EffectUtility.EffectEnum effectId, string additionalText) {
        this.tooltipPanel.showMe = true;
        this.tooltipDisplay.effectType = effectId;
        this.tooltipDisplay.tooltipType = Tooltip.typeOfTooltip.EFFECT;
        this.tooltipDisplay.LoadAbility(additionalText);
    }

    public void HideTooltipPanel() {
        this.tooltipPanel.showMe = false;
    }

    private const float SLOW_FRAME_MILLISECONDS = 100f; // diagnostic log: warn once per frame slower than this (~10 FPS)
    /// <summary>
    /// Both collections are cleared together, in PlanHits and in WipeEverything.
    /// </summary>
    private readonly List<PlannedHit> plannedHits = new List<PlannedHit>();
    private readonly HashSet<DamageAdjustment> shownHits = new HashSet<DamageAdjustment>();

    //the held swing - rare, so it rides the present round's view and dies with
    //it (MTLEnd drops whatever its players never reached)
    private BattleUnitManager heldSwing;
    /// <summary>
    /// Uses the same scale as landsAt and the progress fraction.
    /// </summary>
    private float heldSwingStartsAt;
    private float heldSwingSpeedFactor = 1f;
    private string heldSwingClip;
    private AbilityMeta heldSwingSound;
    private AnimationType heldSwingAnimation;
    private bool heldSwingHeard;

    //one run's damage, shown in the clock moment its contact reads. PlanHits
    //dates it from the solved kinematics against the durations the player watches.
    private struct PlannedHit {
        public float landsAt; //in moveTimer units, measured from this battle state's start
        public int miniEvent; //the adjusted run's index, so its player can run in step (landingAt)
        public int defenderId;
        public DamageAdjustment adjustment;
    }
}
