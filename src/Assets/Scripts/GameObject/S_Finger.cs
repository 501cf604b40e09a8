public class S_Finger
{
    public int chairId;
    public int targetId;
    public int multi;
    public long jewel;
}
