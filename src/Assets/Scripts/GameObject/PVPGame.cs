/*
 * Game controller for PVP tables. On start it registers events, polls the rank every second and
 * enters the table described by the global context. It also starts the countdown when the selected
 * match config asks for it. Rank replies refresh the leaderboard and the remaining time. The
 * balance message ends the round with a result dialog, and after it no wait dialog is raised when
 * bullets fail for lack of money. Cannon changes for the local player get an upgrade effect.
 */
using Newtonsoft.Json;
using SimpleJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Pomelo.DotNetClient;
using UniRx;

public class PVPGameControler : GameControler
{
    public PVPRank RankControl;
    public Text LeftTime;
    public PVPBulletCount LeftBulletCount;
    public PVPBulletCount RightBulletCount;
    public Transform _WaitPVPCompleted;
    public CountDown CountDownControler;
    bool _hasBalanceAlready;
    public override bool IsPVP
    {
        get
        {
            return true;
        }
    }

    protected override void onGetPlayerCheckRank(JsonObject json)
    {
        // The timer field arrives in milliseconds.
        List<S_PVPRankItem> rankList = JsonConvert.DeserializeObject<List<S_PVPRankItem>>(json["rankList"].ToString());
        int timer = Convert.ToInt32(json["timer"].ToString());
        TimerEclipse(timer);
        RankControl.SetData(rankList);
    }

    IEnumerator GetRankInfo()
    {
        // Polls forever and stops only with the component's coroutines.
        while (true)
        {
            GetPVPRank();
            yield return new WaitForSeconds(1);
        }
    }

    protected override void OnStart()
    {
        RegisterEvent();
        StartCoroutine(GetRankInfo());

        S_Table table = Global.Instance.Context as S_Table;
        OnEnterTable(GetRoomCacheFromTableInfo(table));

        StartCoroutine(CheckTime());

        // The countdown runs only when a config was selected and its isPvP flag is false.
        if (Global.Instance.SelectedPVPConfig != null && !Global.Instance.SelectedPVPConfig.isPvP)
        {
            StartCoroutine(CountDownControler.Begin());
        }

        // Cleared so the selection is used by this table only.
        Global.Instance.SelectedPVPConfig = null;
    }

    private S_RoomCache GetRoomCacheFromTableInfo(S_Table info)
    {
        S_RoomCache cache = new S_RoomCache();
        cache.table = info;
        // chairId keeps its default when the role list is null or no role matches the local UID.
        if (info.role != null)
        {
            foreach (S_Role item in info.role)
            {
                if (item.uid == Global.Instance.UID)
                {
                    cache.chairId = item.chairId;
                    break;
                }
            }
        }

        return cache;
    }

    private void TimerEclipse(int timer)
    {
        // Converts milliseconds to minutes and seconds: 125000 becomes 125, then 2 and 5, shown as
        // "02:05". The branch below pads seconds under ten.
        timer = timer / 1000;
        int min = timer / 60;
        int sec = timer % 60;
        if (sec < 10)
        {
            LeftTime.text = string.Format("{0:00}:0{1}", min, sec);
        }
        else
        {
            LeftTime.text = string.Format("{0:00}:{1}", min, sec);
        }
    }

    protected override void onPvPBalanceReward(JsonObject json)
    {
        if (Me != null)
        {
            Me.IsAutoFire = false;
        }

        // Stops HandleSendBulletResult from raising the wait dialog once results are in.
        _hasBalanceAlready = true;
        RankControl.gameObject.SetActive(false);
        List<S_PVPBalanceItem> rankList = JsonConvert.DeserializeObject<List<S_PVPBalanceItem>>(json["rewardList"].ToString());
        Transform clone = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.PVPBalance);
        clone.GetComponent<PVPBalance>().SetData(rankList);
    }

    protected override void HandleSendBulletResult(JsonObject json)
    {
        base.HandleSendBulletResult(json);
        // The wait dialog is spawned at most once, since the field stays set afterwards.
        if (_WaitPVPCompleted == null && !_hasBalanceAlready)
        {
            S_SendBulletResult result = JsonConvert.DeserializeObject<S_SendBulletResult>(json.ToString());
            if (result.error && result.code == (int)ServerErrorCode.FA_NOT_ENOUGH_MONEY)//当前炮台正处于升级状态
            {
                Cannon cannon = GetCannonByChairID(result.chairId);
                if (cannon != null && cannon.IsMe)
                {
                    _WaitPVPCompleted = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.WaitPVPCompleted);
                }
            }
        }
    }

    protected override void onChairChangeCannon(JsonObject json)
    {
        int chairId = Convert.ToInt32(json["chairId"].ToString());
        int energyCannon = Convert.ToInt32(json["energyCannon"].ToString());//是否激光炮台
        // The comparison runs before base.onChairChangeCannon, so Me.CurrentEnergyCannon still
        // holds the value from before this message.
        if (chairId == Me.ChairID && Me.CurrentEnergyCannon != energyCannon)
        {
            Transform update = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.CannonUpgrate);
            Transform upup = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.UpUp);
            upup.position = Me.transform.position;
            LeanTween.delayedCall(gameObject, 2, () =>
            {
                DialogFactory.Instance.DeSpwan(update);
                DialogFactory.Instance.DeSpwan(upup);
            });
        }
        base.onChairChangeCannon(json);
    }

    public override void OnReChangeButtonClicked()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        // Opens the shop as SkillControlBase.ShowShopDialog does, setting the global Context to
        // false before the shop spawns.
        Global.Instance.Context = false;
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Shop);
    }
}
