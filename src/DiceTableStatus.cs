public class S_DiceTableStatus
{
    public long userMulti;//玩家压分数
    public int multiCount;//所有玩家压分数
    public int userCount;//玩家人数
    public int timer;//局时间
    public string gameStatus;//当前状态
}
