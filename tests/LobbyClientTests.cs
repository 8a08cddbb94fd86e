/*
 * Drives the lobby scene's games list and its create and join panels against the matchmaking
 * server and the lobby server it starts, both stepped by the test loop. UI objects are found by
 * path, and their handlers are invoked as clicks would invoke them. One client creates a game,
 * then its objects are switched off and a second scene joins that game, so both clients share the
 * process but keep their own objects. Every server reply lands only after later frames, so checks
 * wait with FramesUntil. Dispose stops the servers after every test.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The lobby's games list, create and join, against the matchmaking server run in the
/// same loop on a free loopback port and the lobby server stand-in it starts.
/// </summary>
public class LobbyClientTests : IDisposable
{
    /// <summary>
    /// Every path below starts from the lobby panel; Join and Create extend it to the panel that
    /// holds their fields.
    /// </summary>
    const string Lobby = "main canvas/main panel/right panel/game lobby panel/";
    const string Join = Lobby + "JoinCustomGameCanvas/JoinCustomGamePanel/";
    const string Create = Lobby + "CreateCustomGameCanvas/CreateCustomGamePanel/";

    public void Dispose()
    {
        TestWorld.StopServers();
    }

    /// <summary>
    /// Each helper throws if the path finds nothing or the object lacks the component, so a renamed
    /// object fails the test at once.
    /// </summary>
    static void Set(string path, string text) => GameObject.Find(path).GetComponent<InputField>().text = text;

    static void Click(string path) => GameObject.Find(path).GetComponent<Button>().onClick.Invoke();

    static Text Error() => GameObject.Find(Join + "ErrorText").GetComponent<Text>();

    [Fact]
    public void OneCreatesAGameAndAnotherFindsAndJoinsIt()
    {
        string root = TestWorld.Fresh();
        string path = DirectoryConstants.SERVER_SETTINGS_PATH;
        // Networking logging is switched on in the settings file before the server starts, so the
        // log read at the end exists. The replace only matches that exact false tag text.
        File.WriteAllText(path, File.ReadAllText(path).Replace("<networkingLogEnabled>false", "<networkingLogEnabled>true"));
        TestWorld.Server();

        // Client A creates Alpha and gets into its lobby.
        TestWorld.Load("SALTMasterRoom");
        // Renamed after the client's start: the game is listed under the new name.
        MasterSettings.instance.userSettings.playerName = "Ann";
        Set(Create + "Changeable/GameNameInputField", "Alpha");
        Set(Create + "Changeable/GamePasswordInputField", "pw");
        // The speed slider's label reads 405 ms before it is moved. The 10 set next shows up later
        // as Game Speed: 10 in the info panel.
        Assert.Equal("405 ms", GameObject.Find(Create + "GameSpeed/SliderText").GetComponent<Text>().text);
        GameObject.Find(Create + "GameSpeed/Slider").GetComponent<Slider>().value = 10;
        Click(Create + "CreateButton");
        TestWorld.FramesUntil(() => TyrantGameAndLobbyClient.instance.lobbyServer != null);
        Assert.True(TyrantGameAndLobbyClient.instance.lobbyServer.Connected);
        Assert.Equal("Alpha", TyrantGameAndLobbyClient.instance.gameSettings.gameName);
        // The creator gets a non-zero host id, while the joiner's id stays 0.
        Assert.NotEqual(0, TyrantGameAndLobbyClient.instance.hostId);
        // The stand-in reports A to the server before B looks.
        TestWorld.FramesUntil(() => TestWorld.Listed("Alpha").numPlayers == 1);

        // Client B, a new user in a new lobby scene; A's client stays in Alpha, as on its own machine.
        GameObject.Find("Clients").SetActive(false);
        MasterSettings.instance.userSettings.playerName = "Bob";
        // A new master room gives Bob's client its own lobby objects. One frame lets it start
        // before the list is polled.
        SceneMaster.GoToMasterRoom();
        EngineLoop.Frame();
        Transform list = GameObject.Find(Join + "GamesPanel/GamesList").transform;
        // A row can exist before its text fields are bound, so the wait needs both the single
        // child and a non-null name text.
        TestWorld.FramesUntil(() => list.childCount == 1 && list.GetChild(0).GetComponent<LobbyGameDisplay>().gameNameText != null);
        LobbyGameDisplay row = list.GetChild(0).GetComponent<LobbyGameDisplay>();
        Assert.Equal("Alpha", row.gameNameText.text);
        // One of two places is taken. The password shows only as True, never as its text.
        Assert.Equal("1 / 2", row.numPlayersText.text);
        Assert.Equal("True", row.passwordProtectedText.text);

        GameObject info = GameObject.Find(Join + "GamesPanel/Game Info Panel");
        // The info panel is hidden by a zero scale rather than by being inactive, so it can still
        // be found by path.
        Assert.Equal(Vector3.zero, info.transform.localScale);
        // The pointer handlers are called with null event data, with one frame run before each
        // scale check.
        row.OnPointerEnter(null);
        EngineLoop.Frame();
        // Map size 5 and the fog and unique flags are the defaults, since only the name, password
        // and speed were set.
        Assert.Equal(Vector3.one, info.transform.localScale);
        Assert.Equal("Host Name: Ann\nPlayers: 2\nMap Size: 5\nGame Speed: 10\nFog of War: Off\nUnique Archetypes: No\nUnique Classes: No",
            info.GetComponentInChildren<Text>().text);
        row.OnPointerExit(null);
        EngineLoop.Frame();
        Assert.Equal(Vector3.zero, info.transform.localScale);

        // Clicking the row marks it with the selected colour and copies its name into the join
        // field, so the join button acts on that game.
        row.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(row.selectedColor, row.GetComponent<Image>().color);
        Assert.NotEqual(row.unselectedColor, row.selectedColor);
        Assert.Equal("Alpha", GameObject.Find(Join + "JoinGameName").GetComponent<InputField>().text);

        // A wrong password keeps the client out and puts the server's message in the join panel's
        // error text. The retry with the right password connects.
        Set(Join + "JoinPassword", "nope");
        Click(Join + "JoinButton");
        TestWorld.FramesUntil(() => Error().text == "Wrong password.");
        Set(Join + "JoinPassword", "pw");
        Click(Join + "JoinButton");
        TestWorld.FramesUntil(() => TyrantGameAndLobbyClient.instance.lobbyServer != null);
        Assert.True(TyrantGameAndLobbyClient.instance.lobbyServer.Connected);
        Assert.Equal(0, TyrantGameAndLobbyClient.instance.hostId);
        TestWorld.FramesUntil(() => TestWorld.Listed("Alpha").numPlayers == 2);

        // Creating a second Alpha from B's client is refused. The message lands in the same error
        // text the join panel uses.
        Set(Create + "Changeable/GameNameInputField", "Alpha");
        Click(Create + "CreateButton");
        TestWorld.FramesUntil(() => Error().text == "Game name already exists.");

        // The server writes its networking log under Logs in the fresh root, and each handled
        // request appears by its function name.
        string log = File.ReadAllText(Path.Combine(root, "Logs", "TyrantMatchMakingServer-networking.log"));
        Assert.Contains("<networkingFunction>SEND_GAME_CODE</networkingFunction>", log);
        Assert.Contains("<networkingFunction>JOIN_GAME</networkingFunction>", log);
    }

    [Fact]
    public void ARowNamesTheTypeOnlyWithATypeHashAndFlagsAPassword()
    {
        // No server is started; these rows are filled locally.
        TestWorld.Fresh();
        TestWorld.Load("SALTMasterRoom");
        Transform list = GameObject.Find(Join + "GamesPanel/GamesList").transform;
        // One row has a type hash and the password text true; the other has neither.
        LobbyGameDisplay typed = Row(list, "Duel", "abc", "true");
        LobbyGameDisplay plain = Row(list, "Duel", null, null);
        // One frame lets each row fill its texts from its lobbyGame.
        EngineLoop.Frame();

        // The type name is appended after two spaces only when a hash is given. A null password
        // shows as False.
        Assert.Equal("Alpha  [Duel]", typed.gameNameText.text);
        Assert.Equal("True", typed.passwordProtectedText.text);
        Assert.Equal("Alpha", plain.gameNameText.text);
        Assert.Equal("False", plain.passwordProtectedText.text);
    }

    static LobbyGameDisplay Row(Transform list, string typeName, string typeHash, string password)
    {
        // The row comes from the prefab the list uses and is placed under the games list. Its game
        // settings are set directly instead of coming from the server.
        LobbyGameDisplay row = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Prefab/LobbyGameDisplay"), list).GetComponent<LobbyGameDisplay>();
        row.lobbyGame = new LobbyGame();
        row.lobbyGame.gs = new GameSettings { gameName = "Alpha", gameTypeName = typeName, gameTypeHash = typeHash, gamePassword = password, players = 2 };
        return row;
    }
}
