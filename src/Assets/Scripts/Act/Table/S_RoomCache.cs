public class S_RoomCache
{
    public int chairId;
    public S_Table table;
}
