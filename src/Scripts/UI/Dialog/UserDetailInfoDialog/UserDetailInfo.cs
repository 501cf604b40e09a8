/*
 * Shows the player's profile (name, id, level, VIP, gold, diamonds, experience bar and avatar) and
 * opens the dialogs for changing the nickname, avatar or password. On creation it requests fresh
 * player info. The reply is deserialized into S_Player, written to the UI, stored in Global and
 * broadcast to listeners. A system avatar opens the SelectHeader dialog in place of this one.
 * Album or camera picks call an Android activity method, which reports back through
 * OnPickImageCallBack with a file path. That file is uploaded by HTTP PUT, and after a 200
 * response the avatar change is requested, with _url holding the uploaded address until
 * OnChangedAvatar applies it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class UserDetailInfo : DialogBase {
    public Text NickName;
    public Text UID;
    public Text Level;
    public Text VIP;
    public Text Gold;
    public Text Diamond;
    public Image HeaderImage;
    public Slider ExpSlider;
    public Text ProgressText;
	public GameObject ChangePswd;
    /// <summary>
    /// Upload address from the latest picked image; OnChangedAvatar stores it as the player's
    /// avatar.
    /// </summary>
    private string _url;

    protected override void OnCreate() {		
        GetPlayerInfo();
        Loading.Show(false);
        // The native picker calls are given gameObject.name as the receiver of
        // OnPickImageCallBack, so the name must be fixed before any pick.
        gameObject.name = "UserDetailInfo";
    }

    protected override void OnDispose() {
    }

    private void OnPlayerInfoChanged() {
        ResetData(Global.Instance.PlayerInfo);
    }

    protected override void onGetPlayerInfo(SimpleJson.JsonObject json) {
        Loading.Hidden();
        var player = Newtonsoft.Json.JsonConvert.DeserializeObject<S_Player>(json["player"].ToString());
        ResetData(player);
    }

    private void ResetData(S_Player playerInfo) {
        if (playerInfo != null) {
            NickName.text = playerInfo.nickname;
            UID.text = playerInfo.uid.ToString();
            Level.text = playerInfo.level.ToString();
            VIP.text = playerInfo.vip_level.ToString();
            Gold.text = playerInfo.money.ToString();
            Diamond.text = playerInfo.jewel.ToString();
            // curr_exp is cast to float so the division is not truncated; for example 30 and 120
            // give 0.25 rather than 0.
            ExpSlider.value = (float) playerInfo.curr_exp/playerInfo.next_exp;
            ProgressText.text = string.Format("{0}/{1}", playerInfo.curr_exp, playerInfo.next_exp);
            AsyncImageDownload.CreateSingleton().SetAsyncImage(playerInfo.avatar, HeaderImage, null, true);
            // The freshly fetched player replaces the global copy, and listeners are told about
            // the change.
            Global.Instance.PlayerInfo = playerInfo;
            Global.Instance.OnPlayerInfoChanged();
        }
    }

    public void OnChangeNickNameButtonClicked() {
        var go = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.ChangeNickName);
        var dialog = go.GetComponent<DialogBase>();
        // Records UserDetailInfo as the dialog that opened the nickname dialog before this one
        // closes.
        dialog.Parent = DialogFactory.PrefabTypeEnum.UserDetailInfo;
        Close();
    }

    public void OnChangeHeaderButtonClicked() {
        var go = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.HeaderPickWay);
        // The chosen way is cast to PickHeaderEnum. A system avatar replaces this dialog with
        // SelectHeader, while album and camera keep this dialog open to receive the native
        // callback.
        go.GetComponent<HeaderPickWay>().SelectWay = (way) => {
            switch ((PickHeaderEnum)way) {
                case PickHeaderEnum.SystemHeader:
                    DialogFactory.Instance.DeSpwan(this.transform);
                    var dialogTransform = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.SelectHeader);
                    var dialog = dialogTransform.GetComponent<DialogBase>();
                    dialog.Parent = DialogFactory.PrefabTypeEnum.UserDetailInfo;
                    break;
                case PickHeaderEnum.FromAlbumb:
                    PickImageFromAlbumb();
                    break;
                case PickHeaderEnum.FromCamera:
                    PickImageFromCamera();
                    break;
            }
        };
    }

    private void PickImageFromAlbumb() {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        // Arguments are the receiving GameObject name, the callback method name, the pick mode and
        // the player id as a string.
        jo.Call("MobileHeadOperation", new object[] { this.gameObject.name, "OnPickImageCallBack", "HEAD_PHOTO_ALBUM", Global.Instance.UID.ToString() });
    }

    private void PickImageFromCamera() {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("MobileHeadOperation", new object[] { this.gameObject.name, "OnPickImageCallBack", "HEAD_CAMERA", Global.Instance.UID.ToString() });
    }

    public void OnPickImageCallBack(string path) {
        // An empty or null path shows a failure message, and nothing is uploaded.
        if (string.IsNullOrEmpty(path)) {
            MessageBox.ShowDialog(Word.PickImageFail, MessageBox.StyleEnum.OK);
            return;
        }
        var imageData = System.IO.File.ReadAllBytes(path);
        // The player UID is formatted into the configured PutImageURL to form the upload address.
        var url = string.Format(ConfigManager.GameConfig.PutImageURL, Global.Instance.UID);
        _url = url;
        var header = new Dictionary<string, string>();
		StartCoroutine(Utility.HttpPut(url, imageData, header, (code) => {
			// Only status 200 counts as a successful upload; any other code shows an error, and
			// the avatar is not changed.
			if (code != 200)
            {
				MessageBox.ShowDialog(Word.UpLoadFailed, MessageBox.StyleEnum.OK);
            }
            else
            {
                ChangeAvatar(url);
            }
        }));
    }

    protected override void OnChangedAvatar(SimpleJson.JsonObject json) {
        Loading.Hidden();
        // On error nothing is applied and no message is shown; on success the image reloads from
        // the uploaded URL and listeners are notified.
        if (!Convert.ToBoolean(json["error"].ToString())) {
            Global.Instance.PlayerInfo.avatar = _url;
            AsyncImageDownload.CreateSingleton().SetAsyncImage(Global.Instance.PlayerInfo.avatar, HeaderImage, null, true);
            Global.Instance.OnPlayerInfoChanged();
            MessageBox.ShowDialog(Word.UpLoadSuccess, MessageBox.StyleEnum.OK);
        }
    }
		
	//修改密码
	public void OnChangePassWordButtonClicked()
	{
		//修改密码，首先验证当前玩家是否绑定了账号如果没有绑定提示先绑定账号之后在进行修改密码
		if (!BindAccount.HaveBindAccount)
        {
            MessageBox.ShowDialog(Word.HAS_NO_CERTIFICATION, MessageBox.StyleEnum.OK);
			return;
        }

        var go = DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.ChangePassword);
        var dialog = go.GetComponent<DialogBase>();
		dialog.Parent = DialogFactory.PrefabTypeEnum.UserDetailInfo;
        Close();
    }
}
