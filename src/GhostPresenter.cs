/// <summary>
/// Raises a ghost over each unit whose death has been shown, once per death.
/// </summary>
public class GhostPresenter
{
    /// <summary>Records that unitId's death has been shown, so it gets its ghost.</summary>
    public void DeathShown(int unitId)
    {
        throw new System.NotImplementedException(); // issue 12: Battle: hits, heals, notices and deaths show
    }

    /// <summary>Forgets every shown death, so the next restore raises them again.</summary>
    public void ForgetDeaths()
    {
        throw new System.NotImplementedException(); // issue 12: Battle: hits, heals, notices and deaths show
    }

    public void Refresh(BattleManager bm)
    {
        throw new System.NotImplementedException(); // issue 12: Battle: hits, heals, notices and deaths show
    }
}
