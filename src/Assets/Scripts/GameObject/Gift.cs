/*
 * Plays a gift handed from one seated player to another and applies the server's new gold totals.
 * onGiftToPlayer reads the table gift message and looks up both cannons by chair. It then spawns
 * the gift prefab under the dialog parent and runs its MoveToPosition coroutine on GameControler,
 * passing an offset from GetBindVector.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using Newtonsoft.Json;
using UniRx;
using UnityEngine.UI;

public class Gift2PlayerControl
{
    Transform DialogParent;
    List<GameObject> GiftPrefabs;
    CannonsControl _cannonControl;
    public Gift2PlayerControl(CannonsControl cannonControl ,Transform dialogParent, List<GameObject> giftPrefabs)
    {
        _cannonControl = cannonControl;
        DialogParent = dialogParent;
        GiftPrefabs = giftPrefabs;
    }

    public void onGiftToPlayer(JsonObject json)
    {
        S_TableGift info = JsonConvert.DeserializeObject<S_TableGift>(json.ToString());
        Cannon giver = _cannonControl.GetCannonByChairID(info.chairId);
        Cannon receiver = _cannonControl.GetCannonByChairID(info.toChairId);
        if (info != null && giver != null && receiver != null)
        {
            // Gift ids are 1-based: giftId 1 uses GiftPrefabs[0].
            GameObject gift = GameObject.Instantiate(GiftPrefabs[info.giftId - 1]);
            gift.transform.SetParent(DialogParent, false);
            GameControler.Instance.StartCoroutine(gift.GetComponent<Gift>().MoveToPosition(giver.transform.position, receiver.transform.position, GetBindVector(info.chairId, info.toChairId), 0.5f));
            // Gold is overwritten with the server totals rather than adjusted, so both cannons end
            // on the server's values.
            giver.Gold = info.giverMoney;
            receiver.Gold = info.targetMoney;
        }
    }

    /// <summary>
    /// Picks the offset handed to the gift motion from the chair pair. Chairs 0 and 1 (sum 1) or 2
    /// and 3 (sum 5) get 250 units down when the giver's layout is Down, and 250 up otherwise. The
    /// pairs 0–3 and 1–2 get 150 right and 150 left. Any other pair gets Vector3.zero.
    /// </summary>
    private Vector3 GetBindVector(int fromChairID, int targetChairID)
    {
        Vector3 bindVector = Vector3.zero;
        if (fromChairID + targetChairID == 1 || fromChairID + targetChairID == 5)
        {
            if (SelfSeatCalibration.Instance.GetCannonLayoutByID(fromChairID) == CannonLayoutEnum.Down)
            {
                bindVector = Vector3.down * 250;
            }
            else
            {
                bindVector = Vector3.up * 250;
            }
        }
        else if ((fromChairID == 0 && targetChairID == 3) || (fromChairID == 3 && targetChairID == 0))
        {
            bindVector = Vector3.right * 150;
        }
        else if ((fromChairID == 1 && targetChairID == 2) || (fromChairID == 2 && targetChairID == 1))
        {
            bindVector = Vector3.left * 150;
        }
        return bindVector;
    }
}
