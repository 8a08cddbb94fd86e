using UnityEngine;

/// <summary>An ability object's view on the board (a wall, a cloud, a trap...).</summary>
public class AbilityObjectManager : EntityManager
{
    public AbilityMeta am;
    /// <summary>Played when the object updates; null for objects without one.</summary>
    public ParticleSystem updateParticleSystem;
    /// <summary>Whether the object is drawn (fog of war hides objects the player cannot see).</summary>
    public bool visible;
    public bool lastFrameVisible;

    /// <summary>The object this view shows: the same object as battleEntity.</summary>
    public AbilityObjectSerializable battleObject
    {
        get { return (AbilityObjectSerializable)battleEntity; }
    }

    // Loads the object's model and particle from its ability once; BattleManager calls Start
    // itself and the engine again later.
    public override void Start()
    {
        base.Start();
        if (am != null) return;
        am = MasterSettings.instance.gameSettings.abilitiesMeta.abilityMap[battleObject.abilityType];
        visible = lastFrameVisible = true;
        gridPosition = new HexCoordinates(battleObject.gridX, battleObject.gridZ);
        GameObject model = am.Model();
        if (model != null) Instantiate(model, transform).name = "Model";
        GameObject particle = am.Particle();
        if (particle != null)
        {
            GameObject made = Instantiate(particle, transform);
            made.name = "Particle";
            updateParticleSystem = made.GetComponent<ParticleSystem>();
        }
    }
}
