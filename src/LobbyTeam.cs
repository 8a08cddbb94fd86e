using System.Collections.Generic;

/// <summary>
/// The units a team has picked in the lobby.
/// </summary>
public class LobbyTeam
{
    public List<LobbyUnit> units = new List<LobbyUnit>();

    public bool ContainsArchetype(JobUtility.ArchetypeEnum archetype)
    {
        foreach (LobbyUnit unit in units)
        {
            // A Random pick has no job yet, so it has no archetype either.
            if (JobsMeta.instance.jobMap.TryGetValue(unit.job, out UnitMeta meta) && meta.archetype == archetype)
            {
                return true;
            }
        }
        return false;
    }

    public bool ContainsJob(JobUtility.JobEnum job)
    {
        foreach (LobbyUnit unit in units)
        {
            if (unit.job == job)
            {
                return true;
            }
        }
        return false;
    }
}
