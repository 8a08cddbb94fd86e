/*
 * Holds the client's connection settings: an ip and port each for the chat and matchmaking
 * clients, a stringMessages flag and an optional log-upload URL. They are read from and written to
 * XML with XmlSerializer. The parameterless Load and Save use the fixed client settings path.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

[System.Serializable] [SerializeAll]
public class ClientSettings
{
	public ChatClient chatClient;
	public MatchMakingClient matchMakingClient;
    public bool stringMessages;

    /// <summary>
    /// The log-upload URL from ClientSettings.xml, or null when none is
    /// configured.
    /// </summary>
    public string logUploadUrl;

    /// <summary>
    /// An empty element such as &lt;logUploadUrl&gt;&lt;/logUploadUrl&gt; deserializes to "", which
    /// returns null here like a missing one.
    /// </summary>
    public string GetLogUploadUrl()
    {
        if (!string.IsNullOrEmpty(logUploadUrl)) return logUploadUrl;
        return null;
    }

	public static ClientSettings Load()
	{
		return Load(DirectoryConstants.CLIENT_SETTINGS_PATH);
	}

    public void Save()
    {
        Save(DirectoryConstants.CLIENT_SETTINGS_PATH);
    }

    public static ClientSettings Load(string path)
    {
        var serializer = new XmlSerializer(typeof(ClientSettings));
        // A missing file throws from FileMode.Open instead of producing defaults.
        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            return serializer.Deserialize(stream) as ClientSettings;
        }
    }

    public void Save(string path)
    {
        var writerSettings = new XmlWriterSettings();
        writerSettings.Indent = true;
        writerSettings.OmitXmlDeclaration = true;
        // Writes indented XML with no declaration and no xsi or xsd attributes on the root.
        using (XmlWriter writer = XmlWriter.Create(path,writerSettings))
        {
            XmlSerializer serializer = new XmlSerializer(this.GetType());

            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", "");
            serializer.Serialize(writer, this, namespaces);
        }
    }

    /// <summary>
    /// Each nested class becomes a child element holding an ip string and a port number.
    /// </summary>
    public class ChatClient
    {
        public string ip;
        public int port;
    }

    public class MatchMakingClient
    {
        public string ip;
        public int port;
    }
}
