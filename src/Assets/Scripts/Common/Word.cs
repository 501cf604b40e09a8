using System.Collections.Generic;

// 界面文字表
public static class Word
{
    #region 通用
    public const string FAIL = "操作失败";
    public const string UNKNOWNERROR = "未知错误";
    public const string UNKNOWN_ERROR = "未知错误（错误码：{0}）";
    public const string FA_ERROR_PARAMSL = "参数错误";
    public const string WITH_OUT_OP_TARGET = "操作对象不存在";
    public const string TARGET_COUNT_TOO_LESS = "数量不足";
    public const string YOU_CAN_NOT_DO_THIS_OP = "您不能进行此操作";
    public const string YOU_CAN_NOT_DO_THIS_YET = "暂时不能进行此操作";
    public const string YOU_COMPLETE_THIS_ALREADY = "您已经完成过此操作";
    public const string YOU_LEVEL_TOO_LOW = "等级不足";
    public const string YOU_VIP_LEVEL_TOO_LOW = "VIP等级不足";
    public const string TIMER_COOL_DOWN = "操作太频繁，请稍后再试";
    public const string NOT_OPEN = "暂未开放，敬请期待";
    public const string FunctionInValide = "该功能暂不可用";
    public const string QueryQuite = "确定要退出吗？";
    public const string QuiteConfirm = "确定要退出登录吗？";
    public const string DateTimeFormat = "yyyy-MM-dd HH:mm";
    public const string LoadingTip = "正在加载资源，请稍候...";
    public const string GoldName = "金币";
    public const string DiamonName = "钻石";
    public const string TooPoorOnGold = "金币不足";
    public const string TooPoorOnDiamond = "钻石不足";
    public const string NOT_ENOUGH_MONEY = "金币不足";
    public const string UID = "ID：{0}";
    public const string Level = "等级：{0}";
    public const string WanCount = "{0:0.##}万";
    public const string RMBPrice = "￥{0}";
    #endregion

    #region 网络
    public const string RequestTimeOut = "网络连接超时，请检查网络后重试";
    public const string Kick = "您的账号已在其他地方登录，请重新登录";
    public const string KickByServer = "您已被服务器断开连接，请重新登录";
    public const string DisConnectWithServer = "与服务器断开连接";
    public const string NetWorkWarningText = "网络不稳定，正在等待服务器响应...（{0}）";
    public const string QUITEALERT = "连接游戏服务器失败，请稍后再试";
    public const string CHECK_VERSION_ERROR = "版本检查失败，请检查网络后重试";
    public const string UpdateSuggest = "发现新版本，请更新到最新版本";
    #endregion

    #region 登录 注册 账号
    public const string UserServiceAgreement = "请先阅读并同意《用户服务协议》";
    public const string LogInError = "登录失败，请检查网络后重试";
    public const string LOGIN_INVALID = "登录失败，请重新登录";
    public const string RegisterError = "注册失败，请检查网络后重试";
    public const string USERNAME_CANNOT_EMPTY = "用户名不能为空";
    public const string PASSWORD_CANNOT_EMPTY = "密码不能为空";
    public const string PASSWORD_NOT_EQUAL = "两次输入的密码不一致";
    public const string PassWordNotSame = "两次输入的密码不一致";
    public const string USERNAME_OR_PASSWORDMISSING = "用户名或密码不能为空";
    public const string USERNAME_OR_PASSWORD_WRONG = "用户名或密码错误";
    public const string PASSWORD_INVALID_LENGTH = "密码长度不符合要求";
    public const string PASSWORD_TOO_SIMPLE = "密码过于简单";
    public const string USERNAME_INVALID = "名称不合法，请重新输入";
    public const string USERNAME_INVALID_LENGTH = "用户名长度不符合要求";
    public const string USERNAME_HASTOKEN = "该账号已登录";
    public const string ACCOUNT_ALREADY_EXIST = "该账号已存在";
    public const string ACCOUNT_IS_BANED = "该账号已被封停";
    public const string YOU_ARE_BANED = "您的账号已被封停";
    public const string SIMIDMISSING = "无法获取设备信息";
    public const string SIMWITHMAXUSER = "该设备注册的账号数已达上限";
    public const string UID_INVALID = "用户ID无效";
    public const string IP_INVALID = "当前IP地址受限，无法登录";
    public const string PLAYER_NOT_EXIST = "玩家不存在";
    public const string PLAYER_NOT_LOGIN = "玩家未登录";
    public const string SuccessBindAccount = "账号绑定成功";
    public const string HAS_NO_CERTIFICATION = "请先绑定账号";
    public const string ChangePswdFailed = "修改密码失败，请检查网络后重试";
    public const string ChangePswdSuccess = "密码修改成功";
    #endregion

    #region 手机 验证码
    public const string PHONE_NO_CANNOT_EMPTY = "手机号不能为空";
    public const string PHONEMISSING = "缺少手机号码";
    public const string PLAYER_PHONE_NUM_MISSING = "请填写正确的手机号码";
    public const string PhoneNoError = "手机号码错误";
    public const string PleaseEnterPLC = "请输入验证码";
    public const string PHONE_CODE_AUTH_FAIL = "验证码错误或已过期";
    public const string ConfirmCodeError = "验证码错误";
    public const string GetAuthenCode = "获取验证码";
    public const string GetingAuthenCode = "获取中...";
    public const string CanSendAuthenCodeAgain = "{0}秒后重新获取";
    public const string GetPLCError = "获取验证码失败，请稍后再试";
    public const string GetPLCNoMore = "今日获取验证码次数已达上限";
    public const string AuthenCompleted = "手机验证成功";
    #endregion

    #region 个人资料
    public const string NICKNAME_TOO_LONG = "昵称过长";
    public const string NICKNAME_TOO_SHORT = "昵称过短";
    public const string PLAYER_NICKNAME_ALREADY_EXIST = "该昵称已被使用";
    public const string PLAYER_SEX_IS_OUT_RANGE = "性别设置有误";
    public const string PLAYER_PROFILE_MISSING = "玩家资料不存在";
    public const string PLAYER_SIGNATURE_TOO_LONG = "个性签名过长";
    public const string PLAYER_PROFILE_DB_ERR = "玩家资料保存失败";
    public const string PLAYER_IS_NOT_BAND = "您尚未绑定账号，无法修改昵称";
    public const string GetUserInfoFailed = "获取玩家信息失败";
    public const string PickImageFail = "选取图片失败";
    public const string UpLoadFailed = "头像上传失败";
    public const string UpLoadSuccess = "头像上传成功";
    public const string RealNameNameErrro = "请输入正确的中文姓名";
    public const string RealNameNumberError = "请输入正确的身份证号码";
    public const string RealNameOK = "实名认证成功";
    #endregion

    #region 好友
    public const string AddFriendUIDNull = "请输入好友ID";
    public const string InvalideUID = "ID格式不正确";
    public const string AddFriendSuccess = "好友申请已发送";
    public const string HAS_SOCIAL_ALREADY = "对方已经是您的好友";
    public const string HAVE_NO_SUCH_SOCIAL = "该好友不存在";
    public const string SOCIAL_STATUS_NO_ALLOW_THIS = "当前好友状态不允许此操作";
    public const string YOU_CAN_NOT_OP_SELF = "不能对自己进行此操作";
    public const string BLACK_YOU_CAN_NOT_OP_SELF = "不能将自己加入黑名单";
    public const string CAN_FIND_SUCH_PLAYER = "找不到该玩家";
    public const string HAVE_SOCIAL_IGNORE = "该玩家在黑名单中，无法添加";
    public const string DeleteFriendConfirm = "确定删除该好友吗？";
    public const string TRACK_PLAYER_NOT_LOGIN = "好友不在线";
    public const string TRACK_FA_HAVE_NO_TC_ID_IN_SESSION = "好友不在捕鱼房间中";
    public const string TRACK_FA_CAN_NOT_ENTER_PRIVATE_ROOM = "好友在私人房间中，无法追踪";
    public const string TRACK_FA_CAN_NOT_ENTER_ROOM = "无法进入好友所在的房间";
    public const string SendGift = "请输入赠送{0}的数量";
    public const string SendGiftSuccess = "礼物赠送成功";
    #endregion

    #region 邮件
    public const string MailLeftTime = "剩余{0}天{1}小时";
    public const string ConfirmDeleteMail = "确定删除这封邮件吗？";
    public const string DeleteAllMailConfirm = "确定删除全部邮件吗？";
    #endregion

    #region 喇叭 聊天
    public const string LoudSpeakerCanNotEmpty = "喇叭内容不能为空";
    public const string LOUD_SPEAKER_TOO_TIMES = "今日喇叭使用次数已达上限";
    public const string LOUT_SPEAKER_VIP_NOT_ENOUGH = "VIP等级不足，无法使用喇叭";
    public const string LOUDSPEAKER_LENGTH_LIMIT = "喇叭内容过长";
    public const string PleaseTalkLater = "发言太频繁，请稍后再试";
    public const string LEVEL_TOO_LOW_TO_TALK = "等级不足，无法发言";
    #endregion

    #region 背包 商城 兑换
    public const string BAG_CLIENT_ERROR = "道具操作参数错误";
    public const string BAG_NOT_ENOUGH_DIAMON = "钻石不足，请前往商城购买";
    public const string BAG_NOT_ENOUGH_ITEM = "道具数量不足";
    public const string BAG_CAN_NOT_OPERATION = "该道具不能进行此操作";
    public const string BAG_SERVER_ERROR = "暂时无法操作，请稍后再试";
    public const string BAG_UID_NOT_EXIST = "对方ID不存在";
    public const string BAG_BUY_TOTLE_PRICE = "总价：{0}钻石";
    public const string BAG_SELL_TOTLE_PRICE = "总价：{0}金币";
    public const string PropBuyResult = "购买成功";
    public const string PropSellResult = "出售成功，获得{0}金币";
    public const string UIDCAN_NOT_EMPTY = "请输入对方ID";
    public const string CanNotSendSlef = "不能赠送给自己";
    public const string GivePropSuccess = "赠送成功";
    public const string FA_ITEM_NOT_IN_BAG = "背包中没有该道具";
    public const string SellGiftSuccess = "典当成功，获得{0}金币";
    public const string VIPPay = "再充值{0}元即可升级到下一级VIP";
    public const string YOU_ALREADY_NOBLE = "您已经是贵族了";
    public const string PayFailed = "支付未完成";
    public const string PaySuccess = "支付成功";
    public const string TicketNotEnough = "奖券不足，兑换需要{0}";
    public const string TicketIsNotEnough = "奖券不足";
    public const string ConvertSuccess = "兑换成功";
    public const string CDKeyCANNOTEMPTY = "请输入兑换码";
    public const string FA_SPREE_TYPE_NOT_IN_DB = "兑换码无效或已被使用";
    public const string FA_SPREE_TYPE_USED_ALREADY = "您已领取过该类礼包";
    public const string FA_SPREE_CHANNEL_ERROR = "该兑换码不适用于当前渠道";
    public const string FA_SPREE_KEY_TIMEOUT = "兑换码已过期";
    #endregion

    #region 签到 奖励
    public const string IS_SIGNED_ALREADY = "今日已签到";
    public const string IS_GET_SIGN_REWARD_ALREADY = "已领取过签到奖励";
    public const string SINGNIN_CANNOT_NOW = "现在还不能签到";
    public const string LevelUpReward = "恭喜升到{0}级";
    public const string LevelUpReward_Text = "领取（{0}）";
    public const string NobleGiftTitle = "贵族礼包";
    public const string BankruptcyReward = "破产补助 +{0}金币";
    public const string UnLockReward = "解锁{0}倍炮，奖励{1}金币";
    #endregion

    #region 房间
    public const string FA_USER_NOT_EXIST = "玩家不存在";
    public const string FA_CAN_NOT_ENTER_ROOM = "无法进入房间";
    public const string FA_ROOM_CONFIG_ERR = "房间配置错误";
    public const string ROOM_IS_FULL = "房间已满";
    public const string FA_HAVE_NO_TYPE_IN_SESSION = "您不在游戏房间中";
    public const string FA_ERROR_HAVE_NO_TABLE_IN_MANAGER = "房间不存在";
    public const string FA_ERROR_HAVE_NO_ENTITY_IN_MANAGER = "房间数据不存在，请重新进入";
    public const string FA_ERROR_HAVE_NO_ROLE_IN_MANAGER = "玩家不在房间中";
    public const string CAN_NOT_ENTER_FRESHROOM = "您的炮台倍数已超过新手场上限，请前往更高级的场次";
    public const string CanNotEnterHeighRoom = "金币不足，无法进入高级场";
    public const string CAN_NOT_ENTER_HEIGH_MULTI_ROOM = "炮台倍数达到{0}倍才能进入该场次";
    public const string KickFreshMan = "您的炮台倍数已超过新手场上限，即将前往中级场";
    public const string CannonMulitNotEnough = "炮台倍数达到100倍才能进入私人房间";
    public const string PrivateOutOfBuyTimes = "今日购买次数已用完";
    public const string PrivateRoomVIP = "当前VIP等级：VIP{0}";
    public const string PrivateRoomBuyTimes = "今日还可购买{0}次";
    public const string PrivateBuyPrice = "{0}钻石";
    public const string BossDie = "BOSS已被击杀，{0}秒后返回大厅";
    #endregion

    #region 炮台 道具
    public const string MaxCannon = "炮台已达到最高倍数";
    public const string UnlockCannonMulti = "{0}倍炮";
    public const string ChangeMultiOnGoldNotEnough = "金币不足，{0}秒后自动降低炮台倍数";
    public const string ForgingCannonMulitNotEnough = "炮台倍数不足，无法锻造";
    public const string Forging_Daimond = "消耗{0}钻石";
    public const string LackOfDiamon = "钻石不足";
    public const string LackOfMaterial = "锻造材料不足";
    public const string LackOfLuckStone = "幸运石不足";
    public const string VIPLevelNotEnough = "VIP{0}才能使用该道具";
    public const string Crazy_VIP_Not_Enough = "VIP{0}才能使用狂暴";
    public const string LackOfGoldFinger = "点金手数量不足";
    public const string GoldFinger = "请点击要点金的鱼";
    public const string CanNotUserGoldFinger = "该鱼不能使用点金手";
    public const string BombNote = "请点击要轰炸的位置";
    public const string LockNote = "点击鱼可切换锁定目标";
    #endregion

    #region 竞技
    public const string PVPCurrentTimeIsNotSuite = "当前不在比赛开放时间内";
    public const string PVPMiniMulti = "{0}倍炮解锁";
    public const string PVP_Detail = "满{0}人即开赛";
    public const string PVP_FA_CAN_NOT_ENTER_ROOM = "比赛正在结算，暂时无法进入";
    public const string YOU_ARE_ON_PVP_LOCK_STATUS = "您正在比赛中，暂时无法进行此操作";
    #endregion

    #region 牛牛 骰宝 彩金 猜拳 水浒
    public const string WaitOtherBet = "等待闲家下注（{0}）";
    public const string PleaseBet = "请下注（{0}）";
    public const string BullFightBalancing = "结算中...";
    public const string BullFightRest = "休息中，{0}秒后开始下一局";
    public const string BullFightWaitingNextRound = "请等待下一局开始（{0}）";
    public const string BullFightLeaveWarning = "游戏正在进行中，现在离开将不返还已下注的金币，确定离开吗？";
    public const string BULL_FA_USER_NOT_EXIST = "玩家信息不存在，无法进入牛牛房间";
    public const string BULL_FA_CAN_NOT_ENTER_ROOM = "无法进入牛牛房间";
    public const string BULL_ON_DESK_ALREADY = "您已经在座位上了";
    public const string BULL_NOSEAT_PLAYER_COUNT = "无座玩家（{0}人）";
    public const string TakeSeatMoneyRule = "金币达到{0}才能坐下";
    public const string TakeSeatVIPRule = "VIP{0}才能坐下";
    public const string YOU_CAN_NOT_MULTI_ENOUGH = "本局下注达到{0}才能坐下";
    public const string SystemBanker = "系统坐庄";
    public const string IN_QUEUE_ALREADY = "您已在上庄队列中";
    public const string Not_enough_money_2Banker = "金币不足，无法上庄";
    public const string Vip_not_enough_2beBanker = "VIP等级不足，无法上庄";
    public const string BULL_CAN_NOT_LEAVE_BANKER = "您当前不是庄家，无法下庄";
    public const string BULL_BANKER_NOW_CAN_NOT_LEAVE = "本局坐庄中，暂时不能下庄";
    public const string CurrentStateCanNotFellowBanker = "当前阶段不能跟庄";
    public const string FA_FOLLOW_BANKER_ALREADY = "您已经跟庄了";
    public const string Vip_not_enough_FellowBanker = "VIP等级不足，无法跟庄";
    public const string NotEnoughMoneyFellowBanker = "金币不足，无法跟庄";
    public const string FA_OUT_RANGE_ROOM_BANKER_RULE = "超出房间跟庄限额";
    public const string FA_MASTER_BANKER = "您是庄家，不能跟庄";
    public const string FA_OUT_RANGE_ROOM_RULE = "超出房间下注限额";
    public const string CanNotBetNow = "现在不能下注";
    public const string CanNotBetInCurrentStage = "当前阶段不能下注";
    public const string RedPacketHasBeenCrabComplete = "红包已被抢完";
    public const string RedPacketOutOfTime = "红包已过期";
    public const string RedPacketMoney = "抢到{0}金币";
    public const string DiceMaxBetLimit = "最大下注：{0}";
    public const string LotteryCountDown = "{0}秒后开奖";
    public const string FA_YOU_CAN_NOT_MAX = "下注已达上限";
    public const string FingerGuessLeftTime = "剩余时间：{0}秒";
    public const string FINGER_GUESS_YOU_CAN_NOT_DO_THIS_YET = "暂时不能猜拳，请稍后再试";
    public const string WATER_WIN = "赢得{0}金币";
    #endregion

    #region 名称
    // 骰宝下注区域，下标为区域类型
    static readonly string[] DiceTypeNames = { "小", "大", "单", "双", "豹子" };

    // 炮台外观，下标为炮台类型（VIP等级解锁）
    static readonly string[] CannonNames =
    {
        "新手炮台", "青铜炮台", "白银炮台", "黄金炮台", "铂金炮台",
        "钻石炮台", "星耀炮台", "王者炮台", "至尊炮台", "传说炮台",
    };

    // 抽奖道具，键为道具ID
    static readonly Dictionary<int, string> LuckDrawRewardNames = new Dictionary<int, string>
    {
        { (int)DropTypeEnum.Lock, "锁定" },
        { (int)DropTypeEnum.Frozen, "冰冻" },
        { (int)DropTypeEnum.Lamp, "神灯" },
        { (int)DropTypeEnum.Bomb, "炸弹" },
        { (int)DropTypeEnum.Crazy, "狂暴" },
        { (int)DropTypeEnum.GoldFinger, "点金手" },
        { (int)DropTypeEnum.BronzeStone, "青铜石" },
        { (int)DropTypeEnum.SilverStone, "白银石" },
        { (int)DropTypeEnum.GoldStone, "黄金石" },
        { (int)DropTypeEnum.PlatinumStone, "铂金石" },
        { (int)DropTypeEnum.BlackIron, "黑铁" },
        { (int)DropTypeEnum.RedIron, "赤铁" },
        { (int)DropTypeEnum.JinGangStone, "金刚石" },
        { (int)DropTypeEnum.YinSha, "银砂" },
        { 16, "话费" },
        { (int)DropTypeEnum.Gold, GoldName },
        { (int)DropTypeEnum.Diamond, DiamonName },
        { (int)DropTypeEnum.Fragment, "奖券" },
    };

    public static string GetDiceTypeName(int type)
    {
        if (type < 0 || type >= DiceTypeNames.Length)
        {
            return string.Empty;
        }
        return DiceTypeNames[type];
    }

    public static string GetCannonName(int cannonType)
    {
        if (cannonType < 0 || cannonType >= CannonNames.Length)
        {
            return string.Empty;
        }
        return CannonNames[cannonType];
    }

    public static string GetLuckDrawRewardName(int id)
    {
        string name;
        if (LuckDrawRewardNames.TryGetValue(id, out name))
        {
            return name;
        }
        return string.Empty;
    }
    #endregion
}
