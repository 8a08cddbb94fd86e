using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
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

    /// <summary>
    /// The matchmaking server on free ports, named by the client settings too, kept through the
    /// clients' scenes; its "Settings" is renamed so a client's scene makes its own. Returns the port.
    /// </summary>
    public static int Server()
    {
        int port = FreePorts();
        foreach (string path in new[] { DirectoryConstants.SERVER_SETTINGS_PATH, DirectoryConstants.CLIENT_SETTINGS_PATH })
        {
            File.WriteAllText(path, Regex.Replace(File.ReadAllText(path), "<port>\\d+</port>", "<port>" + port + "</port>"));
        }
        Load("MatchMakingServer");
        GameObject settings = GameObject.Find("Settings");
        settings.name = "Server Settings";
        UnityEngine.Object.DontDestroyOnLoad(settings);
        UnityEngine.Object.DontDestroyOnLoad(GameObject.Find("MatchMakingServer"));
        return port;
    }

    /// <summary>The lobby servers this test process started (their parent is this process).</summary>
    public static List<Process> LobbyServers()
    {
        List<Process> started = new List<Process>();
        foreach (Process process in Process.GetProcessesByName("LobbyServer"))
        {
            try
            {
                // /proc/<pid>/stat: pid (comm) state ppid ...
                if (File.ReadAllText("/proc/" + process.Id + "/stat").Split(' ')[3] == Environment.ProcessId.ToString())
                {
                    started.Add(process);
                }
            }
            catch (IOException)
            {
                // gone meanwhile
            }
        }
        return started;
    }

    /// <summary>Ends the scene and the lobby servers it started.</summary>
    public static void StopServers()
    {
        EngineLoop.Reset();
        foreach (Process lobby in LobbyServers())
        {
            lobby.Kill();
            lobby.WaitForExit(5000);
        }
    }

    /// <summary>A message in the servers' framing: 4-byte length, then the message bytes.</summary>
    public static void Send(TcpClient client, LobbyMessage message)
    {
        byte[] data = message.ToByteArray();
        client.GetStream().Write(BitConverter.GetBytes(data.Length));
        client.GetStream().Write(data);
    }

    public static LobbyMessage Reply(TcpClient client)
    {
        FramesUntil(() => client.Available >= 4);
        byte[] length = new byte[4];
        client.GetStream().ReadExactly(length);
        byte[] data = new byte[BitConverter.ToInt32(length)];
        client.GetStream().ReadExactly(data);
        return (LobbyMessage)new LobbyMessage().LoadFromByteArray(data);
    }

    /// <summary>The open game of that name, as a raw client asking the client settings' server would see it.</summary>
    public static LobbyGame Listed(string game)
    {
        ClientSettings.MatchMakingClient server = MasterSettings.instance.clientSettings.matchMakingClient;
        using (TcpClient asker = new TcpClient(server.ip, server.port))
        {
            Send(asker, new LobbyMessage { networkingFunction = NetworkingConstants.NETWORK_FUNCTIONS.SEND_LOBBY_GAMES });
            return ((LobbyGamesContainer)Reply(asker).contents).lobbyGameList.Find(listed => listed.gs.gameName == game);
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
