/// <summary>
/// Lists the gender choices; Random comes first, so it is the enum's zero default.
/// </summary>
public static class GenderUtility
{
    public enum GenderEnum
    {
        Random,
        Male,
        Female,
    }
}
