using UnityEngine;

/// <summary>Shows the acting turn's clock, beside the turn list.</summary>
public class TurnTimerView : MonoBehaviour
{
    public void Init(BattleManager bm)
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }
}
