using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Base of everything written to disk or sent over the network: an XML form, and a byte form
/// for the wire (the XML as UTF-8).
/// </summary>
public class TyrantSerializable
{
    public string ToXML()
    {
        // No declaration and no namespace attributes, like the settings files.
        XmlWriterSettings writerSettings = new XmlWriterSettings();
        writerSettings.OmitXmlDeclaration = true;
        XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
        namespaces.Add("", "");

        StringBuilder xml = new StringBuilder();
        using (XmlWriter writer = XmlWriter.Create(xml, writerSettings))
        {
            // GetType makes a subclass serialize with its own fields.
            new XmlSerializer(GetType()).Serialize(writer, this, namespaces);
        }
        return xml.ToString();
    }

    /// <summary>
    /// Returns a new object of this object's type; this one is left as it was.
    /// </summary>
    public TyrantSerializable LoadFromXML(string xml)
    {
        // XmlReader's defaults refuse DTDs, so a message can't pull in external entities.
        using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
        {
            return (TyrantSerializable)new XmlSerializer(GetType()).Deserialize(reader);
        }
    }

    public byte[] ToByteArray()
    {
        return Encoding.UTF8.GetBytes(ToXML());
    }

    /// <summary>
    /// Returns a new object of this object's type; this one is left as it was.
    /// </summary>
    public TyrantSerializable LoadFromByteArray(byte[] data)
    {
        return LoadFromXML(Encoding.UTF8.GetString(data));
    }
}
