using UnityEngine;
using UnityEngine.Events;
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

        // The TileCursor first, as CursorManager looks for it in Awake.
        GameObject cursor = Scenes.Make("CursorManager/TileCursor", typeof(TileCursor));
        cursor.transform.parent.gameObject.AddComponent<CursorManager>();

        MapEditor editor = Scenes.Make(Panel.TrimEnd('/'), typeof(MapEditor)).GetComponent<MapEditor>();
        Scenes.Make(Panel + "CUIColorPicker", typeof(CUIColorPicker));
        Slider size = Scenes.Make(Panel + "Map Size Slider/Slider", typeof(Slider)).GetComponent<Slider>();
        // Wider than the sizes allowed: the editor itself turns away one out of bounds.
        size.maxValue = 20;
        size.minValue = 1;
        size.wholeNumbers = true;
        size.value = MasterSettings.instance.gameSettings.mapSize;
        Scenes.Make(Panel + "MapList/Scroll View/Viewport/Content");
        Scenes.Make(Panel + "LoadMapName", typeof(Text));
        Scenes.Make(Panel + "EnterMapName", typeof(Text));
        Scenes.Make(Panel + "ExportInput", typeof(InputField));
        Button(Panel + "Save", editor.SaveMap);
        Button(Panel + "Load", editor.LoadMap);
        Button(Panel + "Clear", editor.ClearButton);
        Button(Panel + "Generate", editor.GenerateButton);
        Button("UIManager/UICanvas/Back", SceneMaster.GoToMasterRoom);
    }

    static void Button(string path, UnityAction onClick)
    {
        Scenes.Make(path, typeof(Button)).GetComponent<Button>().onClick.AddListener(onClick);
    }
}
