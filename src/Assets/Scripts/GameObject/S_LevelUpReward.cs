public class S_LevelUpReward
{
    public int cid;
    public int level;
    public DropInfo reward;
}
