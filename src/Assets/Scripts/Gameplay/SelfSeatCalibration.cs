using UnityEngine;

/// <summary>
/// 座位校准：服务端的桌子是 0、1 号座位在下方（0 左 1 右），2、3 号在上方（2 右 3 左）。
/// 自己坐在 2、3 号时整张桌子旋转 180 度显示，自己就在下方。
/// 客户端座位号（信息板的下标）是旋转后看到的位置。
/// </summary>
public class SelfSeatCalibration
{
    const float CannonPositionX = 320f;
    const float CannonPositionY = -320f;

    /// <summary>
    /// 服务端各座位的炮台位置（标准宽高比下）
    /// </summary>
    static readonly Vector2[] CannonPositions =
    {
        new Vector2(-CannonPositionX, CannonPositionY),
        new Vector2(CannonPositionX, CannonPositionY),
        new Vector2(CannonPositionX, -CannonPositionY),
        new Vector2(-CannonPositionX, -CannonPositionY),
    };

    static SelfSeatCalibration _instance;

    public static SelfSeatCalibration Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SelfSeatCalibration();
            }
            return _instance;
        }
    }

    /// <summary>
    /// 自己坐在上方（2、3 号座位），桌子需要旋转 180 度
    /// </summary>
    public bool NeedFlipSeat { get; set; }

    /// <summary>
    /// 服务端座位号 => 客户端看到的座位号（反过来也一样）
    /// </summary>
    public int GetClientChairID(int chairID)
    {
        if (NeedFlipSeat)
        {
            return (chairID + 2) % 4;
        }
        return chairID;
    }

    public CannonLayoutEnum GetCannonLayoutByID(int chairID)
    {
        int clientChairID = GetClientChairID(chairID);
        if (clientChairID == 0 || clientChairID == 1)
        {
            return CannonLayoutEnum.Down;
        }
        return CannonLayoutEnum.Up;
    }

    /// <summary>
    /// 炮台在屏幕上的位置（标准宽高比下）
    /// </summary>
    public Vector2 GetCannonPosition(int chairID)
    {
        return CalibratePosition2Local(CannonPositions[chairID]);
    }

    /// <summary>
    /// 屏幕上看到的位置 => 服务端桌子上的位置
    /// </summary>
    public Vector2 CalibratePosition2World(Vector2 pos)
    {
        return NeedFlipSeat ? -pos : pos;
    }

    /// <summary>
    /// 服务端桌子上的位置 => 屏幕上看到的位置
    /// </summary>
    public Vector2 CalibratePosition2Local(Vector2 pos)
    {
        return NeedFlipSeat ? -pos : pos;
    }

    /// <summary>
    /// 炮的角度在屏幕与服务端之间转换（两个方向相同）：桌子旋转时转 180 度，结果在 (-180, 180]。
    /// 座位号不影响结果：整张桌子一起旋转。
    /// </summary>
    public float CalibrateAngle(int chairID, float angle)
    {
        if (!NeedFlipSeat)
        {
            return angle;
        }
        angle += 180;
        if (angle > 180)
        {
            angle -= 360;
        }
        return angle;
    }
}
