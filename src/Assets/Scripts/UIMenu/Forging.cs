/*
 * Forging dialog for raising the cannon multiplier. On create it requests unlock info;
 * onGetUnlockEnergyInfo stores it in _foringInfo and fills the material, lucky-stone and diamond
 * texts. The forge button checks the animator state, the multiplier limits, diamonds and materials
 * against _foringInfo, then calls ForgeCannonEnergy with a lucky-stone amount. onForgeCannonEnergy
 * writes the returned player and bag data into Global, plays a Success or Failed animation and
 * requests fresh info three seconds later. GetUnlockEnergyInfoCallBack handles the
 * already-at-maximum reply.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJson;
using System.Collections.Generic;

public class Forging : DialogBase {

    public List<Text> MaterialCountTexts;
    public Text MultiInfoText;
    public Cannon DisplyCannon;
    public GameObject CheckImage;
    public Animator ResultAnimator;
    public Text LuckyStoneText;
    public Text DiamondText;
    /// <summary>
    /// This is the latest unlock info from the server. The button and checkbox handlers read it, so
    /// it must already have been filled by onGetUnlockEnergyInfo.
    /// </summary>
    S_UnlockEnergyInfo _foringInfo;
    /// <summary>
    /// This is true when the player opts to spend lucky stones. OnCheckBoxCheck toggles it, and
    /// each refresh clears it if the player no longer holds enough stones.
    /// </summary>
    bool _isCheck;
    protected override void OnCreate() {
        GetUnlockEnergyInfo();
    }

    protected override void OnDispose() {
    }

    public void OnForgingButtonClicked() {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        AnimatorStateInfo currentState = ResultAnimator.GetCurrentAnimatorStateInfo(0);
        // Clicks are accepted only while the result animator is in its Init state. A click during
        // a Success or Failed animation therefore sends no second request.
        if (currentState.nameHash != Animator.StringToHash("Base Layer.Init")) {
            return;
        }
        // Forging is allowed only while the current multiplier is at least ForgingMinMulti and
        // strictly below ForgingMaxMulti; a multiplier equal to the maximum counts as already
        // maxed.
        if (ConfigManager.GetCannonMulti((int)Global.Instance.PlayerInfo.energy) < ConfigManager.GameConfig.ForgingMinMulti) {
            MessageBox.ShowDialog(Word.ForgingCannonMulitNotEnough, MessageBox.StyleEnum.OK);
            return;
        }
        if (ConfigManager.GetCannonMulti((int)Global.Instance.PlayerInfo.energy) >= ConfigManager.GameConfig.ForgingMaxMulti) {
            MessageBox.ShowDialog(Word.MaxCannon, MessageBox.StyleEnum.OK);
            return;
        }
        if(Global.Instance.PlayerInfo.jewel < _foringInfo.needJewel) {
            MessageBox.ShowDialog(Word.LackOfDiamon, MessageBox.StyleEnum.OK);
            return;
        }
        // Every material must have hold >= need. The first short material shows a message and
        // stops the request.
        foreach(S_ForgingMaterial material in _foringInfo.needItem) {
            if(material.hold < material.need) {
                MessageBox.ShowDialog(Word.LackOfMaterial, MessageBox.StyleEnum.OK);
                return;
            }
        }
        // Lucky stones are sent only when the box is checked, in the configured amount; otherwise
        // 0 is sent.
        int luckyStone = _isCheck ? ConfigManager.GameConfig.ForgingNeedLuckyStone : 0;
        ForgeCannonEnergy(luckyStone);
        // The loading overlay stays up until onForgeCannonEnergy hides it.
        Loading.Show(false);
    }

    public void OnCheckBoxCheck() {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
        // Checking the box needs enough stones, but unchecking is always allowed.
        if (!_isCheck && _foringInfo.stone < ConfigManager.GameConfig.ForgingNeedLuckyStone) {
            MessageBox.ShowDialog(Word.LackOfLuckStone, MessageBox.StyleEnum.OK);
            return;
        }
        _isCheck = !_isCheck;
        CheckImage.SetActive(_isCheck);

    }

    protected override void onGetUnlockEnergyInfo(JsonObject json) {
        _foringInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<S_UnlockEnergyInfo>(json.ToString());
        MultiInfoText.text = string.Format(Word.UnlockCannonMulti, _foringInfo.cannonMulti);
        DisplyCannon.InitDisplayModel(ConfigManager.GetCannonMulti((int)Global.Instance.PlayerInfo.energy));
        // MaterialCountTexts is indexed in parallel with needItem. Each entry shows "hold/need",
        // for example "3/5" for 3 held of 5 needed.
        for (int i = 0; i < _foringInfo.needItem.Count; i++) {
            int need = _foringInfo.needItem[i].need;
            int hold = _foringInfo.needItem[i].hold;
            MaterialCountTexts[i].text = string.Format("{0}/{1}", hold, need);
        }
        LuckyStoneText.text = string.Format("{0}/{1}", _foringInfo.stone, ConfigManager.GameConfig.ForgingNeedLuckyStone);
        // The check survives a refresh only if enough stones remain. For example, holding 2 stones
        // when 3 are needed unchecks the box.
        _isCheck = _isCheck && _foringInfo.stone >= ConfigManager.GameConfig.ForgingNeedLuckyStone;
        CheckImage.SetActive(_isCheck);
        DiamondText.text = string.Format(Word.Forging_Daimond, _foringInfo.needJewel);
    }

    protected override void onForgeCannonEnergy(JsonObject json) {
        Debug.Log(json.ToString());
        Loading.Hidden();
        S_ForgingResult result = Newtonsoft.Json.JsonConvert.DeserializeObject<S_ForgingResult>(json.ToString());
        // 钻石 威力 银币
        Global.Instance.PlayerInfo.money = result.money;
        Global.Instance.PlayerInfo.jewel = result.jewel;
        Global.Instance.PlayerInfo.energy = result.energy;
        Global.Instance.BagInfo = result.bag;
        // Both change events are raised only after every field is assigned, so listeners see
        // consistent values.
        Global.Instance.OnPlayerInfoChanged();
        Global.Instance.OnBagInfoChanged();

        string trigger = result.Success ? "Success" : "Failed";
        ResultAnimator.SetTrigger(trigger);
        // The delay is tied to this gameObject. It warns if the maximum was reached, then
        // re-requests unlock info so the counts reflect the new state.
        LeanTween.delayedCall(gameObject, 3, delegate () {
            if(ConfigManager.GetCannonMulti((int)Global.Instance.PlayerInfo.energy) >= ConfigManager.GameConfig.ForgingMaxMulti) {
                MessageBox.ShowDialog(Word.MaxCannon, MessageBox.StyleEnum.OK);
            }
            // 刷新显示信息
            GetUnlockEnergyInfo();
        });
    }

    protected override void GetUnlockEnergyInfoCallBack(JsonObject json) {
        S_CallBackPacketHeader packetHeader = Newtonsoft.Json.JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        // Only the already-at-maximum error changes the display: it shows the max cannon and
        // blanks the material counts. Other errors leave the display unchanged.
        if (packetHeader.error && packetHeader.code == (int)ServerErrorCode.IS_MAX_TYPE_ALREADY) {
            MultiInfoText.text = Word.MaxCannon;
            DisplyCannon.InitDisplayModel(ConfigManager.GameConfig.ForgingMaxMulti);
            for (int i = 0; i < MaterialCountTexts.Count; i++) {
                MaterialCountTexts[i].text = string.Empty;
            }
        }
    }
}
