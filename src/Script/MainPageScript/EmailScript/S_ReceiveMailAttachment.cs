using System.Collections.Generic;

public class S_ReceiveMailAttachment
{
    public List<string> Ids;
    public long modifyMoney;
    public long modifyJewel;
    public List<DropItem> modifyItems;
    public long money;
    public long jewel;
}
