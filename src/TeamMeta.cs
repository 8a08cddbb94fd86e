using UnityEngine;

/// <summary>
/// One team's look.
/// </summary>
public class TeamMeta
{
    public TeamUtility.TeamType team;
    public Color color;
}
