/*
 * Holds tuning values for the game as public fields, along with paths, names and team metadata,
 * all read from XML. Load opens the file into an XmlDocument, hands its text to LoadFromXML, and
 * LoadFromXML deserializes it and calls RefreshMaps so that teamsMeta can rebuild its map. XML
 * text that comes from somewhere other than a file can go straight to LoadFromXML. Save writes the
 * object back as indented XML with no declaration and no namespace attributes.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable] [SerializeAll]
public class InternalSettings
{
	public float unitHeightOffset;
    public float lifeDrainInitialPenalty;
    public float lifeDrainPerSecondIncrease;
    public float lifeDrainPerSecond;
    public int abilityCombatNumberTimer;
    public int timeDamageCombatNumberTimer;
    public int numberOfVisibleEffects;
    public int visibleEffectsArc;
    public int turnOffUIFrames;
    public float visibleEffectsDistanceFromCenter;
    public float visibleEffectScale;
    public float minimumTurnLength;
    public float catchupMinimumTurnLength;
    public int visionOffset;
    public int visionRadius;
    public int fullVisionRadius;
    public int healthbarAlpha;
    public int combatNumberAlpha;
    public bool captureGameLogs;
    public string hostLogLocation;
    public string gameEventLoaderDir;
    public string trGameName;
    public string trPlayerName;
    public int trTurnStart;
    public float addedJumpHeight;
    public float jumpLerp;
    public TeamsMeta teamsMeta;

    public static InternalSettings Load()
    {
        return Load(DirectoryConstants.INTERNAL_SETTINGS_PATH);
    }

    public static InternalSettings Load(string path)
    {
        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            XmlDocument xml = new XmlDocument();
            // With no resolver, the document does not fetch external resources while it loads.
            xml.XmlResolver = null;
            xml.Load(stream);
            // The parsed document is turned back into a string, so both loading paths deserialize
            // in the same way.
            return LoadFromXML(xml.InnerXml);
        }
    }

    public void Save()
    {
        Save(DirectoryConstants.INTERNAL_SETTINGS_PATH);
    }

    static public InternalSettings LoadFromXML(string xml)
    {
        XmlReaderSettings readerSettings = new XmlReaderSettings();

        XmlReader reader = XmlReader.Create(new StringReader(xml), readerSettings);
        var serializer = new XmlSerializer(typeof(InternalSettings));
        InternalSettings settings = serializer.Deserialize(reader) as InternalSettings;
        // teamsMeta has to be present in the XML, because RefreshMaps calls into it straight after
        // deserializing.
        settings.RefreshMaps();
        return settings;
    }

    public void Save(string path)
    {
        var writerSettings = new XmlWriterSettings();
        writerSettings.Indent = true;
        writerSettings.OmitXmlDeclaration = true;
        using (XmlWriter writer = XmlWriter.Create(path, writerSettings))
        {
            XmlSerializer serializer = new XmlSerializer(this.GetType());

            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            namespaces.Add("", "");
            serializer.Serialize(writer, this, namespaces);
        }
    }

    /// <summary>
    /// teamsMeta does not rebuild its map on its own after deserializing. This is called once per
    /// load.
    /// </summary>
    public void RefreshMaps()
    {
        teamsMeta.RefreshMap();
    }
}
