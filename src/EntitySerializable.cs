// What units and ability objects share: an id, a tile and the animation they last played.
public class EntitySerializable
{
    public int entityId;
    public int gridX;
    public int gridZ;
    public AnimationType lastAnimation;
}
