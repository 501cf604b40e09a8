/// <summary>
/// Drop kinds numbered in bands: skills 1 to 5, persistent items 6 to 14, others 1000 up.
/// </summary>
public enum DropTypeEnum
{
    // 个人技能 
    Lock = 1, Frozen = 2, Lamp = 3, Bomb = 4, Crazy,
    // 个人持久道具 
    GoldFinger, BronzeStone, SilverStone, GoldStone, PlatinumStone, BlackIron, RedIron, JinGangStone, YinSha,
    // 其他道具类型 
    Gold = 1000, Diamond = 1001, Fragment = 1002, // 奖券 
}
