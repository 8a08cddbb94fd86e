/// <summary>
/// A sprite in Resources: a sheet's frame by index, or a standalone sprite when index is
/// negative.
/// </summary>
public struct SpriteRef
{
    public string path;
    public int index;

    /// <summary>An unset reference (no path) stands for no sprite.</summary>
    public bool IsSet
    {
        get { return !string.IsNullOrEmpty(path); }
    }
}
