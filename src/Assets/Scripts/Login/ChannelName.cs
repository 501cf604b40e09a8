/// <summary>
/// 渠道名，每个渠道的包不同
/// </summary>
public class ChannelName
{
    public const string Name = "official";
}
