using UnityEngine;
using UnityEngine.UI;

public class ApplyItemRender : MonoBehaviour {
    public Image Avatar;
    public Text Name;
    public Image Sex; 
    private S_Friend _firend;
    public void SetData(S_Friend friend) {
        if (null == friend) {
            return;
        }
        _firend = friend;
        Name.text = friend.nickname;
        AsyncImageDownload.CreateSingleton().SetAsyncImage(friend.avatar, Avatar, (string url) => {
            return url == _firend.avatar;
        }, true);
    }

    public void OnAgreeButtonClicked() {
        FriendChat.Instance.AgreeApply(_firend);
    }

    public void OnRefuseButtonClicked() {
        FriendChat.Instance.RefuseApply(_firend);
    }
} 
