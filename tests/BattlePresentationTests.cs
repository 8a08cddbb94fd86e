using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Hits, heals, notices and deaths as the battle shows them; the debug seat switch.</summary>
public class BattlePresentationTests
{
    static BattleManager Load()
    {
        TestWorld.Fresh();
        TestWorld.Load("ExampleBattle");
        return BattleManager._instance;
    }

    // A total as the numbers show it, with the user's decimals.
    static string Shown(float value)
    {
        return value.ToString("n" + MasterSettings.instance.userSettings.combatNumberRoundingPlace);
    }

    static CombatNumber Number(GameObject container, string name)
    {
        Transform number = container.transform.Find(name);
        return number != null ? number.GetComponentInChildren<CombatNumber>() : null;
    }

    [Fact]
    public void TheExampleBattleShowsItsHitsHealParryAndDeaths()
    {
        BattleManager bm = Load();
        // What stands over the units as each turn ends (turn 2: the thief's two stabs, 3: the heal).
        // The restart and the correction rebuild the views, so they are looked up as they are.
        var standing = new Dictionary<int, List<(string name, string text, Color color, string over)>>();
        bm.sim.TurnEnded += next =>
        {
            var numbers = new List<(string, string, Color, string)>();
            foreach (CombatNumber cn in bm.abilityCombatNumberContainer.GetComponentsInChildren<CombatNumber>())
                numbers.Add((cn.transform.parent.name, cn.damageText.text, cn.damageText.color, cn.battleUnit.name));
            standing[bm.battleData.turnCounter] = numbers;
        };
        bool won = false, flourished = false;
        bm.sim.BattleWon += () => won = true;
        TestWorld.FramesUntil(() =>
        {
            // The parried hit flourishes and does not flash, nor does the hit landing with it.
            flourished |= bm.battleUnits[3].GetComponent<ParryFlourish>() != null;
            Assert.Null(bm.battleUnits[3].GetComponent<HitFlash>());
            return won;
        });
        Assert.True(flourished);
        Assert.Equal(new[] { ("1 2 leader", Shown(12), Color.white, "1"), ("1 2 text Bleeding", "Bleeding", new Color(1, 0.6f, 0.2f), "1") }, standing[2]);
        Assert.Equal(new[] { ("1 3 healing", Shown(6), Color.green, "1") }, standing[3]);

        // The knight's bleeding announces itself over it; the acting unit's name oscillates.
        Transform panels = bm.aboveUnitPanelsContainer.transform;
        Assert.Equal("Bleed", panels.Find("1/OverheadText").GetComponent<UnityEngine.UI.Text>().text);
        foreach (Transform panel in panels)
            Assert.Equal(panel.name == bm.battleData.unitTurnOrder[0].ToString(), panel.Find("PlayerName").GetComponent<TextColorOscillator>().oscillate);

        // The corpse has greyed and its ghost stands on its tile, tethered to it; half a swing on,
        // the acting unit's name has changed colour.
        UnityEngine.UI.Text name = panels.Find(bm.battleData.unitTurnOrder[0] + "/PlayerName").GetComponent<UnityEngine.UI.Text>();
        Color swung = name.color;
        TestWorld.Frames(90);
        Assert.NotEqual(swung, name.color);
        GameObject thief = bm.battleUnits[3];
        Assert.False(bm.aboveUnitPanelsContainer.transform.Find("3").gameObject.activeSelf);
        Assert.False(thief.transform.Find("TeamIndicator").gameObject.activeSelf);
        Renderer[] body = thief.transform.Find("Model").GetComponentsInChildren<Renderer>(true);
        Assert.NotEmpty(body);
        foreach (Renderer renderer in body)
        {
            Assert.NotEmpty(renderer.sharedMaterials);
            foreach (Material material in renderer.sharedMaterials)
            {
                Assert.Equal("Corpse", material.shader.name);
                Assert.Equal(1f, material.GetFloat("_Desaturate"));
            }
        }
        GhostManager ghost = bm.battleUnitContainer.transform.Find("ghost 3").GetComponent<GhostManager>();
        Assert.Equal(GhostManager.Look.Dead, ghost.look);
        Assert.Equal(HexCoordinates.ToWorldPosition(new HexCoordinates(1, 0)), ghost.transform.position);
        Assert.Same(thief.transform, ghost.GetComponent<GhostAura>().body);
        ModelShell shell = ghost.GetComponentInChildren<ModelShell>();
        Assert.Equal("Ghost", shell.owned[0].shader.name);
        Assert.NotNull(bm.battleUnitContainer.transform.Find("ghost 4"));
    }

    [Fact]
    public void NumbersSumPerDefenderTurnAndKindAndShowHowRelevantTheyAre()
    {
        BattleManager bm = Load();
        GameObject numbers = bm.abilityCombatNumberContainer;
        BattleUnitSerializable thief = bm.battleData.battleUnits[3], archer = bm.battleData.battleUnits[4];
        string turn = " " + bm.battleData.turnCounter + " ";

        // The rival's own hit is the others'; the local player's knight joining in makes it mine.
        bm.InstantiateCombatNumber(5, thief, 4, numbers, Color.white, 5000, -20, true);
        Assert.Equal(CombatNumber.Relevance.OTHERS, Number(numbers, "3" + turn + "leader").relevance);
        bm.InstantiateCombatNumber(7, thief, 1, numbers, Color.white, 5000, -20, true);
        bm.InstantiateCombatNumber(4, thief, 4, numbers, Color.green, 5000, 20, true, "healing");
        CombatNumber hits = Number(numbers, "3" + turn + "leader");
        Assert.Equal((Shown(12), CombatNumber.Relevance.MINE), (hits.damageText.text, hits.relevance));
        Assert.Equal(Shown(4), Number(numbers, "3" + turn + "healing").damageText.text);

        // Others' numbers are smaller and dimmed.
        bm.InstantiateCombatNumber(2, archer, 3, numbers, Color.white, 5000, -20, true);
        CombatNumber others = Number(numbers, "4" + turn + "leader");
        Assert.Equal(CombatNumber.OTHERS_ALPHA, others.GetComponent<CanvasRenderer>().GetAlpha());

        // A notice is shown once per unit, turn and text.
        bm.InstantiateCombatText("Bleeding", thief, numbers, Color.red, 5000, 50, true);
        bm.InstantiateCombatText("Bleeding", thief, numbers, Color.red, 5000, 50, true);
        Assert.Single(Array.FindAll(numbers.GetComponentsInChildren<CombatNumber>(), cn => cn.transform.parent.name == "3" + turn + "text Bleeding"));

        TestWorld.Frames(60);
        Assert.Equal(hits.maxScale * CombatNumber.MINE_SIZE, hits.transform.localScale);
        Assert.Equal(others.maxScale * CombatNumber.OTHERS_SIZE, others.transform.localScale);

        // With onlyMyUnitsSounds, the others' hits are not heard.
        BattleSounds.Hit(new DamageAdjustment { damage = 5 }, CombatNumber.Relevance.MINE, bm.ms.gameSettings);
        AudioSource sound = GameObject.Find("SoundPlayer").GetComponent<AudioSource>();
        int played = sound.playCount;
        BattleSounds.Hit(new DamageAdjustment { damage = 5 }, CombatNumber.Relevance.OTHERS, bm.ms.gameSettings);
        Assert.Equal(played, sound.playCount);
        BattleSounds.Hit(new DamageAdjustment { damage = 5 }, CombatNumber.Relevance.MINE, bm.ms.gameSettings);
        Assert.Equal(played + 1, sound.playCount);

        // Under fog a hidden number is made, unseen.
        turn = " " + bm.battleData.turnCounter + " ";
        MasterSettings.instance.gameSettings.fogOfWar = true;
        bm.InstantiateCombatNumber(3, archer, -1, bm.timeDamageCombatNumberContainer, Color.red, 5000, 20, false);
        Assert.Equal(0f, Number(bm.timeDamageCombatNumberContainer, "4" + turn + "leader").GetComponent<CanvasRenderer>().GetAlpha());
        // Showing the archer (4) shows its own hidden numbers, not those of unit 41.
        bm.InstantiateCombatNumber(3, new BattleUnitSerializable { unitId = 41 }, -1, bm.timeDamageCombatNumberContainer, Color.red, 5000, 20, false);
        bm.ShowUnit(4);
        Assert.NotEqual(0f, Number(bm.timeDamageCombatNumberContainer, "4" + turn + "leader").GetComponent<CanvasRenderer>().GetAlpha());
        Assert.Equal(0f, Number(bm.timeDamageCombatNumberContainer, "41" + turn + "leader").GetComponent<CanvasRenderer>().GetAlpha());
    }

    [Fact]
    public void TagsPushedApartStayApartAndABillboardKeepsItsStartingTilt()
    {
        BattleManager bm = Load();
        // With the knight (1) stood where the wizard (2) is, their tags overlap; the physics
        // step's trigger callback pushes them apart, and the next frames keep them apart.
        Transform panels = bm.aboveUnitPanelsContainer.transform;
        AboveBattleUnit knight = panels.Find("1").GetComponent<AboveBattleUnit>(), wizard = panels.Find("2").GetComponent<AboveBattleUnit>();
        bm.battleUnits[1].transform.position = bm.battleUnits[2].transform.position;
        TestWorld.Frames(1);
        Collider2D knightBox = knight.GetComponent<Collider2D>(), wizardBox = wizard.GetComponent<Collider2D>();
        Assert.True(knightBox.Distance(wizardBox).isOverlapped);
        wizard.OnTriggerStay2D(knightBox);
        Vector3 apart = knight.transform.position - wizard.transform.position;
        TestWorld.Frames(2);
        Assert.False(knightBox.Distance(wizardBox).isOverlapped);
        Assert.Equal(apart, knight.transform.position - wizard.transform.position);

        // A sprite tilted 30 degrees around x keeps that tilt while facing the camera.
        GameObject sprite = new GameObject("sprite");
        sprite.transform.rotation = Quaternion.Euler(30f, 0f, 0f);
        sprite.AddComponent<BillboardWithoutUpflip>();
        TestWorld.Frames(1);
        Assert.Equal(30f, sprite.transform.eulerAngles.x, 3);
    }

    [Fact]
    public void HitsLandWithTheStrikersContactButNotBeforeTheirEvent()
    {
        Assert.Equal(0.5f, HitTiming.LandsAt(0, 4, 0.5f));
        Assert.Equal(0.75f, HitTiming.LandsAt(3, 4, 0.5f));
        Assert.Equal(0.5f, HitTiming.LandsAt(1, 4, null));

        // The striker's first hit arrives when its event has landed, and not before the contact;
        // one in the last event is left to the end of the turn.
        MiniEvent Event(int attackerId)
        {
            var miniEvent = new MiniEvent();
            miniEvent.tierTwoAdjustments[5] = new List<TierTwoAdjustment> { new DamageAdjustment { attackerId = attackerId, damage = 5 } };
            return miniEvent;
        }
        var run = new List<MiniEvent> { new MiniEvent(), Event(2), Event(1), Event(1) };
        Assert.Equal(0.75f, HitTiming.ArrivesAt(run, 1, null, 0.5f, out int landingAt));
        Assert.Equal(2, landingAt);
        Assert.Equal(0.9f, HitTiming.ArrivesAt(run, 2, null, 0.9f, out landingAt));
        Assert.Null(HitTiming.ArrivesAt(run.GetRange(0, 3), 1, null, 0.5f, out landingAt));
        Assert.Null(HitTiming.ArrivesAt(run, 3, null, 0.5f, out landingAt));
    }

    [Fact]
    public void TheDebugKeySeatsThePlayerAtEachNextPlayer()
    {
        BattleManager bm = Load();
        PlayerController pc = PlayerController._instance;
        Assert.Equal(1, pc.playerId);
        KeyCode key = MasterSettings.instance.userSettings.keyMappings.debugSwitchPlayer;
        foreach (int next in new[] { 2, 1 })
        {
            Input.SetKey(key, true);
            TestWorld.Frames(1);
            Input.SetKey(key, false);
            Assert.Equal(next, pc.playerId);
            Assert.Equal(bm.battlePlayers[next].units[0].unitId, pc.currentUnitId);
        }
    }
}
