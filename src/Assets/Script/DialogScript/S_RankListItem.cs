public class S_RankListItem
{
    /// <summary>
    /// 名次，0 表示未上榜
    /// </summary>
    public int Index { get; set; }
    public string nickName;
    public int level;
    public ulong score;
    public string avatar;
}
