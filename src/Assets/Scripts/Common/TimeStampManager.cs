/// <summary>
/// 服务器时间（毫秒）：设置一次服务器时间后，按本机时钟推算当前的服务器时间
/// </summary>
public class TimeStampManager
{
    static long _offset;

    public static long ServerTime
    {
        set { _offset = value - Utility.NowTimeStamp; }
    }

    public static long Now
    {
        get { return Utility.NowTimeStamp + _offset; }
    }
}
