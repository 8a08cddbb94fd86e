/*
 * Matchmaking runs on top of the TyrantServer base. Each LobbyMessage is routed by its
 * networkingFunction to a handler, and replies go back through Broadcast. A new-game request
 * reserves a port from a fixed pool, records a LobbyGame under it, and starts a lobby server
 * process with that port, a secret and a host id. That process connects back, proves itself with
 * port and secret, and is sent the settings. Once it confirms them, the creator gets the
 * connection info. A lobby's disconnect frees its port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Collections.Concurrent;
using UnityEngine;
using System.Net.Sockets;
using Debug = UnityEngine.Debug;

public class TyrantMatchMakingServer : TyrantServer<LobbyMessage, LobbyMessage>
{
	/// <summary>
	/// Free game ports. New games take the one at index 0. A failed start puts its port back at the
	/// front, and a lobby's disconnect appends its port at the end.
	/// </summary>
	private List<int> availablePortList;
	/// <summary>
	/// Games currently reserved or running, keyed by the port their lobby server was given.
	/// </summary>
	private Dictionary<int, LobbyGame> usedPorts;

	/// <summary>
	/// Both lists depend on port, so it must be set before MakeAvailablePortList runs. The base
	/// Start calls this before it opens the listener.
	/// </summary>
	protected override void SetPort()
    {
        port = serverSettings.matchMakingServer.port;
        availablePortList = MakeAvailablePortList();
        usedPorts = new Dictionary<int, LobbyGame>();
    }


    protected override void OnIncomingMessage(TyrantServerClient c, LobbyMessage input)
    {

        // A function with no case here is ignored without a reply.
        switch (input.networkingFunction)
        {
            case NetworkingConstants.NETWORK_FUNCTIONS.SEND_GAME_CODE:
                ReceiveNewGameRequestFromPlayer(c, input);
                break;
            case NetworkingConstants.NETWORK_FUNCTIONS.LOBBY_CREATED:
                ReceiveLobbyCreatedConfirmationFromLobby(c, input);
                break;
            case NetworkingConstants.NETWORK_FUNCTIONS.RECEIVE_GAME_SETTINGS:
                ReceiveSettingsConfirmationFromLobby(c, input);
                break;
            case NetworkingConstants.NETWORK_FUNCTIONS.SEND_PLAYER_COUNT:
                ReceivePlayerCountFromLobby(c, input);
                break;
            case NetworkingConstants.NETWORK_FUNCTIONS.UPDATE_GAME_SETTINGS:
                ReceiveNewSettingsFromLobby(c, input);
                break;
            case NetworkingConstants.NETWORK_FUNCTIONS.SEND_LOBBY_GAMES:
                ReceiveGameListRequest(c, input);
                break;
            case NetworkingConstants.NETWORK_FUNCTIONS.SEND_NAME_CODE:
                // This only sets a display name. Lobby identity comes from isLobby, so a numeric
                // name set here never frees a port on disconnect.
                c.clientName = input.message;
                break;
            case NetworkingConstants.NETWORK_FUNCTIONS.JOIN_GAME:
                ReceiveJoinGameRequest(c, input);
                break;
            case NetworkingConstants.NETWORK_FUNCTIONS.START_GAME:
                ReceiveGameStartedFromLobby(c, input);
                break;
        }
    }

    /// <summary>
    /// A player's join request carries the game name in message and any password in secret. On
    /// success the player receives settings, grid and port, but not the lobby secret or host id
    /// that the creator gets.
    /// </summary>
    private void ReceiveJoinGameRequest(TyrantServerClient c, LobbyMessage input)
    {

        // get lobbygame by lobby game name 
        LobbyGame game = FindLobbyGameByGameName(input.message, usedPorts);
        if (game == null)
        {
            LobbyMessage error = new LobbyMessage();
            error.networkingFunction = NetworkingConstants.NETWORK_FUNCTIONS.ERROR;
            error.message = "Game does not exist anymore.";
            Broadcast(error, c);
            return;
        }

        // A password is checked only when the game has a non-empty one.
        if (!string.IsNullOrEmpty(game.gs.gamePassword) && !input.secret.Equals(game.gs.gamePassword))
        {
            LobbyMessage error = new LobbyMessage();
            error.networkingFunction = NetworkingConstants.NETWORK_FUNCTIONS.ERROR;
            error.message = "Wrong password.";
            Broadcast(error, c);
            return;
        }

        LobbyMessage lm = new LobbyMessage();
        lm.networkingFunction = NetworkingConstants.NETWORK_FUNCTIONS.SEND_CONNECTION_INFO;
        lm.contents = game.gs;
        lm.contents2 = game.gridData;
        // The port travels as a decimal string in name, for example 7001 becomes "7001".
        lm.name = game.port + "";

        Broadcast(lm, c);
    }

    /// <summary>
    /// Replies with every game that hasn't started. Each game is rebuilt from its own bytes, then
    /// has its grid removed and any password replaced by the text "true", so the list shows only
    /// that a password exists.
    /// </summary>
    private void ReceiveGameListRequest(TyrantServerClient c, LobbyMessage input)
    {
        List<LobbyGame> game_list = usedPorts.Values.ToList();
        LobbyGamesContainer lgc = new LobbyGamesContainer();
        List<LobbyGame> censored_list = new List<LobbyGame>();

        foreach (LobbyGame cg in game_list)
        {
            LobbyGame copyGame = new LobbyGame();
            // The edits below are made on this rebuilt object, while the check further down reads
            // hasStarted from the stored game cg.
            copyGame = (LobbyGame)copyGame.LoadFromByteArray(cg.ToByteArray());
            copyGame.gridData = null;
            if (!string.IsNullOrEmpty(copyGame.gs.gamePassword))
            {
                copyGame.gs.gamePassword = "true";
            }
            if (!cg.hasStarted)//only uncensored games that havent started
                censored_list.Add(copyGame);
        }
        lgc.lobbyGameList = censored_list;
        LobbyMessage lm = new LobbyMessage();
        lm.contents = lgc;
        lm.networkingFunction = NetworkingConstants.NETWORK_FUNCTIONS.SEND_LOBBY_GAMES;
        Broadcast(lm, c);
    }

    private void ReceiveNewSettingsFromLobby(TyrantServerClient c, LobbyMessage data)
    {
        // Lobby messages identify their game by port in name. A non-numeric name or an unknown
        // port throws here, and the base class catches and logs any exception from
        // OnIncomingMessage.
        int port = Convert.ToInt32(data.name);
        LobbyGame lg = usedPorts[port];
        // A message whose secret doesn't match the game's is ignored silently.
        if (!data.secret.Equals(lg.secret))
            return;

        GameSettings newSettings = (GameSettings) data.contents;
        lg.gs = newSettings;
        lg.gridData = (HexCellDataList)data.contents2;
    }

    /// <summary>
    /// Example: with port 7000 and gameLimit 3 the pool is 7001, 7002, 7003. The matchmaking port
    /// itself is excluded, and a gameLimit of 0 or less gives an empty pool.
    /// </summary>
    private List<int> MakeAvailablePortList()
    {
        List<int> list = new List<int>();
        int lastPort = serverSettings.matchMakingServer.gameLimit +
                       port;

        for (int i = port + 1; i <= lastPort; i++)
        {
            list.Add(i);
        }

        return list;
    }

    private void ReceivePlayerCountFromLobby(TyrantServerClient c, LobbyMessage data)
    {
        int port = Convert.ToInt32(data.name);
        LobbyGame lg = usedPorts[port];

        if (!data.secret.Equals(lg.secret))
            return;

        // The count arrives as text in message and is parsed the same way as the port.
        lg.numPlayers = Convert.ToInt32(data.message);
    }

    private void ReceiveGameStartedFromLobby(TyrantServerClient c, LobbyMessage data)
    {
        int port = Convert.ToInt32(data.name);
        LobbyGame lg = usedPorts[port];

        if (!data.secret.Equals(lg.secret))
            return;

        // Started games drop out of ReceiveGameListRequest's list but keep their port until the
        // lobby disconnects.
        lg.hasStarted = true;
    }

    /// <summary>
    /// This is the last step of creation: the lobby has taken the settings, so the creator, not the
    /// lobby, is sent the connection info.
    /// </summary>
    private void ReceiveSettingsConfirmationFromLobby(TyrantServerClient c, LobbyMessage data)
    {
        int port = Convert.ToInt32(data.name);
        LobbyGame lg = usedPorts[port];

        if (!data.secret.Equals(lg.secret))
            return;

        LobbyMessage lm = new LobbyMessage();
        lm.networkingFunction = NetworkingConstants.NETWORK_FUNCTIONS.SEND_CONNECTION_INFO;
        lm.contents = lg.gs;
        lm.contents2 = lg.gridData;
        lm.name = lg.port + "";
        lm.secret = lg.hostId + ""; //double duty
        lg.pending = false;

        Broadcast(lm, lg.gameCreator);
    }

    /// <summary>
    /// This is called only after the lobby has been registered, and it gives the lobby the settings
    /// and grid stored when the game was requested.
    /// </summary>
    private void SendGameSettingsToLobby(TyrantServerClient c, LobbyMessage data)
    {
        int port = Convert.ToInt32(data.name);
        LobbyGame lg = usedPorts[port];

        if (!data.secret.Equals(lg.secret))
            return;

        LobbyMessage lm = new LobbyMessage();
        lm.networkingFunction = NetworkingConstants.NETWORK_FUNCTIONS.SEND_GAME_SETTINGS;
        lm.contents = lg.gs;
        lm.contents2 = lg.gridData;
        lm.name = lg.port + "";
        lm.secret = lg.secret;

        Broadcast(lm, c);
    }


    /// <summary>
    /// The lobby process sends back the port and secret it was started with, which ties this
    /// connection to its LobbyGame.
    /// </summary>
    private void ReceiveLobbyCreatedConfirmationFromLobby(TyrantServerClient c, LobbyMessage data)
    {
        int port = Convert.ToInt32(data.name);
        LobbyGame lg = usedPorts[port];

        if (!data.secret.Equals(lg.secret))
            return;

        c.clientName = port + ""; //lobbyserver name is set to its connection port for identification elsewhere

        // isLobby lets OnClientDisconnect return this port to the pool.
        c.isLobby = true;

        lg.lobbyServer = c;

        lg.pending = false;
        // The lobby is registered on the game before it is sent the settings, so a later
        // confirmation from it finds lobbyServer already set.
        SendGameSettingsToLobby(c, data);
    }


    private void SendLobbyToGameCreator(LobbyGame lobbyGame)
    {
        TyrantServerClient c = lobbyGame.gameCreator;
        LobbyMessage lm = new LobbyMessage();
        lm.networkingFunction = NetworkingConstants.NETWORK_FUNCTIONS.LOBBY_CREATED;
        lm.name = lobbyGame.port + "";
        Broadcast(lm, c);
    }


    private void ReceiveNewGameRequestFromPlayer(TyrantServerClient c, LobbyMessage data)
    {
        // contents and contents2 must be GameSettings and HexCellDataList, or these casts throw
        // and the base class logs the error.
        GameSettings gs = (GameSettings) data.contents;
        HexCellDataList hcdl = (HexCellDataList) data.contents2;

        // The duplicate-name check runs before validation, so a clashing name is reported even
        // when the settings are also invalid.
        if (GameNameExists(gs.gameName, usedPorts))
        {
            LobbyMessage error = new LobbyMessage();
            error.networkingFunction = NetworkingConstants.NETWORK_FUNCTIONS.ERROR;
            error.message = "Game name already exists.";
            Broadcast(error, c);

            return;
        }

        // Checks run in order and stop at the first failure, so the grid is validated only if the
        // settings pass.
        if (gs.ValidateAgainstSettingsConstantsAndRefresh() && hcdl.ValidateAgainstSettingContants() &&
            !string.IsNullOrEmpty(gs.gameName))
        {
            bool success = SpinOffLobbyServer(c, gs, hcdl);

            if (!success)
            {
                LobbyMessage error = new LobbyMessage();
                error.networkingFunction = NetworkingConstants.NETWORK_FUNCTIONS.ERROR;
                error.message = "Problem creating game. No game server available, try again later.";
                Broadcast(error, c);
            }
        }
        else
        {
            LobbyMessage error = new LobbyMessage();
            error.networkingFunction = NetworkingConstants.NETWORK_FUNCTIONS.ERROR;
            error.message = "Problem creating game. Server validation problem.";
            Broadcast(error, c);
        }
    }


    private static bool GameNameExists(string gameName, Dictionary<int, LobbyGame> lobbyGamesDict)
    {
        // Names are matched exactly and case-sensitively against every game, whether started or
        // not.
        int count = lobbyGamesDict.Where(x => x.Value.gs.gameName.Equals(gameName)).ToDictionary(x => x.Key, x => x.Value).Count;
        return count > 0;
    }

    /// <summary>
    /// Returns the first match in dictionary order, or null when no game has that name.
    /// </summary>
    private static LobbyGame FindLobbyGameByGameName(string gameName, Dictionary<int, LobbyGame> lobbyGamesDict)
    {
        List<LobbyGame> games = lobbyGamesDict.Where(x => x.Value.gs.gameName.Equals(gameName)).ToDictionary(x => x.Key, x => x.Value).Values.ToList();
        
        if (games.Count > 0)
            return games[0];
        
        return null;
    }

    private bool SpinOffLobbyServer(TyrantServerClient c, GameSettings gs, HexCellDataList hcdl)
    {
        // The executable path is resolved from the folder above the data folder. The Linux path
        // replaces it only when the OS reports Linux.
        string exec = Application.dataPath + "/../" + serverSettings.lobbyServer.windowsExec;

        if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform
                .Linux))
        {
            Debug.Log("linux detected..");
            exec = Application.dataPath + "/../" + serverSettings.lobbyServer.linuxExec;
        }
        else
        {
            Debug.Log("linux not detected.." + System.Runtime.InteropServices.RuntimeInformation.OSDescription);
        }

        if (availablePortList.Count <= 0) //gamelimit
        {
            Debug.Log("game limit met. probably shouldn't be happening");
            return false;
        }

        // Takes the port at the front of the list, which is the lowest port until ports start
        // coming back from disconnects.
        int port = availablePortList[0];
        availablePortList.Remove(port);

        LobbyGame lobbyGame = new LobbyGame(port, gs, hcdl, c);
        // The game is recorded before the process starts, so it is already present when the new
        // lobby's LOBBY_CREATED message looks it up by port.
        usedPorts.Add(port, lobbyGame);

        // disposing releases only this handle on the child: the lobby server runs on
        using Process runThis = new Process();

        runThis.StartInfo.Arguments = "--port " + port + " --secret " + lobbyGame.secret + " --hostId " + lobbyGame.hostId;
        // A trailing slash is stripped because a backslash right before the closing quote would be
        // read as an escaped quote by Windows argument parsing.
        runThis.StartInfo.Arguments +=
            " -settingsDir \"" + DirectoryConstants.PUBLIC_SETTINGS_FULL_PATH.TrimEnd('/', '\\') + "\"";

        // Each child logs next to this server's console log, for example
        // TyrantLobbyServer-7001.log. This is skipped when there is no console log path.
        string childConsoleLogDir = string.IsNullOrEmpty(Application.consoleLogPath)
            ? null
            : Path.GetDirectoryName(Application.consoleLogPath);
        if (!string.IsNullOrEmpty(childConsoleLogDir))
        {
            runThis.StartInfo.Arguments +=
                " -logFile \"" + Path.Combine(childConsoleLogDir, "TyrantLobbyServer-" + port + ".log") + "\"";
        }

        runThis.StartInfo.FileName = exec;

        Debug.Log("trying to start app..." + runThis.StartInfo.FileName + " on port " + port + " and host id " + lobbyGame.hostId);
        try
        {
            runThis.Start();
        }
        catch (Exception ex)
        {
            Debug.Log("could not start lobby server " + exec + ": " + ex.Message);
            usedPorts.Remove(port);
            // Rolls the reservation back and returns the port to the front, so the next request
            // tries the same port again.
            availablePortList.Insert(0, port);
            return false;
        }

        // True means only that the process launched. The game's state stays as the constructor
        // left it until the lobby connects and confirms.
        return true;
    }

    protected override void OnClientDisconnect(TyrantServerClient c)
    {
        base.OnClientDisconnect(c);
        int port;
        // Only lobby connections free anything. A player's disconnect leaves the games that player
        // created in place.
        if (c.isLobby && Int32.TryParse(c.clientName, out port))
        {
            // Example: with free ports [7003], the lobby on 7002 leaving gives [7003, 7002], and
            // its game is removed from usedPorts.
            availablePortList.Add(port);
            usedPorts.Remove(port);
        }
    }
}
