/// <summary>
/// The game data of one job: what a unit of it is, can do and looks like.
/// </summary>
public class UnitMeta
{
    public JobUtility.JobEnum job;
    public JobUtility.ArchetypeEnum archetype;
    public string jobName;
    public string jobDescription;
    public float maxHealth;

    public AbilityUtility.AbilityEnum abilityOneId;
    public AbilityUtility.AbilityEnum abilityTwoId;
    public AbilityUtility.AbilityEnum abilityThreeId;
    public AbilityUtility.AbilityEnum abilityFourId;
    /// <summary>Pass for a job without an ultimate.</summary>
    public AbilityUtility.AbilityEnum ultimateId;
    public AbilityUtility.PassiveEnum jobPassiveId;

    /// <summary>Resources folders of the sprite sheets.</summary>
    public string maleSpriteSheet;
    public string femaleSpriteSheet;
    public string maleModelPath;
    public string femaleModelPath;
}
