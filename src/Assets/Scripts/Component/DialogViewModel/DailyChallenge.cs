/// <summary>
/// Friend entry in a social list. Sorting puts unread entries first.
/// </summary>
public class S_Friend : System.IComparable
{
    public bool IsSelected { get; set; }
    /// <summary>
    /// 社交列表ID，对于双方而言这个ID是一样的
    /// </summary>
    public string socialId;
    public int uid;
    public bool unRead;
    public bool online;
    public bool table;
    public string nickname;
    public int sex;
    public string avatar;
    public int vip;

    /// <summary>
    /// Only unRead decides the order. For example, unread versus read gives -1, and any pair with
    /// equal unRead gives 0. List.Sort is not stable, so order within each group may change. A null
    /// or non-S_Friend argument compares as equal.
    /// </summary>
    public int CompareTo(object obj)
    {
        var item = obj as S_Friend;

        if (item == null) return 0;

        if (item.unRead && unRead)
        {
            return 0;
        }
        else if ((!item.unRead && !unRead))
        {
            return 0;
        }
        else if (!item.unRead && unRead)
        {
            return -1;
        }
        else
        {
            return 1;
        }
    }
}

/// <summary>
/// One page of a social list: currPage out of pageTotal pages, with itemTotal entries in all.
/// </summary>
public class S_SocialList
{
    public int pageTotal;
    public int itemTotal;
    public int currPage;
    public int type;
    public System.Collections.Generic.List<S_Friend> socials;
}

/// <summary>
/// Shared reply header: error tells success from failure, and code gives the reason.
/// </summary>
public class S_CallBackPacketHeader
{
    public bool error;
    public int code;
}

public class S_ChatHistory
{
    public string socialId;
    public int source;
    public int point;
    public string msg;
}

public class S_FriendDetail
{
    public int uid;
    public bool isFriendly;
    public string nickname;
    public int sex;
    public int level;
    public string avatar;
    public int vip_level;
    public int cannon;
    public int energy;
    public int bombCount;
    public int beerCount;
    public bool isOnline;
}

public class S_GiftConfig
{
    public int id;
    public string name;
    public int itemId;
    public int money;
    public int jewel;
    public int price;
    public int coinType;
    public int type;
    public int mailId;
}

public class S_SocialInfo
{
    public S_FriendDetail playerInfo;
    public System.Collections.Generic.List<S_GiftConfig> giftConfig;
    public int chairId;
    public string socialId;
}

public class S_PawnItem
{
    public int id;
    public int count;
    public string name;
    public int price;
}

/// <summary>
/// Gift sent from chairId to toChairId. The four long fields hold money and jewel values for the
/// giver and the target.
/// </summary>
public class S_TableGift
{
    public int chairId;
    public int toChairId;
    public int giftId;
    public int count;
    public long giverMoney;
    public long giverJewel;
    public long targetMoney;
    public long targetJewel;
}

public class S_RoleRefresh
{
    public int chairId;
    public S_Role role;
    public long modifyMoney;
    public long modifyJewel;
}
