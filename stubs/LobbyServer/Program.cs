// Stand-in for the game's lobby server program, which the first commit does not hold. The
// matchmaking server starts one per new game (ServerSettings linuxExec) as
// `--port P --secret S --hostId H -settingsDir D [-logFile F]`; this one does the handshake with
// it, in the project's own LobbyMessage and framing (4-byte length, then the message bytes), and
// runs the lobby on P: players join and leave, the host moves them between teams, everyone picks
// units, and each change sends the lobby state to every player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public static class Program
{
    private static EventLog log;
    // The lobby, and each player's connection by player id; both under lock (lobby).
    private static readonly LobbyState lobby = new LobbyState();
    private static readonly Dictionary<int, Stream> players = new Dictionary<int, Stream>();
    private static int hostId;
    // Players who joined so far, leavers too, so each joiner's id is new.
    private static int joins;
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
        hostId = int.Parse(Arg(args, "--hostId"));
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
                        settings.Refreshmaps();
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
            NetworkStream stream = (await listener.AcceptTcpClientAsync()).GetStream();
            Log("player connected");
            new Thread(() => Serve(stream)) { IsBackground = true }.Start();
        }
    }

    /// <summary>One player's requests, in order, until the player leaves.</summary>
    private static void Serve(Stream stream)
    {
        LobbyState.Player player = null;
        try
        {
            for (LobbyMessage input = Receive(stream); input != null; input = Receive(stream))
            {
                lock (lobby)
                {
                    if (input.networkingFunction == NetworkingConstants.NETWORK_FUNCTIONS.SEND_NAME_CODE)
                    {
                        // The creator hears of the game first, so the first to join is the host.
                        player = new LobbyState.Player { id = hostId + joins++, name = input.message };
                        lobby.players.Add(player);
                        players.Add(player.id, stream);
                        // The open games list shows the count.
                        Send(NetworkingConstants.NETWORK_FUNCTIONS.SEND_PLAYER_COUNT, lobby.players.Count + "");
                    }
                    else if (input.networkingFunction == NetworkingConstants.NETWORK_FUNCTIONS.MOVE_PLAYER && player.id == hostId)
                    {
                        lobby.players.Find(p => p.id == int.Parse(input.name)).team = Enum.Parse<TeamUtility.TeamType>(input.message);
                    }
                    else if (input.networkingFunction == NetworkingConstants.NETWORK_FUNCTIONS.PICK_UNIT)
                    {
                        player.units.Add(Pick(Enum.Parse<JobUtility.JobEnum>(input.name), Enum.Parse<GenderUtility.GenderEnum>(input.message), input.secret));
                    }
                    else
                    {
                        Log("refused " + input.networkingFunction + " from player " + player.id);
                        continue;
                    }
                    SendState();
                }
            }
        }
        catch (IOException)
        {
        }
        // A player who left leaves the lobby: the others and the games list no longer show them.
        lock (lobby)
        {
            if (player != null)
            {
                players.Remove(player.id);
                lobby.players.Remove(player);
                Send(NetworkingConstants.NETWORK_FUNCTIONS.SEND_PLAYER_COUNT, lobby.players.Count + "");
                SendState();
            }
        }
    }

    /// <summary>
    /// The unit picked; a Random job is one of the archetype's jobs when one is named, else of all
    /// jobs, and a Random gender either.
    /// </summary>
    private static LobbyUnit Pick(JobUtility.JobEnum job, GenderUtility.GenderEnum gender, string archetypeName)
    {
        if (job == JobUtility.JobEnum.Random)
        {
            JobUtility.ArchetypeEnum archetype;
            List<UnitMeta> jobs = Enum.TryParse(archetypeName, out archetype) && archetype != JobUtility.ArchetypeEnum.Random
                ? settings.jobsMeta.archetypeMap[archetype]
                : settings.jobsMeta.jobs;
            job = jobs[Random.Shared.Next(jobs.Count)].job;
        }
        if (gender == GenderUtility.GenderEnum.Random)
        {
            gender = Random.Shared.Next(2) == 0 ? GenderUtility.GenderEnum.Male : GenderUtility.GenderEnum.Female;
        }
        return new LobbyUnit { job = job, gender = gender };
    }

    /// <summary>The lobby and the game settings to every player, each told its own id.</summary>
    private static void SendState()
    {
        foreach (KeyValuePair<int, Stream> player in players)
        {
            LobbyMessage message = new LobbyMessage();
            message.networkingFunction = NetworkingConstants.NETWORK_FUNCTIONS.LOBBY_STATE;
            message.name = player.Key + "";
            message.contents = settings;
            message.contents2 = lobby;
            try
            {
                LobbyConnection.Write(player.Value, message);
            }
            catch (IOException)
            {
                // Gone; its own reader drops it.
            }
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
        lock (matchMaking)
        {
            LobbyConnection.Write(matchMaking, message);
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
