public class DropItem
{
    public int id;
    public int count;
}
