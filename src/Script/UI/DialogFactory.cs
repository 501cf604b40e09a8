using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 窗口工厂
/// </summary>
public class DialogFactory : MonoBehaviour
{
    public enum PrefabTypeEnum
    {
        Bag,                //背包
        RankList,           //排行
        Mail,               //邮件
        MailDetail,         //邮件详情
        Activity,           //活动
        MessageBox,         //消息提示框
        Shop,               //美人计商店
        VIP,                //VIP
        UserDetailInfo,     //用户具体信息
        Setting,            //设置
        BagSellBuy,         //具体的物品信息
        GetReward,          //获取慢天星奖励
        GiveProp,           //赠送道具
        SelectHeader,       //编辑头像，选择头像
        PrivateRoom,        //私人房
        Equipment,          //DIY
        UnlockCannonMulti,  //解炮台锁
        LevelFX,            //升级特效
        LevelUpReward,      //升级奖励
        SignIn,             //签到
        LuckyDraw,          //幸运抽奖
        Register,           //注册
        SwitchAccount,      //切换账户
        LogIn,              //登录
        Forging,            //锻造
        Low,                //兑换低档
        Middle,             //兑换中档
        Heigh,              //兑换高档
        NobleGift,          //贵族礼包
        FirstPay,           //首冲
        Converter,          //点石成金
        RankReward,			//排行奖励领取
        BossCommingWarning, //boss来袭
        BindAccount,        //绑定账户
        MessageText,        //消息文本
        Friend,             //好友
        Pawn,               //当铺
        AddFriend,          //添加好友
        FriendAction,       //好友行为
        UserInfo,           //单个用户信息
        SendGift,           //赠送好友礼物
        ChangeNickName,     //改名字
        CasinoEntrance,     //赌场入口
        PayWay,             //支付方式
        HeaderPickWay,      //头像选择方式
        UserServiceAgreement,//provider service agreement
        ConvertCode,        //推广码
        LoudSpeakerSender,  //小喇叭发送面板
        LotteryTrend,       //开奖走势
        LotteryRankList,    //中奖排行榜
        GoldQuickPay,       //金币快捷支付窗口
        VIPQuickPay,        //VIP快捷支付窗口
        DiamonQuickPay,     //钻石快捷支付窗口
        ChangePassword,     //修改密码
        Competitive,        //竞技模式
        CompetitiveRule,    //竞技模式规则介绍
        PVPBalance,         //PVP结算面板
        WaitPVPCompleted,   //等待PVP结算框
        UpUp,               //加迁界面
        CannonUpgrate,      //炮台升级
        PVPRewardGoldFly,   //PVP获取奖励飞到货币界面
        RealName,           //实名认证
        Fragment,       //捕鱼牌
        FragmentDetail, //捕鱼牌详情界面
        FingerGuess,    //猜拳
        FingerGuessBalanceAnimation, //猜拳结算界面
        FingerGuessEntrance,    //猜拳房间选择界面
        FragmentSend, //捕鱼牌送牌界面，可能是赠送，也可能是购买，也可能是交易
        FruiteMachine,  //水果机游戏
        FruiteMachineBalanceAnimation,  //水果机游戏结算界面
        FruiteMachineEntrance,  //水果机入口界面（房间选择界面）
        Task,   //日常任务
        EnergyBarBalance,   //能量条结算界面
        WeeklySignIn,   //七天签到界面
        NewActivity,    //活动界面
        LowGoldQuickPay,  //低级金币快捷支付
        MiddleGoldQuickPay, //中级金币快捷支付
        HighGoldQuickPay, //高级金币快捷支付
        LowDiamonQuickPay, //低级钻石快捷支付
        MiddleDiamonQuickPay,    //中级钻石快捷支付
        HighDiamonQuickPay,     //高级钻石快捷支付
        PreferentialRecharge,   //优惠充值
        MobileRegister,     //手机注册换行界面
        MobileRegisterAccount,
        MobileFastCreate,   //手机快速创建界面
        RegisterAccount,    //注册帐号
        ImageAuthenCode,    //图形验证码
    }

    Stack<Transform> _dialogStack = new Stack<Transform>();

    /// <summary>
    /// 对话栈，用来方便的查询当前打开的对话框，方便管理
    /// </summary>
    public Stack<Transform> DialogStack
    {
        get
        {
            return _dialogStack;
        }
    }

    /// <summary>
    /// 静态实例
    /// </summary>
    public static DialogFactory Instance = null;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// 根据类型生成窗口
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public Transform Spwan(PrefabTypeEnum type)
    {
        Transform t = GetComponent<PathologicalGames.SpawnPool>().Spawn(type.ToString());
        _dialogStack.Push(t);

        DialogBase dialog = t.GetComponent<DialogBase>();
        if (dialog != null)
        {
            dialog.Create();    //创建对象
        }

        t.transform.parent = null;  //设置本身为null
        t.transform.SetParent(transform, false);    //设置新的父节点

        return t;
    }

    /// <summary>
    /// 关闭窗口
    /// </summary>
    /// <param name="trans"></param>
    public void DeSpwan(Transform trans)
    {
        if (this._dialogStack.Count != 0)
        {
            _dialogStack.Pop();
        }

        GetComponent<PathologicalGames.SpawnPool>().Despawn(trans);

        DialogBase dialog = trans.GetComponent<DialogBase>();
        if (dialog != null)
        {
            dialog.Dispose();

            if (dialog.Parent != null)
            {
                this.Spwan(dialog.Parent.Value);
                dialog.Parent = null;
            }
        }
    }

    //ESC返回
    void Update()
    {
        if (Utility.IsPressedEscKey && this._dialogStack != null && this._dialogStack.Count != 0)
        {
            Transform trans = _dialogStack.Peek();
            if (trans != null)
            {
                trans.SendMessage("Close");
            }
        }
    }
}
