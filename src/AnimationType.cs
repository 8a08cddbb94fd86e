// The animator states a unit or object plays; each name is passed to StartAnimation as the state name.
public enum AnimationType
{
    IDLE,
    MOVE,
    ATTACK,
    CAST,
    DEATH
}
