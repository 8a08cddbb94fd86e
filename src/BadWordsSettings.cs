/*
 * Reads and writes a list of BadWord entries as XML through XmlSerializer, with the list stored
 * under a badWords element and one badWord element per entry. The parameterless Load and Save use
 * the fixed settings path, and the overloads take any path.
 */
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

[System.Serializable] [SerializeAll]
public class BadWordsSettings
{
	[XmlArray("badWords")] [XmlArrayItem("badWord")]
	public List<BadWord> badWordList;

    public static BadWordsSettings Load()
    {
        return Load(DirectoryConstants.BAD_WORDS_SETTINGS_PATH);
    }

    public void Save()
    {
        Save(DirectoryConstants.BAD_WORDS_SETTINGS_PATH);
    }

    public static BadWordsSettings Load(string path)
    {
        var serializer = new XmlSerializer(typeof(BadWordsSettings));
        // FileMode.Open throws when the file is missing; no default settings are created here.
        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
        {
            return serializer.Deserialize(stream) as BadWordsSettings;
        }
    }

    public void Save(string path)
    {
        var writerSettings = new XmlWriterSettings();
        writerSettings.Indent = true;
        // The output has no XML declaration, and the blank namespace below keeps the xsi and xsd
        // attributes off the root.
        writerSettings.OmitXmlDeclaration = true;
        using (XmlWriter writer = XmlWriter.Create(path,writerSettings))
        {
            XmlSerializer serializer = new XmlSerializer(this.GetType());

            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops XmlSerializer adding its
            // default namespace declarations.
            namespaces.Add("", "");
            serializer.Serialize(writer, this, namespaces);
        }
    }
}
