using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// A fresh world for a test: the stand-in's scene emptied and Application.dataPath pointed at a
/// temporary copy of the shipped Settings (Resources are shared), so a test writes no repo file.
/// </summary>
public static class TestWorld
{
    public static readonly string Repo = FindRepo();
    private static bool hooked;

    public static string Fresh()
    {
        EngineLoop.Reset();
        string root = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "Assets"));
        Directory.CreateSymbolicLink(Path.Combine(root, "Assets", "Resources"), Path.Combine(Repo, "Assets", "Resources"));
        Directory.CreateSymbolicLink(Path.Combine(root, "stubs"), Path.Combine(Repo, "stubs"));
        Copy(Path.Combine(Repo, "Settings"), Path.Combine(root, "Settings"));
        File.Delete(Path.Combine(root, "Settings", "UserSettings.xml"));
        Application.dataPath = Path.Combine(root, "Assets");
        return root;
    }

    /// <summary>Loads a scene through the host's builders, as the client would, and runs a frame.</summary>
    public static void Load(string scene)
    {
        if (!hooked)
        {
            SceneManager.sceneLoaded += (loaded, mode) => Scenes.Build(loaded.name);
            hooked = true;
        }
        SceneManager.LoadScene(scene);
        EngineLoop.Frame();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Frame();
        }
    }

    /// <summary>Runs frames until the condition holds, for at most 20 s (a lobby server may be starting).</summary>
    public static void FramesUntil(Func<bool> condition)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < 20, "no answer in time");
            EngineLoop.Frame();
            Thread.Sleep(1);
        }
    }

    /// <summary>A loopback port whose next one is free too, for the one lobby server.</summary>
    public static int FreePorts()
    {
        for (int tries = 0; ; tries++)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int found = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            TcpListener next = new TcpListener(IPAddress.Loopback, found + 1);
            try
            {
                next.Start();
                next.Stop();
                return found;
            }
            catch (SocketException) when (tries < 10)
            {
            }
        }
    }

    private static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        if (!Directory.Exists(from))
        {
            return;
        }
        foreach (string file in Directory.GetFiles(from))
        {
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }
        foreach (string dir in Directory.GetDirectories(from))
        {
            if (Path.GetFileName(dir) == "Maps" || Path.GetFileName(dir) == "game_logs")
            {
                continue; // written by earlier runs, not shipped
            }
            Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }

    private static string FindRepo()
    {
        DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Game.slnx")))
        {
            dir = dir.Parent;
        }
        return dir.FullName;
    }
}
