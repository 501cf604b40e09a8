using UnityEngine;

public class FriendAction : MonoBehaviour
{
    public void Close()
    {
        DialogFactory.Instance.DeSpwan(transform);
    }

    public void ShowFriendDetail()
    {
        FriendChat.Instance.ShowFriendDetail();
        Close();
    }

    public void Add2BlackList()
    {
        FriendChat.Instance.Add2BlackList();
        Close();
    }

    public void DeleteFriend()
    {
        FriendChat.Instance.DeleteFriend();
        Close();
    }

    public void Track()
    {
        FriendChat.Instance.Track();
        Close();
    }
}
