/*
 * Runs the phone-fare exchange dialog. Creating it shows a loading overlay and requests the
 * exchange config through GetExchangeConfig. onGetExchangeConfig then shows the ticket count and
 * adds one ConverterItem per entry. A clicked item is checked against the ticket count; type 2
 * items first open a PhoneNum input, which calls Exchange with the entered number. onExchangeItem
 * applies the returned money, jewel, bag and ticket count, and ExChangeItemCallBack turns server
 * error codes into messages.
 */
using System;
using SimpleJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Pomelo.DotNetClient;
using UniRx;

/// <summary>
/// 电话费兑换
/// </summary>
public class Converter : DialogBase
{
    public Text TicketCountText;

    public GameObject ConverterItemPrefab;

    public GameObject PhoneNumPrefab;

    public Transform ItemsContainer;

    /// <summary>
    /// The last loaded exchange config. Its ticketCount is updated after each exchange and is the
    /// value OnClickItem checks.
    /// </summary>
    private S_ExchangeConfig _config;

    /// <summary>
    /// 创建界面时处理的动作
    /// </summary>
    protected override void OnCreate()
    {
        // wait 服务器返回
        Loading.Show(false);
        GetExchangeConfig();
    }

    /// <summary>
    /// 销毁界面时处理的动作
    /// </summary>
    protected override void OnDispose()
    {
        // Destroy only takes effect at the end of the frame, so childCount stays fixed during this
        // loop and every index stays valid.
        for(int i = 0; i < ItemsContainer.childCount; ++ i)
        {
            Destroy(ItemsContainer.GetChild(i).gameObject);
        }

        TicketCountText.text = string.Empty;
    }

    void Start()
    {
        Refresh();
    }

    void OnEnable()
    {
        Refresh();
    }

    /// <summary>
    /// 刷新界面
    /// </summary>
    private void Refresh()
    {
    }

    /// <summary>
    /// 点击电话费按钮
    /// </summary>
    public void OnClickPhoneTaxButton()
    {

    }

    /// <summary>
    /// 点击金币兑换按钮
    /// </summary>
    public void OnClickGoldButton()
    {

    }

    /// <summary>
    /// 点击钻石兑换按钮
    /// </summary>
    public void OnClickDiamondButton()
    {

    }

    public void OnCloseButtonClosed()
    {
        DialogFactory.Instance.DeSpwan(transform);
    }

    protected override void onGetExchangeConfig(JsonObject json)
    {
        Loading.Hidden();
        _config = JsonConvert.DeserializeObject<S_ExchangeConfig>(json.ToString());
        TicketCountText.text = Utility.ConvertTelephoneFare2String(_config.ticketCount);
        foreach (S_ExchangeConfigItem item in _config.exchange)
        {
            GameObject go = Instantiate(ConverterItemPrefab);
            go.GetComponent<ConverterItem>().SetData(item);
            // SetParent with false keeps the prefab's local position and scale under the
            // container.
            go.transform.SetParent(ItemsContainer, false);
        }
    }

    public void Exchange(int id, string phoneNum)
    {
        Loading.Show(false);
        ExChangeItem(id, phoneNum);
    }

    protected override void onExchangeItem(JsonObject json)
    {
        Loading.Hidden();
        S_ExchangeResult result = JsonConvert.DeserializeObject<S_ExchangeResult>(json.ToString());
        Global.Instance.PlayerInfo.money = result.money;
        Global.Instance.PlayerInfo.jewel = result.jewel;
        Global.Instance.BagInfo = result.bag;
        TicketCountText.text = Utility.ConvertTelephoneFare2String(result.itemCount);
        // Updating _config as well as the label makes the next OnClickItem check use the new
        // ticket count.
        _config.ticketCount = result.itemCount;

        // Listeners are notified only after all Global values have been updated.
        Global.Instance.OnPlayerInfoChanged();
        Global.Instance.OnBagInfoChanged();

        MessageBox.ShowDialog(Word.ConvertSuccess, MessageBox.StyleEnum.OK);
    }

    public void OnClickItem(S_ExchangeConfigItem item)
    {
        // This local check runs before any request. For example, 50 tickets against an item that
        // needs 100 shows the shortage message.
        if(_config.ticketCount < item.need)
        {
            MessageBox.ShowDialog(string.Format(Word.TicketNotEnough, Utility.ConvertTelephoneFare2String(item.need)), MessageBox.StyleEnum.OK);
            return;
        }

        // Type 2 needs a phone number, so the exchange waits for PhoneNum to call Exchange. Other
        // types exchange at once with an empty number.
        if(item.type == 2)
        {
            GameObject go = Instantiate(PhoneNumPrefab);
            go.transform.SetParent(transform, false);
            go.GetComponent<PhoneNum>().Controler = this;
            go.GetComponent<PhoneNum>().ID = item.id;
        }
        else
        {
            Exchange(item.id, string.Empty);
        }
    }

    protected override void ExChangeItemCallBack(JsonObject json)
    {
        S_CallBackPacketHeader result = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        // The loading overlay is hidden for both success and error replies.
        Loading.Hidden();
        if (result.error)
        {
            // Codes without a case below keep the generic message, which shows the numeric code.
            string message = string.Format(Word.UNKNOWN_ERROR, result.code);

            switch ((ServerErrorCode)result.code)
            {
                case ServerErrorCode.PARAM_MISSING:
                    {
                        message = Word.FA_ERROR_PARAMSL;
                        break;
                    }

                case ServerErrorCode.WITH_OUT_OP_TARGET:
                    {
                        message = Word.WITH_OUT_OP_TARGET;
                        break;
                    }

                case ServerErrorCode.TARGET_COUNT_TOO_LESS:
                    {
                        message = Word.TicketIsNotEnough;
                        break;
                    }

                case ServerErrorCode.FAIL:
                    {
                        message = Word.FAIL;
                        break;
                    }

                case ServerErrorCode.FA_ITEM_NOT_IN_BAG:
                    {
                        message = Word.FA_ITEM_NOT_IN_BAG;
                        break;
                    }

                default:
                    break;
            }
            MessageBox.ShowDialog(message, MessageBox.StyleEnum.OK);
        }
    }
}
