/// <summary>
/// Holds a pattern and a replacement string, written as one badWord XML element.
/// </summary>
public class BadWord
{
    public string regex;
    public string replace;
}
