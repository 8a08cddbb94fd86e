using UnityEngine;

/// <summary>The turn list panel: an entry per unit, in turn order.</summary>
public class TurnListView : MonoBehaviour
{
    public void Init(BattleManager bm)
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }

    /// <summary>Re-ranks the entries after the turn order changed (turnEnded: at a turn's end).</summary>
    public void OrderChanged(bool turnEnded)
    {
        throw new System.NotImplementedException(); // issue 11: Battle: the example battle plays from its start to its end
    }
}
