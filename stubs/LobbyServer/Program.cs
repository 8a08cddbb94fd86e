// Stand-in for the game's lobby server program, which the first commit does not hold. The
// matchmaking server starts one per new game (ServerSettings linuxExec) as
// `--port P --secret S --hostId H -settingsDir D [-logFile F]`; this one does the handshake with
// it, in the project's own LobbyMessage and framing (4-byte length, then the message bytes), and
// holds the players' connections on P open.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

public static class Program
{
    private static EventLog log;
    private static readonly List<TcpClient> players = new List<TcpClient>();
    // Kept for the lobby's players (issue 10: Lobby: teams and unit picks).
    private static GameSettings settings;
    private static HexCellDataList gridData;
    private static string port;
    private static string secret;
    // Written from the main loop and from the players' accepting, so each message is sent whole
    // under a lock.
    private static Stream matchMaking;

    public static int Main(string[] args)
    {
        port = Arg(args, "--port");
        secret = Arg(args, "--secret");
        string logFile = Arg(args, "-logFile");
        log = logFile == null ? null : new EventLog(logFile);
        ServerSettings serverSettings = ServerSettings.Load(Path.Combine(Arg(args, "-settingsDir"), "ServerSettings.xml"));

        // Listening before the handshake: the creator connects as soon as it hears of the game.
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(port));
        listener.Start();
        Log("lobby server on port " + port);

        using (TcpClient matchMakingClient = new TcpClient("127.0.0.1", serverSettings.matchMakingServer.port))
        {
            matchMaking = matchMakingClient.GetStream();
            AcceptPlayers(listener);
            Send(NetworkingConstants.NETWORK_FUNCTIONS.LOBBY_CREATED, null);
            try
            {
                for (LobbyMessage input = Receive(matchMaking); input != null; input = Receive(matchMaking))
                {
                    if (input.networkingFunction == NetworkingConstants.NETWORK_FUNCTIONS.SEND_GAME_SETTINGS)
                    {
                        settings = (GameSettings)input.contents;
                        gridData = (HexCellDataList)input.contents2;
                        Log("settings of " + settings.gameName + " kept, map of " + gridData.cells.Count + " cells");
                        Send(NetworkingConstants.NETWORK_FUNCTIONS.RECEIVE_GAME_SETTINGS, null);
                    }
                }
            }
            catch (IOException)
            {
            }
        }
        // Without the matchmaking server the game is out of its list, so the lobby ends.
        Log("matchmaking server gone");
        return 0;
    }

    private static string Arg(string[] args, string name)
    {
        int at = Array.IndexOf(args, name);
        return at >= 0 ? args[at + 1] : null;
    }

    private static async void AcceptPlayers(TcpListener listener)
    {
        while (true)
        {
            players.Add(await listener.AcceptTcpClientAsync());
            Log("player connected");
            // The open games list shows the count.
            Send(NetworkingConstants.NETWORK_FUNCTIONS.SEND_PLAYER_COUNT, players.Count + "");
        }
    }

    /// <summary>A message to the matchmaking server, naming this game by its port and proving it with the secret.</summary>
    private static void Send(NetworkingConstants.NETWORK_FUNCTIONS function, string text)
    {
        LobbyMessage message = new LobbyMessage();
        message.networkingFunction = function;
        message.name = port;
        message.secret = secret;
        message.message = text;
        byte[] data = message.ToByteArray();
        lock (matchMaking)
        {
            matchMaking.Write(BitConverter.GetBytes(data.Length));
            matchMaking.Write(data);
        }
    }

    /// <summary>The next message, or null once the server has closed the connection.</summary>
    private static LobbyMessage Receive(Stream stream)
    {
        byte[] length = new byte[4];
        if (stream.ReadAtLeast(length, 4, false) < 4)
        {
            return null;
        }
        byte[] data = new byte[BitConverter.ToInt32(length, 0)];
        stream.ReadExactly(data);
        return (LobbyMessage)new LobbyMessage().LoadFromByteArray(data);
    }

    private static void Log(string line)
    {
        if (log != null)
        {
            log.Log(line);
        }
        else
        {
            Console.WriteLine(line);
        }
    }
}
