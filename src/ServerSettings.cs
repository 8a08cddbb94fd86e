/*
 * Server configuration read from an XML file: a message-format flag, a logging flag, and sections
 * for the chat, matchmaking and lobby servers.
 */
using System.Xml.Serialization;
using UnityEngine;
using System.IO;

[SerializeAll]
[System.Serializable]
public class ServerSettings
{
    /// <summary>
    /// XmlSerializer maps each nested section to a child element named after its field, such as
    /// chatServer.
    /// </summary>
    public class ChatServer
    {
        public int port;
        public int initialMessageCount;
    }

    public class MatchMakingServer
    {
        public int port;
        public int gameLimit;
    }

    public class LobbyServer
    {
        public int timeoutReset;
        public int timeoutEmpty;
        public int playerLimit;
        public string linuxExec;
        public string windowsExec;
    }

    //Conversion between string xml encoding and proto byte encoding
    //Replace with alternate send and recieve methods to change
    public bool stringMessages;
    public bool networkingLogEnabled;

    public ChatServer chatServer;

    public MatchMakingServer matchMakingServer;

    public LobbyServer lobbyServer;

    public static ServerSettings Load()
    {
        return Load(DirectoryConstants.SERVER_SETTINGS_PATH);
    }
    public static ServerSettings Load(string path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(ServerSettings));
        // The file is opened read-only with FileMode.Open, so a missing file throws instead of
        // falling back to defaults.
        using (var reader = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            return serializer.Deserialize(reader) as ServerSettings;
        }
    }
}
