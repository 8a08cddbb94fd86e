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
}
