/// <summary>
/// Three friend list kinds with ordinal values 0 to 2 in order.
/// </summary>
public enum FriendType
{
    ApplyList,
    GoodFriend,
    BlackList,
}
