using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The objects each scene holds, only those the scripts find or need (scenes themselves are not
// written). One builder per scene, in its own file.
public static class Scenes
{
    private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>
    {
        { "SALTMasterRoom", MasterRoomScene.Build },
        { "Map Editor", MapEditorScene.Build },
        // The demo is the battle scene too; its Settings are its own, as SceneMaster.GoToDemo
        // destroys the ones before.
        { "ExampleBattle", BattleScene.Build },
        { "Battle", BattleScene.Build },
        { "GameRunner", GameRunnerScene.Build },
        { "MatchMakingServer", MatchMakingServerScene.Build },
    };

    public static void Build(string scene)
    {
        if (!builders.TryGetValue(scene, out Action build))
        {
            throw new ArgumentException("No such scene: " + scene);
        }
        build();
    }

    /// <summary>
    /// The "Settings" object (MasterSettings, kept across scenes by PersistentData): a scene makes
    /// it only when none came along from the scene before.
    /// </summary>
    public static GameObject Settings(string gameSettingsName = null)
    {
        GameObject settings = GameObject.Find("Settings");
        if (settings == null)
        {
            // Built inactive so the scene's serialized value is in place before Awake reads it.
            settings = new GameObject("Settings");
            settings.SetActive(false);
            settings.AddComponent<MasterSettings>().gameSettingsName = gameSettingsName;
            settings.AddComponent<PersistentData>();
            settings.SetActive(true);
        }
        return settings;
    }

    /// <summary>
    /// The object at a slash path ("UIManager/UICanvas/MapEditor"), making the missing parents,
    /// with the given components added.
    /// </summary>
    public static GameObject Make(string path, params Type[] components)
    {
        int slash = path.LastIndexOf('/');
        GameObject made = new GameObject(path.Substring(slash + 1));
        if (slash >= 0)
        {
            string parentPath = path.Substring(0, slash);
            GameObject parent = GameObject.Find(parentPath) ?? Make(parentPath);
            made.transform.SetParent(parent.transform, false);
        }
        foreach (Type component in components)
        {
            made.AddComponent(component);
        }
        return made;
    }

    /// <summary>A button at a slash path, calling onClick when clicked.</summary>
    public static void Button(string path, UnityAction onClick)
    {
        Make(path, typeof(Button)).GetComponent<Button>().onClick.AddListener(onClick);
    }

    /// <summary>A slider's range of whole numbers and its value in it.</summary>
    public static Slider Range(GameObject sliderObject, int min, int max, int value)
    {
        Slider slider = sliderObject.GetComponent<Slider>();
        slider.wholeNumbers = true;
        slider.minValue = min;
        slider.maxValue = max;
        slider.value = value;
        return slider;
    }

    /// <summary>
    /// The TileCursor under its CursorManager: the cursor first, as CursorManager looks for it in
    /// Awake. A sprite laid flat, which its GroundDecal lays on the ground.
    /// </summary>
    public static void TileCursor()
    {
        GameObject cursor = Make("CursorManager/TileCursor", typeof(TileCursor));
        cursor.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        cursor.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/TileCursor");
        cursor.transform.parent.gameObject.AddComponent<CursorManager>();
    }
}
