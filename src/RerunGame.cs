/// <summary>
/// Holds a single Rerun method, whose body does nothing when called.
/// </summary>
public class RerunGame
{
    public void Rerun()
    {

    }
}
