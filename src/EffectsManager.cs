using UnityEngine;

/// <summary>The icons of the effects on one unit (an object per unit under "Effects").</summary>
public class EffectsManager : MonoBehaviour
{
    public BattleUnitManager bum;

    /// <summary>Shows an icon per effect on the unit.</summary>
    public void Refresh()
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }
}
