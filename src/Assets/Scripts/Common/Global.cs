using System;
using System.Collections.Generic;

/// <summary>
/// 全局数据：登录信息、玩家信息、服务器开关和各场景之间传递的数据
/// </summary>
public class Global
{
    static readonly Global _instance = new Global();

    public static Global Instance
    {
        get { return _instance; }
    }

    #region 登录
    public int UID;
    public string Token;
    public string Host;
    public string Port;
    public string MacAdress;
    public string m_code;
    public bool IsComFomLoginPage;
    public bool IsAuthenRealNumber;
    public bool SetGamePlayerInfo;
    #endregion

    #region 服务器开关
    public bool IsOpen;
    public bool IsSwitch2AiPay;
    public bool IsPayProcessClose;
    public string WebPayUrl;
    public bool? loginAuth = false;
    public int AppMask;
    public int MiniMask;
    public int CasinoVIPLimit;
    public long CasinoGoldLimit;
    #endregion

    #region 玩家
    public S_Player PlayerInfo;
    public List<S_BagItem> BagInfo;
    public bool IsNoble;
    public bool isNeedNobleReward;
    public bool IsDiscount;
    public bool IsNewQuest;
    public bool hasOfflineMessage;
    public bool hasNewSocial;
    public long? PVPBalanceReward;
    public int MaxRankNum;
    #endregion

    #region 配置
    public List<S_TableConfig> TableConfig;
    public List<S_ActivityConfigItem> CarouselConfigInfo;
    public List<S_ActivityConfigItem> ActivityConfigInfo;
    public S_FragmentConfig FragmentConfig;
    public S_PVPTabConfigItem SelectedPVPConfig;
    #endregion

    /// <summary>
    /// 场景之间传递的数据
    /// </summary>
    public object Context;

    public event Action PlayerInfoChanged;
    public event Action BagInfoChanged;

    public void OnPlayerInfoChanged()
    {
        if (PlayerInfoChanged != null)
        {
            PlayerInfoChanged();
        }
    }

    public void OnBagInfoChanged()
    {
        if (BagInfoChanged != null)
        {
            BagInfoChanged();
        }
    }

    /// <summary>
    /// 退出登录时清除玩家数据
    /// </summary>
    public void Dispose()
    {
        UID = 0;
        Token = null;
        PlayerInfo = null;
        BagInfo = null;
        Context = null;
        SelectedPVPConfig = null;
        PVPBalanceReward = null;
        IsNoble = false;
        isNeedNobleReward = false;
        IsDiscount = false;
        IsNewQuest = false;
        hasOfflineMessage = false;
        hasNewSocial = false;
    }
}
