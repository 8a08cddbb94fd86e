using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Every team's look, kept in InternalSettings. The list is what is saved; the map is rebuilt
/// from it.
/// </summary>
public class TeamsMeta
{
    /// <summary>The last loaded one (RefreshMap).</summary>
    public static TeamsMeta instance;

    public List<TeamMeta> teams = new List<TeamMeta>();

    [XmlIgnore]
    public Dictionary<TeamUtility.TeamType, TeamMeta> teamMap;

    /// <summary>Also makes this the current TeamsMeta, since it runs on every load.</summary>
    public void RefreshMap()
    {
        teamMap = new Dictionary<TeamUtility.TeamType, TeamMeta>();
        foreach (TeamMeta team in teams)
        {
            teamMap[team.team] = team;
        }
        instance = this;
    }
}
