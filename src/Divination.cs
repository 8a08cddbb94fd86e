using System.Collections.Generic;

// The local player's locked prediction of the coming turns: the ids of the units expected to act,
// in order.
public class Divination
{
    public List<int> lockedTurns = new List<int>();

    public void Forget()
    {
        lockedTurns.Clear();
    }

    // A turn ended and unitId acts next. True while that turn is the next one of the locked
    // prediction, which then moves on by one; a turn the prediction did not foresee ends it.
    public bool TurnEnded(int unitId)
    {
        if (lockedTurns.Count == 0 || lockedTurns[0] != unitId)
        {
            lockedTurns.Clear();
            return false;
        }
        lockedTurns.RemoveAt(0);
        return true;
    }
}
