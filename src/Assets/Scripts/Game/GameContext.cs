/// <summary>
/// 进入捕鱼桌子时带的参数：房间类型，或者要追踪的好友
/// </summary>
public class GameContext
{
    public int RoomType;
    public int? TrackUID;
}
