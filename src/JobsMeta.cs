using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// The game's jobs. The list is what is saved and sent; the maps are rebuilt from it.
/// </summary>
public class JobsMeta
{
    /// <summary>The current game settings' jobs (GameSettings.MakeCurrent).</summary>
    public static JobsMeta instance;

    public List<UnitMeta> jobs = new List<UnitMeta>();

    [XmlIgnore]
    public Dictionary<JobUtility.JobEnum, UnitMeta> jobMap;
    /// <summary>Each archetype's jobs, in list order.</summary>
    [XmlIgnore]
    public Dictionary<JobUtility.ArchetypeEnum, List<UnitMeta>> archetypeMap;

    public void RefreshMaps()
    {
        jobMap = new Dictionary<JobUtility.JobEnum, UnitMeta>();
        archetypeMap = new Dictionary<JobUtility.ArchetypeEnum, List<UnitMeta>>();
        foreach (UnitMeta job in jobs)
        {
            jobMap[job.job] = job;
            if (!archetypeMap.TryGetValue(job.archetype, out List<UnitMeta> archetypeJobs))
            {
                archetypeJobs = new List<UnitMeta>();
                archetypeMap.Add(job.archetype, archetypeJobs);
            }
            archetypeJobs.Add(job);
        }
    }
}
