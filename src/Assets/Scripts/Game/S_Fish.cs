public class S_Fish
{
    public int id;
    public int fishType;
    public int pathId;
    public float speed;
    public long createTime;
    public long pathDelay;
    public long startDuration;
    public long endDuration;
    public float offsetX;
    public float offsetY;
    public bool isOneNet;
    public bool isPSR;
    public bool isSummon;
}
