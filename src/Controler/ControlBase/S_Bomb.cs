public class S_Bomb
{
    public int chairId;
    public Point position;
    public int multi;
    public long jewel;
}
