/*
 * Copies a table status into three labels: userCount, multiCount and the formatted userMulti
 * total.
 */
using UnityEngine;
using UnityEngine.UI;
public class RoomStatus : MonoBehaviour {

    public Text RoomStatusPlayerCount;
    public Text RoomStatusMultiCount;
    public Text RoomStatusTotlyBet;
    public void Refresh(S_DiceTableStatus info)
    {
        RoomStatusPlayerCount.text = info.userCount.ToString();
        RoomStatusMultiCount.text = info.multiCount.ToString();
        RoomStatusTotlyBet.text = Utility.ConvertNumber2String(info.userMulti);
    }
}
