/*
 * Talks to the matchmaking server over TCP on loopback, as a game client or a lobby server would.
 * Each message is framed with a 4-byte length before its bytes, or in string mode as a
 * BinaryWriter string. The constructor makes a fresh world, limits the server to one game so a
 * second game finds no port, and starts the server. Each test connects named clients, sends
 * messages and reads one reply per request. Created games get lobby server processes on the port
 * after the server's, so port + 1 recurs throughout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static NetworkingConstants;
using static TestWorld;

/// <summary>
/// The matchmaking server scene, run by the stand-in's loop on a free loopback port, talked to
/// as a client would (4-byte length, then the message bytes). Games are created through the
/// lobby server stand-in, which the server starts.
/// </summary>
public class MatchMakingServerTests : IDisposable
{
    private readonly int port;
    /// <summary>
    /// Every socket is kept here so Dispose can close it, even when a test fails midway.
    /// </summary>
    private readonly List<TcpClient> sockets = new List<TcpClient>();

    public MatchMakingServerTests()
    {
        Fresh();
        // One game at a time, so the second one finds no free port.
        string path = DirectoryConstants.SERVER_SETTINGS_PATH;
        // The regex replaces whatever limit the file holds with 1, before the server starts and
        // reads it.
        File.WriteAllText(path, Regex.Replace(File.ReadAllText(path), "<gameLimit>\\d+</gameLimit>", "<gameLimit>1</gameLimit>"));
        port = Server();
    }

    public void Dispose()
    {
        foreach (TcpClient socket in sockets)
        {
            socket.Close();
        }
        StopServers();
    }

    [Fact]
    public void CreatedGameIsListedForOthers()
    {
        TcpClient alice = Connect("alice");
        LobbyMessage info = Create(alice, Settings("g1", "pw"));

        Assert.Equal(NETWORK_FUNCTIONS.SEND_CONNECTION_INFO, info.networkingFunction);
        // The reply names the lobby server's port, the next one up, and carries a numeric secret.
        Assert.Equal((port + 1).ToString(), info.name);
        Assert.True(int.TryParse(info.secret, out _));
        Assert.Equal("g1", ((GameSettings)info.contents).gameName);

        TcpClient bob = Connect("bob");
        Send(bob, Message(NETWORK_FUNCTIONS.SEND_LOBBY_GAMES));
        LobbyGame game = Assert.Single(((LobbyGamesContainer)Reply(bob).contents).lobbyGameList);
        Assert.Equal(port + 1, game.port);
        Assert.Equal("alice", game.hostName);
        // Listings show only that a password exists, as the text true, and leave out the map grid.
        Assert.Equal("true", game.gs.gamePassword);
        Assert.Null(game.gridData);
    }

    [Fact]
    public void CreateErrorsAnswerWithTheirMessage()
    {
        TcpClient alice = Connect("alice");
        Assert.Equal(NETWORK_FUNCTIONS.SEND_CONNECTION_INFO, Create(alice, Settings("g1")).networkingFunction);
        GameSettings tooBig = Settings("g2");
        tooBig.mapSize = SettingsConstants.MAX_MAP_SIZE + 1;

        // The duplicate name, the oversized map and the empty name each fail on their own. The
        // valid g2 then fails only because the one allowed game is taken.
        Assert.Equal("Game name already exists.", Create(alice, Settings("g1")).message);
        Assert.Equal("Problem creating game. Server validation problem.", Create(alice, tooBig).message);
        Assert.Equal("Problem creating game. Server validation problem.", Create(alice, Settings("")).message);
        LobbyMessage noPort = Create(alice, Settings("g2"));
        Assert.Equal(NETWORK_FUNCTIONS.ERROR, noPort.networkingFunction);
        Assert.Equal("Problem creating game. No game server available, try again later.", noPort.message);
    }

    [Fact]
    public void JoinNeedsAnOpenGameAndItsPassword()
    {
        Create(Connect("alice"), Settings("g1", "pw"));
        TcpClient bob = Connect("bob");

        // The game name travels in message and the password in secret; an unknown name is answered
        // before any password check.
        Send(bob, Message(NETWORK_FUNCTIONS.JOIN_GAME, message: "nope", secret: "pw"));
        Assert.Equal("Game does not exist anymore.", Reply(bob).message);
        Send(bob, Message(NETWORK_FUNCTIONS.JOIN_GAME, message: "g1", secret: "wrong"));
        Assert.Equal("Wrong password.", Reply(bob).message);
        Send(bob, Message(NETWORK_FUNCTIONS.JOIN_GAME, message: "g1", secret: "pw"));
        LobbyMessage info = Reply(bob);
        Assert.Equal(NETWORK_FUNCTIONS.SEND_CONNECTION_INFO, info.networkingFunction);
        Assert.Equal((port + 1).ToString(), info.name);
    }

    [Fact]
    public void OnlyTheLobbyServersSecretChangesItsGame()
    {
        Create(Connect("alice"), Settings("g1"));
        // The lobby server's secret is read from its process's --secret argument.
        string secret = Arg(Assert.Single(LobbyServers()), "--secret");
        TcpClient lobby = Connect("lobby");
        GameSettings bigger = Settings("g1");
        bigger.players = 4;

        // The wrong secret goes first. It must change nothing, so the game is still there for the
        // right secret to update and then start.
        foreach (string tried in new[] { "wrong", secret })
        {
            string name = (port + 1).ToString();
            // The game is named by its lobby server's port.
            Send(lobby, Message(NETWORK_FUNCTIONS.SEND_PLAYER_COUNT, name, "3", tried));
            Send(lobby, Message(NETWORK_FUNCTIONS.UPDATE_GAME_SETTINGS, name, null, tried, bigger, new HexCellDataList()));
            Send(lobby, Message(NETWORK_FUNCTIONS.SEND_LOBBY_GAMES));
            LobbyGame game = Assert.Single(((LobbyGamesContainer)Reply(lobby).contents).lobbyGameList);
            // Only the right secret sets 3 players and raises the maximum to 4. With the wrong
            // secret the count stays 0 and the maximum 2.
            Assert.Equal(tried == secret ? 3 : 0, game.numPlayers);
            Assert.Equal(tried == secret ? 4 : 2, game.gs.players);

            Send(lobby, Message(NETWORK_FUNCTIONS.START_GAME, name, null, tried));
            Send(lobby, Message(NETWORK_FUNCTIONS.SEND_LOBBY_GAMES));
            // Starting with the right secret takes the game off the list; the wrong secret leaves
            // it listed.
            Assert.Equal(tried == secret ? 0 : 1, ((LobbyGamesContainer)Reply(lobby).contents).lobbyGameList.Count);
        }
    }

    [Fact]
    public void GoneLobbyServerFreesItsPortAndGame()
    {
        TyrantMatchMakingServer server = Running;
        TcpClient alice = Connect("alice");
        Create(alice, Settings("g1"));
        // One naming the game's port with a wrong secret frees nothing when it goes.
        TcpClient other = Connect("other");
        // This connection claims the game's port with a wrong secret, so it counts as a client
        // without becoming the game's lobby server.
        Send(other, Message(NETWORK_FUNCTIONS.LOBBY_CREATED, (port + 1).ToString(), null, "wrong"));
        // Three clients: alice, the game's lobby server and this one.
        FramesUntil(() => server.clients.Count == 3);
        other.Close();
        FramesUntil(() => server.clients.Count == 2);
        Send(alice, Message(NETWORK_FUNCTIONS.SEND_LOBBY_GAMES));
        Assert.Single(((LobbyGamesContainer)Reply(alice).contents).lobbyGameList);

        Process lobby = Assert.Single(LobbyServers());
        // Killing the process closes its socket, and three frames let the server see the close and
        // free the game and its port.
        lobby.Kill();
        lobby.WaitForExit(5000);
        // Its connection closed with it; the server notices in its next fixed step.
        Frames(3);

        Send(alice, Message(NETWORK_FUNCTIONS.SEND_LOBBY_GAMES));
        Assert.Empty(((LobbyGamesContainer)Reply(alice).contents).lobbyGameList);
        // A new game gets port + 1 again, so the port was freed for reuse.
        Assert.Equal((port + 1).ToString(), Create(alice, Settings("g2")).name);
    }

    [Fact]
    public void UnreadableFrameDropsOnlyThatClient()
    {
        TcpClient tooLong = Connect("tooLong");
        // A length one past the maximum is refused without any body being sent.
        tooLong.GetStream().Write(BitConverter.GetBytes(TyrantServer<LobbyMessage, LobbyMessage>.MaxMessageBytes + 1));
        TcpClient notXml = Connect("notXml");
        // Five bytes that are not XML fail to parse.
        notXml.GetStream().Write(BitConverter.GetBytes(5));
        notXml.GetStream().Write(Encoding.UTF8.GetBytes("hello"));

        foreach (TcpClient dropped in new[] { tooLong, notXml })
        {
            // A socket that polls readable with nothing to read was closed by the server, which is
            // how each drop is seen.
            FramesUntil(() => dropped.Client.Poll(0, SelectMode.SelectRead) && dropped.Available == 0);
        }
        TcpClient bob = Connect("bob");
        Send(bob, Message(NETWORK_FUNCTIONS.SEND_LOBBY_GAMES));
        // A new client is still served, so the bad frames dropped only their senders.
        Assert.Equal(NETWORK_FUNCTIONS.SEND_LOBBY_GAMES, Reply(bob).networkingFunction);
    }

    [Fact]
    public void ClientCutOffMidMessageIsDroppedAndOthersAnswered()
    {
        TyrantMatchMakingServer server = Running;
        TcpClient cut = Connect("cut");
        // The frame promises 1000 bytes, but only 10 are sent before the socket closes.
        cut.GetStream().Write(BitConverter.GetBytes(1000));
        cut.GetStream().Write(new byte[10]);
        cut.Close();

        // The first wait makes sure the server has registered the client, so the second wait
        // cannot pass at once.
        FramesUntil(() => server.clients.Exists(c => c.clientName == "cut"));
        FramesUntil(() => !server.clients.Exists(c => c.clientName == "cut"));
        TcpClient bob = Connect("bob");
        Send(bob, Message(NETWORK_FUNCTIONS.SEND_LOBBY_GAMES));
        Assert.Equal(NETWORK_FUNCTIONS.SEND_LOBBY_GAMES, Reply(bob).networkingFunction);
    }

    [Fact]
    public void StringMessagesAreReadAsTheyAreWritten()
    {
        // Set on the running server, so this connection uses length-prefixed strings instead of
        // byte frames.
        Running.serverSettings.stringMessages = true;
        // This socket is not made by Connect, so no name is sent first; it is still added for
        // Dispose to close.
        TcpClient bob = new TcpClient("127.0.0.1", port);
        sockets.Add(bob);
        // BinaryWriter.Write(string) prefixes the UTF-8 text with its length as a 7-bit encoded
        // integer, which BinaryReader.ReadString reads back.
        new BinaryWriter(bob.GetStream()).Write(Message(NETWORK_FUNCTIONS.SEND_LOBBY_GAMES).ToXML());

        // This socket has no receive timeout, so waiting for bytes first keeps the read from
        // blocking.
        FramesUntil(() => bob.Available > 0);
        LobbyMessage reply = (LobbyMessage)new LobbyMessage().LoadFromXML(new BinaryReader(bob.GetStream()).ReadString());
        Assert.Equal(NETWORK_FUNCTIONS.SEND_LOBBY_GAMES, reply.networkingFunction);
    }

    private static TyrantMatchMakingServer Running => UnityEngine.GameObject.Find("MatchMakingServer").GetComponent<TyrantMatchMakingServer>();

    private TcpClient Connect(string name)
    {
        TcpClient client = new TcpClient("127.0.0.1", port);
        // A ten-second receive timeout makes a missing reply fail the read instead of hanging the
        // test.
        client.ReceiveTimeout = 10000;
        sockets.Add(client);
        // The name goes first; it is what the server records as the client name and shows as the
        // host of games this client creates.
        Send(client, Message(NETWORK_FUNCTIONS.SEND_NAME_CODE, message: name));
        return client;
    }

    /// <summary>Asks for a new game and waits out the lobby server's handshake.</summary>
    private static LobbyMessage Create(TcpClient client, GameSettings settings)
    {
        // The settings ride in contents and an empty cell list in contents2.
        Send(client, Message(NETWORK_FUNCTIONS.SEND_GAME_CODE, contents: settings, contents2: new HexCellDataList()));
        return Reply(client);
    }

    /// <summary>
    /// Two players, map size 5, speed 5 and empty metas; the password is null unless given.
    /// </summary>
    private static GameSettings Settings(string name, string password = null) => new GameSettings
    {
        gameName = name, gamePassword = password, players = 2, mapSize = 5, gameSpeed = 5,
        jobsMeta = new JobsMeta(), abilitiesMeta = new AbilitiesMeta(), effectsMeta = new EffectsMeta(), passivesMeta = new PassivesMeta()
    };

    private static LobbyMessage Message(NETWORK_FUNCTIONS function, string name = null, string message = null,
        string secret = null, TyrantSerializable contents = null, TyrantSerializable contents2 = null) =>
        new LobbyMessage { networkingFunction = function, name = name, message = message, secret = secret, contents = contents, contents2 = contents2 };

    private static string Arg(Process process, string name)
    {
        // Linux lists a process's arguments in /proc/<pid>/cmdline separated by NUL bytes, and the
        // value is the entry after the flag. If the flag is missing, IndexOf gives -1 and entry 0
        // comes back.
        string[] args = File.ReadAllText("/proc/" + process.Id + "/cmdline").Split('\0');
        return args[Array.IndexOf(args, name) + 1];
    }
}
