/// <summary>
/// Names the four team types; Red, first, is value 0.
/// </summary>
public static class TeamUtility
{
    public enum TeamType
    {
        Red,
        Blue,
        Green,
        Yellow,
    }
}
