using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: plays Unity's part. Each scene's objects are built when the stand-in's SceneManager
// names the scene, then the player loop runs until Application.Quit.
public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "SALTMasterRoom";
        SceneManager.sceneLoaded += (loaded, mode) => Scenes.Build(loaded.name);
        SceneManager.LoadScene(scene);
        EngineLoop.Run();
        return 0;
    }
}
