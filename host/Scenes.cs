using System;
using System.Collections.Generic;
using UnityEngine;

// The objects each scene holds, only those the scripts find or need (scenes themselves are not
// written). One builder per scene, in its own file.
public static class Scenes
{
    private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>
    {
        { "SALTMasterRoom", MasterRoomScene.Build },
        { "Map Editor", MapEditorScene.Build },
        { "ExampleBattle", BattleScene.BuildExample },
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
}
