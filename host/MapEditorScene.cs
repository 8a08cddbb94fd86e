using UnityEngine;
using UnityEngine.UI;

// The "Map Editor" scene: the grid, a camera looking down on it, the cursor over the cell under the
// pointer, and the editor panel with the controls MapEditor finds.
public static class MapEditorScene
{
    const string Panel = "UIManager/UICanvas/MapEditor/";

    public static void Build()
    {
        Scenes.Settings();
        Scenes.Make("Hex Grid", typeof(HexGrid));

        // Tilted down onto the middle of the map; LevelCameraManager keeps this offset from its target.
        GameObject camera = Scenes.Make("Main Camera", typeof(Camera), typeof(LevelCameraManager));
        camera.transform.position = new Vector3(0f, 14f, -8f);
        camera.transform.rotation = Quaternion.Euler(60f, 0f, 0f);

        Scenes.TileCursor();

        MapEditor editor = Scenes.Make(Panel.TrimEnd('/'), typeof(MapEditor)).GetComponent<MapEditor>();
        Scenes.Make(Panel + "CUIColorPicker", typeof(CUIColorPicker));
        // Wider than the sizes allowed: the editor itself turns away one out of bounds.
        Scenes.Range(Scenes.Make(Panel + "Map Size Slider/Slider", typeof(Slider)), 1, 20, MasterSettings.instance.gameSettings.mapSize);
        Scenes.Make(Panel + "MapList/Scroll View/Viewport/Content");
        Scenes.Make(Panel + "LoadMapName", typeof(Text));
        Scenes.Make(Panel + "EnterMapName", typeof(Text));
        Scenes.Make(Panel + "ExportInput", typeof(InputField));
        Scenes.Button(Panel + "Save", editor.SaveMap);
        Scenes.Button(Panel + "Load", editor.LoadMap);
        Scenes.Button(Panel + "Clear", editor.ClearButton);
        Scenes.Button(Panel + "Generate", editor.GenerateButton);
        Scenes.Button("UIManager/UICanvas/Back", SceneMaster.GoToMasterRoom);
    }
}
