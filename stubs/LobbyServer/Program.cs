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

    public static int Main(string[] args)
    {
        string port = Arg(args, "--port");
        string secret = Arg(args, "--secret");
        string logFile = Arg(args, "-logFile");
        log = logFile == null ? null : new EventLog(logFile);
        ServerSettings serverSettings = ServerSettings.Load(Path.Combine(Arg(args, "-settingsDir"), "ServerSettings.xml"));

        // Listening before the handshake: the creator connects as soon as it hears of the game.
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(port));
        listener.Start();
        AcceptPlayers(listener);
        Log("lobby server on port " + port);

        using (TcpClient matchMaking = new TcpClient("127.0.0.1", serverSettings.matchMakingServer.port))
        {
            NetworkStream stream = matchMaking.GetStream();
            Send(stream, NetworkingConstants.NETWORK_FUNCTIONS.LOBBY_CREATED, port, secret);
            try
            {
                for (LobbyMessage input = Receive(stream); input != null; input = Receive(stream))
                {
                    if (input.networkingFunction == NetworkingConstants.NETWORK_FUNCTIONS.SEND_GAME_SETTINGS)
                    {
                        settings = (GameSettings)input.contents;
                        gridData = (HexCellDataList)input.contents2;
                        Log("settings of " + settings.gameName + " kept, map of " + gridData.cells.Count + " cells");
                        Send(stream, NetworkingConstants.NETWORK_FUNCTIONS.RECEIVE_GAME_SETTINGS, port, secret);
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
        }
    }

    private static void Send(Stream stream, NetworkingConstants.NETWORK_FUNCTIONS function, string name, string secret)
    {
        LobbyMessage message = new LobbyMessage();
        message.networkingFunction = function;
        message.name = name;
        message.secret = secret;
        byte[] data = message.ToByteArray();
        stream.Write(BitConverter.GetBytes(data.Length));
        stream.Write(data);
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
