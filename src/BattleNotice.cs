// A line of text a turn shows over one unit.
public class BattleNotice
{
    public int unitId;
    public string text;
}
