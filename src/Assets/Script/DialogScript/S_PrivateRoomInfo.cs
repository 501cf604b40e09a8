public class S_PrivateRoomInfo
{
    public int currCount;
    public int totalCount;
    public int buyCount;
    public int needJewel;
    public long jewel;
}
