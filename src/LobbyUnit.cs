/// <summary>
/// A unit picked in the lobby.
/// </summary>
public class LobbyUnit
{
    public JobUtility.JobEnum job;
    public GenderUtility.GenderEnum gender;
}
