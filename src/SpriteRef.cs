using System.Xml.Serialization;

/// <summary>
/// A sprite in Resources: a sheet's frame by index, or a standalone sprite when index is
/// negative. Written as attributes, to keep the game data files short.
/// </summary>
public struct SpriteRef
{
    [XmlAttribute]
    public string path;
    [XmlAttribute]
    public int index;

    /// <summary>An unset reference (no path) stands for no sprite.</summary>
    public bool IsSet
    {
        get { return !string.IsNullOrEmpty(path); }
    }
}
