/*
 * Plays the example battle until it is won, then reads player 1's scoreboard cells, the hover
 * popups and an effect icon's tooltip. PlayedBattle hooks BattleWon before it runs any frame, so
 * the win cannot be missed, and it waits no longer than FramesUntil allows. Hover reads each popup
 * row as origin, amount and share, where the share is the amount over the hovered cell's total.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The battle's scoreboard breakdowns and the effect tooltips.</summary>
public class ScoreboardTests
{
    const string Scoreboard = "UIManager/UICanvas/Scoreboard/";

    static BattleManager PlayedBattle()
    {
        TestWorld.Fresh();
        TestWorld.Load("ExampleBattle");
        BattleManager bm = BattleManager._instance;
        bool won = false;
        bm.sim.BattleWon += () => won = true;
        TestWorld.FramesUntil(() => won);
        return bm;
    }

    // Hovers a player's cell and reads the popup's rows: origin, amount, share.
    static List<string> Hover(int playerId, string cell)
    {
        GameObject.Find(Scoreboard + playerId + "/" + cell).GetComponent<HoverScoreDamage>().OnPointerEnter(null);
        TestWorld.Frames(1); // the hover clears the rows before, at the end of a frame
        var rows = new List<string>();
        foreach (Transform entry in GameObject.Find(Scoreboard + "DamageBreakdownPopup/damage entries").transform)
        {
            rows.Add(entry.Find("DamageType").GetComponent<Text>().text + " " + entry.Find("Amount").GetComponent<Text>().text + " " + entry.Find("Percentage").GetComponent<Text>().text);
        }
        return rows;
    }

    static string Cell(int playerId, string cell)
    {
        return GameObject.Find(Scoreboard + playerId + "/" + cell).GetComponent<Text>().text;
    }

    [Fact]
    public void HoversShowTheDealtBreakdownAndAnEffectsTooltip()
    {
        PlayedBattle();
        Assert.Equal("Player", Cell(1, "name"));
        // In the played battle, player 1 dealt 52, dealt none to teammates, and took 12.
        Assert.Equal(new[] { "52.0", "0.0", "12.0" }, new[] { Cell(1, "dealt"), Cell(1, "friendly fire"), Cell(1, "taken") });
        // Shares are of the 52 dealt: 30 / 52 = 57.7% and 22 / 52 = 42.3%.
        Assert.Equal(new[] { "Strike 30.0 57.7%", "Shoot 22.0 42.3%" }, Hover(1, "dealt"));
        Transform popup = GameObject.Find(Scoreboard + "DamageBreakdownPopup").transform;
        // The popup is shown by scaling it to one and hidden by scaling it to zero, one frame
        // after the pointer leaves.
        Assert.Equal(Vector3.one, popup.localScale);
        GameObject.Find(Scoreboard + "1/dealt").GetComponent<HoverScoreDamage>().OnPointerExit(null);
        TestWorld.Frames(1);
        Assert.Equal(Vector3.zero, popup.localScale);

        // The knight bleeds from the thief's stab.
        EffectsManager.Icon bleed = GameObject.Find("Effects/1/Bleed").GetComponent<EffectsManager.Icon>();
        bleed.OnPointerEnter(null);
        Transform tooltip = GameObject.Find("UIManager/UICanvas/Tooltip Panel/Tooltip").transform;
        Assert.Equal("Bleeding", tooltip.Find("Name").GetComponent<Text>().text);
        Assert.Equal("Loses health each turn.", tooltip.Find("Description").GetComponent<Text>().text);
        Assert.Equal("Bleed", tooltip.Find("Icon").GetComponent<Image>().sprite.name);
        // showMe follows the icon's hover: it is set on enter and cleared on exit.
        Assert.True(tooltip.GetComponent<PanelUIThing>().showMe);
        bleed.OnPointerExit(null);
        Assert.False(tooltip.GetComponent<PanelUIThing>().showMe);
    }

    [Fact]
    public void TeammateHitsAreFriendlyFireSelfHitsNeitherAndTakenCountsAll()
    {
        BattleManager bm = PlayedBattle();
        ScoreEntry player = bm.sim.scores[1];
        // As the simulation scores them: the knight hits the wizard, then itself.
        foreach (int defender in new[] { 2, 1 })
        {
            var key = new DamageBreakdownKey { attackerId = 1, defenderId = defender, damageOrigin = new DamageOriginTypeKey { abilityType = AbilityUtility.AbilityEnum.Strike } };
            // Both hits, 4 on teammate 2 and 3 on itself, are added to player 1's dealt history
            // and to its taken history alike.
            ScoreEntry.Add(player.damageHistory, key, defender == 2 ? 4f : 3f);
            ScoreEntry.Add(player.damageTakenHistory, key, defender == 2 ? 4f : 3f);
        }
        // Rebuilds the cells from the histories just changed.
        bm.scoreboardManager.RefreshScoreboard();

        // Dealt stays at 52 because neither added hit counts as dealt; friendly fire holds only
        // the teammate's 4; taken is 12 + 4 + 3 = 19.
        Assert.Equal(new[] { "52.0", "4.0", "19.0" }, new[] { Cell(1, "dealt"), Cell(1, "friendly fire"), Cell(1, "taken") });
        Assert.Equal(new[] { "Strike 30.0 57.7%", "Shoot 22.0 42.3%" }, Hover(1, "dealt"));
        // The single teammate hit makes up the whole friendly-fire total.
        Assert.Equal(new[] { "Strike 4.0 100.0%" }, Hover(1, "friendly fire"));
        // Taken shares are over 19: Stab 12 / 19 = 63.2%, and Strike 4 + 3 = 7, 7 / 19 = 36.8%.
        Assert.Equal(new[] { "Stab 12.0 63.2%", "Strike 7.0 36.8%" }, Hover(1, "taken"));
    }
}
