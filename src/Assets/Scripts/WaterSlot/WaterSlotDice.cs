using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 水浒传比倍：赢分后押骰子（半比/比倍/双比由老虎机上按下的按钮决定）
/// </summary>
public class WaterSlotDice : DialogBase
{
    private const float ResultStayTime = 2f;

    public Text WinScoreText;
    public Text MoneyText;
    public Text RewardText;
    /// <summary>
    /// 最近几次开骰的结果
    /// </summary>
    public Text OutComeText;
    /// <summary>
    /// 押注按钮（押大/押和/押小）
    /// </summary>
    public GameObject BetButtons;
    public List<Image> Dices;
    /// <summary>
    /// 骰子 1-6 点
    /// </summary>
    public List<Sprite> DiceSprites;

    private int _multi;
    private WaterSlotControler _controler;
    private long _money;
    private bool _isBalanced;

    public void SetData(int type, WaterSlotControler controler)
    {
        _multi = type;
        _controler = controler;
    }

    protected override void OnCreate()
    {
        _isBalanced = false;
        BetButtons.SetActive(false);
        RewardText.text = string.Empty;
        PlayerOpenWaterDicePage();
    }

    protected override void OnDispose()
    {
        StopAllCoroutines();
    }

    protected override void onPlayerOpenDicePageCallBack(JsonObject json)
    {
        var header = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (header.error)
        {
            ShowError(header.code);
            Close();
        }
    }

    protected override void onPlayerOpenDicePage(JsonObject json)
    {
        var info = JsonConvert.DeserializeObject<S_WaterSlotDicePageInfo>(json.ToString());
        _money = info.money;
        MoneyText.text = info.money.ToString();
        WinScoreText.text = info.winScore.ToString();
        OutComeText.text = string.Join(" ", info.diceOutCome.ConvertAll(x => x.ToString()).ToArray());
        BetButtons.SetActive(true);
    }

    public void OnBetButtonClicked(int type)
    {
        BetButtons.SetActive(false);
        StartBetOnWaterDice(type, _multi);
    }

    protected override void StartBetOnWaterDiceCallBack(JsonObject json)
    {
        var header = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (header.error)
        {
            ShowError(header.code);
            BetButtons.SetActive(true);
        }
    }

    protected override void onPlayerHuDiceCheck(JsonObject json)
    {
        var info = JsonConvert.DeserializeObject<S_WaterSlotBalanceInfo>(json.ToString());
        for (int i = 0; i < Dices.Count && i < info.diceArray.Count; i++)
        {
            Dices[i].sprite = DiceSprites[info.diceArray[i] - 1];
        }
        RewardText.text = info.rewardScore.ToString();
        _money = info.money;
        MoneyText.text = info.money.ToString();
        _isBalanced = true;
        StartCoroutine(ShowResult());
    }

    private IEnumerator ShowResult()
    {
        yield return new WaitForSeconds(ResultStayTime);
        OnCloseButtonClicked();
    }

    public void OnCloseButtonClicked()
    {
        if (_isBalanced)
        {
            _controler.OnDiceBalanceCompleted(_money);
        }
        Close();
    }

    private void ShowError(int code)
    {
        string message;
        switch ((ServerErrorCode)code)
        {
            case ServerErrorCode.NOT_ENOUGH_MONEY:
                message = Word.NOT_ENOUGH_MONEY;
                break;
            default:
                message = string.Format(Word.UNKNOWN_ERROR, code);
                break;
        }
        MessageBox.ShowDialog(message, MessageBox.StyleEnum.OK, null);
    }
}
