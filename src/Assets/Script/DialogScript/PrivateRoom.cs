/*
 * Dialog for the private room. It requests the room info on creation and shows the remaining
 * entries, VIP level, purchasable count and jewel price. It lets the player buy more entries or
 * enter the game. Successful responses replace _roomInfo and redraw through ReSet, while buy
 * errors are reported in OnBuyPrivateCountCallBack.
 */
using UnityEngine;
using Newtonsoft.Json;
using SimpleJson;
using UnityEngine.UI;

public class PrivateRoom : DialogBase {

    public Text ProgressText;
    public Text VIPText;
    public Text BuyTimesText;

    public GameObject BuyArea;
    public GameObject GoButton;
    public Button BuyButton;
    public Text PriceText;

    private S_PrivateRoomInfo _roomInfo;

    protected override void OnCreate() {
        GetPrivateRoomInfo();
    }

    protected override void OnDispose() {
        
    }

    public void OnBuyButtonClicked() {
        SoundControler.Instance.PlaySound( SoundTypeEnum.Click );
        BuyPrivateCount();
        // The loading indicator is shown after the request is sent. The success handler and the
        // error branch of the callback both hide it.
        Loading.Show(false);
    }

    public void Go() {
        SoundControler.Instance.PlaySound( SoundTypeEnum.Click );
        // Entry requires a cannon multiplier of at least 100, derived from the player's energy.
        if (ConfigManager.GetCannonMulti((int)Global.Instance.PlayerInfo.energy) < 100) {
                MessageBox.ShowDialog(Word.CannonMulitNotEnough, MessageBox.StyleEnum.OK);
                return;
        }
      
        // A new context carrying the configured private room type is stored globally before the
        // scene switches to game loading.
        GameContext context = new GameContext();
        context.RoomType = ConfigManager.GameConfig.PrivateRoomType;
        Global.Instance.Context = context;
        SceneControler.Go2GameLoading();
    }

    protected override void onGetPrivateInfo(JsonObject json) {
        Loading.Hidden();
        _roomInfo = JsonConvert.DeserializeObject<S_PrivateRoomInfo>(json.ToString());
        ReSet();
    }

    protected override void onBuyPrivateCount(JsonObject json) {
        Loading.Hidden();
        _roomInfo = JsonConvert.DeserializeObject<S_PrivateRoomInfo>(json.ToString());
        ReSet();
        Global.Instance.PlayerInfo.jewel = _roomInfo.jewel;
        Global.Instance.OnPlayerInfoChanged();
    }

    /// <summary>
    /// Acts only when the error field is true. Not enough money offers the shop once the message
    /// box is closed. Running out of buy times and any other error code each show their own
    /// message.
    /// </summary>
    protected override void OnBuyPrivateCountCallBack(JsonObject json) {
        bool isError = System.Convert.ToBoolean(json["error"].ToString());
        if (isError) {
            Loading.Hidden();
            int code = System.Convert.ToInt32(json["code"].ToString());
            if (code == (int)ServerErrorCode.NOT_ENOUGH_MONEY) {
                MessageBox.ShowDialog(Word.BAG_NOT_ENOUGH_DIAMON,MessageBox.StyleEnum.OK,delegate(bool isOK) {
                    Global.Instance.Context = false;
                    DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Shop);
                });
            } else  if (code == (int)ServerErrorCode.YOU_CAN_NOT_DO_THIS_YET) {
                MessageBox.ShowDialog(Word.PrivateOutOfBuyTimes, MessageBox.StyleEnum.OK);
            }  else {
                MessageBox.ShowDialog(Word.UNKNOWNERROR,MessageBox.StyleEnum.OK);
            }
        }

    }

    /// <summary>
    /// Progress reads current/total, for example "2/5". The buy button is disabled when buyCount is
    /// 0, and the Go button is hidden when currCount is 0. The jewel count is also copied to the
    /// player info and listeners are notified.
    /// </summary>
    private void ReSet() {
        ProgressText.text = string.Format("{0}/{1}", _roomInfo.currCount, _roomInfo.totalCount);
        VIPText.text = string.Format(Word.PrivateRoomVIP, Global.Instance.PlayerInfo.vip_level);
        BuyTimesText.text = string.Format(Word.PrivateRoomBuyTimes, _roomInfo.buyCount);
        BuyButton.interactable = _roomInfo.buyCount==0?false:true;

        GoButton.SetActive(_roomInfo.currCount != 0);
        PriceText.text = string.Format(Word.PrivateBuyPrice, _roomInfo.needJewel);
        Global.Instance.PlayerInfo.jewel = _roomInfo.jewel;
        Global.Instance.OnPlayerInfoChanged();
    }
}
