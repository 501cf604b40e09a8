/*
 * Shows the arena entry dialog. SetData binds one tab config to each PVPEntrance by index and
 * selects the last unlocked tab. OnRoomTypeSelectedChanged fills the player count, fee, top three
 * rewards, name and open hours from the chosen config. OnEnterButtonClick checks gold and the
 * open-time windows, then stores the config in Global and loads the game. Opening and closing the
 * dialog switch the background sound. CompetitiveRule is a plain dialog that only closes itself.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Pomelo.DotNetClient;
using UniRx;

/// <summary>
/// 竞技场入口
/// </summary>
public class Competitive : DialogBase
{
    public Text PeopleAccountText;

    public Text EntranceFeeText;

    public Text FirstRewardText;

    public Text SecondRewardText;

    public Text ThirdRewardText;

    public Text EntranceNameText;

    public Text TimeText;

    public GameObject StartButton;

    public List<PVPEntrance> Entrances;

    /// <summary>
    /// Tab configs in the same order as Entrances, so entrance i shows and selects _config[i].
    /// </summary>
    private List<S_PVPTabConfigItem> _config;

    /// <summary>
    /// Config of the selected room. OnRoomTypeSelectedChanged sets it and OnEnterButtonClick reads
    /// it.
    /// </summary>
    private S_PVPTabConfigItem _selectedConfig;

    /// <summary>
    /// 创建界面时处理的动作
    /// </summary>
    protected override void OnCreate()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.PVPSignUp);
    }

    /// <summary>
    /// 销毁界面时处理的动作
    /// </summary>
    protected override void OnDispose()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Main);
    }

    public void SetData(List<S_PVPTabConfigItem> data)
    {
        _config = data;

        if(_config != null)
        {
            for(int i = 0; i < Entrances.Count; ++ i)
            {
                Entrances[i].SetData(_config[i]);
            }
        }

        // Scans backwards from the last entrance so the highest unlocked room starts selected. For
        // example, with entrances 0 and 1 unlocked and 2 locked, room 1 is chosen. If every
        // entrance is locked, nothing is selected and _selectedConfig keeps its previous value.
        for(int i = Entrances.Count - 1; i >= 0; -- i)
        {
            if(Entrances[i].IsLocked)
            {
                continue;
            }
            else
            {
                OnRoomTypeSelectedChanged(i);
                break;
            }
        }
    }

    /// <summary>
    /// 规则按钮
    /// </summary>
    public void OnRuleButtonClicked()
    {
        Transform ruleDialog = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.CompetitiveRule);
        // Records Competitive as the rule dialog's parent before this dialog closes.
        ruleDialog.GetComponent<DialogBase>().Parent = DialogFactory.PrefabTypeEnum.Competitive;

        Close();
    }

    /// <summary>
    /// 选择不同难度的房间
    /// </summary>
    /// <param name="roomID"></param>
    public void OnRoomTypeSelectedChanged(int roomID)
    {
        // All entrances are cleared first so that only one border is shown.
        foreach(PVPEntrance entrance in Entrances)
        {
            entrance.IsSelected = false;
        }

        // A locked room can still be viewed, but its start button is hidden.
        StartButton.SetActive(!Entrances[roomID].IsLocked);
        Entrances[roomID].IsSelected = true;
        _selectedConfig = _config[roomID];

        PeopleAccountText.text = _selectedConfig.count.ToString();
        EntranceFeeText.text = Utility.ConvertNumber2String(_selectedConfig.gold);
        // Reward indices 0 to 2 expect the config to list at least three rewards.
        FirstRewardText.text = Utility.ConvertNumber2String(_selectedConfig.reward[0].count);
        SecondRewardText.text = Utility.ConvertNumber2String(_selectedConfig.reward[1].count);
        ThirdRewardText.text = Utility.ConvertNumber2String(_selectedConfig.reward[2].count);
        EntranceNameText.text = _selectedConfig.name;

        TimeText.text = GetOpenTime(_selectedConfig.openTime);
    }

    /// <summary>
    /// 清除显示内容
    /// </summary>
    private void Clean()
    {
        PeopleAccountText.text = string.Empty;
        FirstRewardText.text = string.Empty;
        SecondRewardText.text = string.Empty;
        ThirdRewardText.text = string.Empty;
        EntranceNameText.text = string.Empty;
        TimeText.text = string.Empty;
    }

    /// <summary>
    /// Joins every window as " h:mm-h:mm", each with a leading space. For example, 9:05 to 11:30
    /// and 20:00 to 22:00 give " 9:05-11:30 20:00-22:00". Hours are not padded, and an empty list
    /// gives an empty string.
    /// </summary>
    private string GetOpenTime(List<S_PVPTime> openTime)
    {
        string result = string.Empty;
        foreach(S_PVPTime time in openTime)
        {
            string period = string.Format(
                " {0}:{1}-{2}:{3}", time.start.hour,
                GetMinTimeString(time.start.min), 
                time.end.hour, 
                GetMinTimeString(time.end.min));
            result += period;
        }

        return result;
    }

    /// <summary>
    /// Pads minutes below 10 with one zero, so 5 becomes "05" and 30 stays "30".
    /// </summary>
    private string GetMinTimeString(int min)
    {
        if (min >= 10)
        {
            return min.ToString();
        }
        else
        {
            return string.Format("0{0}", min);
        }
    }

    /// <summary>
    /// 点击确认按钮
    /// </summary>
    public void OnEnterButtonClick()
    {
        // Gold is checked before the time window, so a player short of gold sees the gold message
        // even outside opening hours.
        if (Global.Instance.PlayerInfo.money < _selectedConfig.gold)
        {
            MessageBox.ShowDialog(Word.TooPoorOnGold, MessageBox.StyleEnum.OK);
            return;
        }

        // A null or empty openTime list means the room is always open. Otherwise the room opens
        // when any window contains the current time, and a null entry counts as open.
        if (_selectedConfig.openTime != null && _selectedConfig.openTime.Count > 0)
        {
            if(!_selectedConfig.openTime.Exists(time => time == null || CheckInTime(time.start.hour, time.start.min, time.end.hour, time.end.min)))
            {
                MessageBox.ShowDialog(Word.PVPCurrentTimeIsNotSuite, MessageBox.StyleEnum.OK);
                return;
            }
        }

        Global.Instance.SelectedPVPConfig = _selectedConfig;
        SceneControler.Go2GameLoading();
    }

    /// <summary>
    /// Builds today's start and end from the given hours and minutes and compares the current local
    /// time against them strictly. At exactly the start or end minute the result is false. A window
    /// whose end is earlier than its start, such as 22:00-02:00, never contains the current time.
    /// </summary>
    public bool CheckInTime(int startHur, int startMin, int endHur, int endMin)
    {
        DateTime start = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, startHur, startMin, 0);
        DateTime end = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, endHur, endMin, 0);

        return DateTime.Now > start && DateTime.Now < end;
    }
}

/// <summary>
/// 竞技场规则对话框
/// </summary>
public class CompetitiveRule : DialogBase
{

    /// <summary>
    /// 创建界面时处理的动作
    /// </summary>
    protected override void OnCreate()
    {
    }

    /// <summary>
    /// 销毁界面时处理的动作
    /// </summary>
    protected override void OnDispose()
    {
    }

    public void OnCloseButtonClicked()
    {
        Close();
    }
}
