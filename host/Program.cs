using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: plays Unity's part. Each scene's objects are built when the stand-in's SceneManager
// names the scene, then the player loop runs until Application.Quit. With no argument it is the
// client, starting in the lobby.
public static class Program
{
    private const float FrameTime = 1f / 60f;

    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "SALTMasterRoom";
        SceneManager.sceneLoaded += (loaded, mode) => Scenes.Build(loaded.name);
        SceneManager.LoadScene(scene);
        Stopwatch clock = Stopwatch.StartNew();
        for (long frame = 1; !Application.quitRequested; frame++)
        {
            EngineLoop.Frame(FrameTime);
            // Unity waits for the display between frames; waiting for this frame's slot keeps the
            // game's clock on real time and the program off a full core.
            long ahead = (long)(frame * FrameTime * 1000) - clock.ElapsedMilliseconds;
            if (ahead > 0)
            {
                Thread.Sleep((int)ahead);
            }
        }
        return 0;
    }
}
