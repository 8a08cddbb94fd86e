using UnityEngine;
using UnityEngine.UI;

// The battle scene: "ExampleBattle" (the demo) and "Battle" (a game) are the same scene. Built in
// the order the scripts find each other: BattleManager's Awake finds the containers and the UI,
// and the initializer starts the battle on the first frame.
public static class BattleScene
{
    const string Canvas = "UIManager/UICanvas/";

    public static void Build()
    {
        Scenes.Settings();

        // Tilted down onto the middle of the board.
        GameObject camera = Scenes.Make("Main Camera", typeof(Camera));
        camera.transform.position = new Vector3(0f, 12f, -12f);
        camera.transform.rotation = Quaternion.Euler(45f, 0f, 0f);

        // The battle's map: a hexagon of the game's map size.
        HexGrid grid = Scenes.Make("Hex Grid", typeof(HexGrid)).GetComponent<HexGrid>();
        grid.CreateDefaultHexagonGrid();
        grid.Refresh();

        // The tile under the pointer.
        Scenes.TileCursor();

        foreach (string container in new[] { "Units", "Effects", "MapObjects", "LingeringParticles", "TileVisuals/CastTiles" })
        {
            Scenes.Make(container);
        }
        // The panels the pointer may rest on keep its clicks from the board.
        Scenes.Make(Canvas + "Scoreboard", typeof(ScoreboardManager), typeof(BlockPlayerControllerInput));
        Scenes.Make(Canvas + "Scoreboard/DamageBreakdownPopup", typeof(OverridableUIThing));
        Scenes.Make(Canvas + "Scoreboard/DamageBreakdownPopup/damage entries");
        Scenes.Make(Canvas + "Tooltip Panel/Tooltip", typeof(PanelUIThing), typeof(Tooltip));
        Scenes.Make(Canvas + "Tooltip Panel/Tooltip/Name", typeof(Text));
        Scenes.Make(Canvas + "Tooltip Panel/Tooltip/Description", typeof(Text));
        Scenes.Make(Canvas + "Tooltip Panel/Tooltip/Icon", typeof(Image));
        Scenes.Make(Canvas + "CombatNumbers/Ability");
        Scenes.Make(Canvas + "CombatNumbers/TimeDamage");
        Scenes.Make(Canvas + "TurnListPanel", typeof(BlockPlayerControllerInput));
        // The player's unit's health, shown on hover.
        Scenes.Make(Canvas + "HealthBar/Text", typeof(Text)).transform.parent.gameObject.AddComponent<HealthBar>();
        Scenes.Make(Canvas + "AboveUnitPanels");
        Scenes.Button(Canvas + "Leave", SceneMaster.GoToMasterRoom);

        Scenes.Make("PlayerController", typeof(PlayerController));
        // The debugSwitchPlayer key seats the player at the next player.
        Scenes.Make("DebugMultiplayer", typeof(DebugMultiplayerController));
        Scenes.Make("LevelManager", typeof(BattleManager));
        Scenes.Make("BattleComponentInitializer", typeof(Salt.Battle.BattleComponentInitializer));
    }
}
