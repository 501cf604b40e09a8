/// <summary>
/// Plain data holder pairing a chair and user with a reward time and type.
/// </summary>
public class S_SuddenRewardInfo
{
    public int chairId;
    public int uid;
    public int rewardTime;
    public int rewardType;
}
