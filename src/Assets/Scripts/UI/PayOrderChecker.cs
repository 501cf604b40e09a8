using SimpleJson;

/// <summary>
/// 进入游戏世界后，让服务器补发已经支付但还没有到账的订单
/// </summary>
public class PayOrderChecker
{
    public static readonly PayOrderChecker Instance = new PayOrderChecker();

    public void Check()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onPlayerLostOrder", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }
}
