using UnityEngine;

/// <summary>
/// 游戏常量和服务器地址。ServerURL 来自 Resources/Config/Server.json，其余地址都由它拼出
/// </summary>
public class GameConfig
{
    /// <summary>
    /// 账号服务器（HTTP）的地址
    /// </summary>
    public string ServerURL;

    #region 地址
    public string VERSIONCHECK_URL { get { return ServerURL + "/version/check"; } }
    public string RECORD_LOIGIN_URL { get { return ServerURL + "/login/record"; } }
    public string HG_Login { get { return ServerURL + "/login/channel"; } }
    public string LOGIN_URL { get { return ServerURL + "/login"; } }
    public string WeChatLogin_URL { get { return ServerURL + "/login/wechat"; } }
    public string FastCreate_URL { get { return ServerURL + "/account/fastcreate"; } }
    public string PLCFastCreate_URL { get { return ServerURL + "/account/phonefastcreate"; } }
    public string GetPLCCURL { get { return ServerURL + "/account/smscode"; } }
    public string REGISTER_URL { get { return ServerURL + "/account/register"; } }
    public string PLCREGISTER_URL { get { return ServerURL + "/account/phoneregister"; } }
    public string CHANGE_PSWD_URL { get { return ServerURL + "/account/password"; } }
    public string PutImageURL { get { return ServerURL + "/avatar/{0}"; } }
    public string ChatHistoryURL { get { return ServerURL + "/social/history/{0}"; } }
    public string BullFightRuleURL { get { return ServerURL + "/rule/bullfight"; } }
    public string GetActivityConfigURL { get { return ServerURL + "/config/activity"; } }
    public string FragmentConfigURL { get { return ServerURL + "/config/fragment"; } }

    public string[] HeaderURLs
    {
        get
        {
            var urls = new string[10];
            for (int i = 0; i < urls.Length; i++)
            {
                urls[i] = string.Format("{0}/avatar/default/{1}", ServerURL, i + 1);
            }
            return urls;
        }
    }
    #endregion

    #region 通用
    public int targetFrameRate = 30;
    public int DefaultHeaderID = 1;
    public int Invalid_UID = -1;
    public int MAX_VIP_LEVEL = 10;
    public int SignInVersion = 1;
    public string RedPacketGameObjectName = "RedPacket";
    public int LoudSpeakerItemCount = 20;
    public float LoudSpeakerMoveSpeed = 100f;
    public int TelephoneFare = 16;
    public int GoldDropID = 1000;
    public int DiamondDropID = 1001;
    public int PreferentialRechargeStartID = 37;
    public int PreferentialRechargeEndID = 40;
    #endregion

    #region 捕鱼
    public int LowRoomType = 1;
    public int MiddleRoomType = 2;
    public int HighRoomType = 3;
    public int PrivateRoomType = 0;
    public long EnterHeighRoomLimit = 100000;
    public int MaxCannonMultiInLowRoom = 100;
    public int MAX_CANNONTYPE = 19;
    public float StandAspectRatio = 16f / 9f;
    public float ScreenXMin = -640f;
    public float ScreenXMax = 640f;
    public float ScreenYMin = -360f;
    public float ScreenYMax = 360f;
    public Vector3 InVisiablePosition = new Vector3(10000, 10000, 0);
    public float BulletSpeed = 800f;
    public float BulletSpace = 40f;
    public float BulletInterval = 0.2f;
    public float BulletCheckTime = 3f;
    public long BulletPrepareMaxTime = 200;
    public int CacheMaxBulletCount = 30;
    public float NetOpenRadius = 60f;
    public int CrazyBulletType = 1;
    public int CrazyBulletNetPrefabType = 10;
    public int GoldBuffBulletPrefabType = 11;
    public int DiamondBuffBulletPrefabType = 12;
    public int CannonFireSortOrder = 10;
    public int ScoreSortOrder = 20;
    public float CheckTimeInterval = 5f;
    public float FishLeaveScreenMaxTime = 2f;
    public float ChangeSceenSpeenMultii = 4f;
    public string FishMaterialPath = "Fish/";
    public Color HurtColor = new Color(1f, 0.5f, 0.5f, 1f);
    public int BonusFishType = 6;
    public int BossFishType = 7;
    public int OneNetFishType = 5;
    public int FishTypeCanNotBeGoldFinger = 4;
    public int LightHitType = 1;
    public int BombHitType = 2;
    public long BombCDTime = 10000;
    public long LampCDTime = 10000;
    public int ForgingMinMulti = 100;
    public int ForgingMaxMulti = 10000;
    public int ForgingNeedLuckyStone = 1;
    #endregion

    #region 小游戏
    public float BullFightItemHgiht = 90f;
    public long SystemBankerMoney = 100000000;
    public float DiceMultiTime = 15f;
    public int MaxChipCountInPool = 100;
    public Vector3 WaterSlotLoudSpeakerPosition = new Vector3(0, 300, 0);
    #endregion
}
