/*
 * Clicking reports this button's packet ID to BullFight, stops its tween and returns it to the
 * factory.
 */
using UnityEngine;

public class BullFightRedPacketButton : MonoBehaviour {

    public int RecPacketID;
    public void OnButtonClicked()
    {
        BullFight.Instance.OnRunningRedPacketButtonClicked(RecPacketID);
        LeanTween.cancel(gameObject);
        BullFightFactory.Instance.DeSpwan(transform);
    }

}
