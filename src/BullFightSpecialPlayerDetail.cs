/*
 * Shows a featured player's recent record in one of two modes, "hit" or score, along with today's
 * winnings, and lets the viewer send a friend request. SetData caches the info and fills every
 * field, picking the mode from info.flag. OnAddFriendButtonClicked reads the uid from that cached
 * info, so SetData must come first. OnDispose drops the cache and blanks the avatar and most
 * texts. Friend-request answers are handled the same way as in BullFightPlayerDetail.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SimpleJson;

public class BullFightSpecialPlayerDetail : DialogBase
{
    #region Serialized Fields
    public Image FlagImage;//击中或得分标志
    public Image Avatar;//玩家头像
    public Text NickName;//玩家昵称
    public Text UID;//玩家UID
    public Text RecentBet;//最近过关炮弹数或者倍数
    public Text RecentWin;//最近过关情况，局数或者得分
    public Text TodayWinMoney;//今日赢取金额
    public Text TodayWinTimes;//今日赢取次数
    public Sprite HitSprite;//击中模式标签
    public Sprite ScoreSprite;//得分模式标签
    public Sprite DefaultHeaderSprite;
    #endregion

    #region Private Variables
    /// <summary>
    /// Set by SetData and nulled by OnDispose, so the add-friend button only works in between.
    /// </summary>
    private S_BullFightHeroDetailInfo _detailInfo;
    #endregion

    protected override void OnCreate()
    {
    }

    protected override void OnDispose()
    {
        _detailInfo = null;
        // Puts back the default avatar so a reused dialog does not show the last player's picture.
        // NickName and FlagImage are not reset here; the next SetData overwrites them.
        Avatar.sprite = DefaultHeaderSprite;
        UID.text = string.Empty;
        RecentBet.text = string.Empty;
        RecentWin.text = string.Empty;
        TodayWinMoney.text = string.Empty;
        TodayWinTimes.text = string.Empty;
    }

    public void OnCloseButtonClicked()
    {
        // Closes through DialogBase.Close, not through the factory despawn the other bull-fight
        // panels use.
        Close();
    }

    public void OnAddFriendButtonClicked()
    {
        // Throws NullReferenceException if SetData has not run since the last dispose.
        Requiredsocial(_detailInfo.uid);
    }

    public void SetData(S_BullFightHeroDetailInfo info)
    {
        _detailInfo = info;
        // The comparison is exact and case-sensitive, so any flag other than "hit", null included,
        // selects the score sprite and score texts.
        FlagImage.sprite = info.flag == "hit" ? HitSprite : ScoreSprite;
        AsyncImageDownload.CreateSingleton().SetAsyncImage(info.avatar, Avatar, null, true);
        NickName.text = info.nickname;
        UID.text = string.Format("UID:{0}", info.uid);
        // In hit mode both values are counts with the 局 suffix, for example TwentyMCount 5 shows
        // "5局". Score mode passes the raw numbers through Utility.ConvertNumber2String instead.
        if(info.flag == "hit")
        {
            RecentBet.text = string.Format("{0}局", info.TwentyMCount);
            RecentWin.text = string.Format("{0}局", info.TwentyCount);
        }
        else
        {
            RecentBet.text = Utility.ConvertNumber2String(info.TwentyMulti);
            RecentWin.text = Utility.ConvertNumber2String(info.TwentyScore);
        }
        TodayWinMoney.text = Utility.ConvertNumber2String(info.totalReward);
        TodayWinTimes.text = string.Format("{0}局", info.totalCount);
    }

    protected override void RequiredsocialCallBack(JsonObject json)
    {
        // The same parsing and error mapping as in BullFightPlayerDetail.
        bool error = Convert.ToBoolean(json["error"].ToString());

        if (!error)
        {
            MessageBox.ShowDialog(Word.AddFriendSuccess, MessageBox.StyleEnum.OK, isok => Close());
        }
        else
        {
            int code = Convert.ToInt32(json["code"].ToString());

            string errorMessage = null;
            switch (code)
            {
                case (int)ServerErrorCode.HAS_SOCIAL_ALREADY:
                    errorMessage = Word.HAS_SOCIAL_ALREADY;
                    break;
                case (int)ServerErrorCode.SOCIAL_STATUS_NO_ALLOW_THIS:
                    errorMessage = Word.SOCIAL_STATUS_NO_ALLOW_THIS;
                    break;
                case (int)ServerErrorCode.YOU_CAN_NOT_OP_SELF:
                    errorMessage = Word.YOU_CAN_NOT_OP_SELF;
                    break;
                case (int)ServerErrorCode.CAN_FIND_SUCH_PLAYER:
                    errorMessage = Word.CAN_FIND_SUCH_PLAYER;
                    break;
                default:
                    errorMessage = string.Format(Word.UNKNOWN_ERROR, code);
                    break;
            }

            MessageBox.ShowDialog(errorMessage, MessageBox.StyleEnum.OK, null);
        }

    }

}
