/*
 * Queues red-packet buttons and launches them one at a time. AddNewPacket spawns a button
 * off-screen and queues it. Update launches the oldest queued button at most once every 0.5
 * seconds of real time. It tweens the button from the start point to the end point over 5 seconds,
 * then returns it to the factory.
 */
using System.Collections.Generic;
using UnityEngine;

public class BullFightRedPacketManager:MonoBehaviour
{
    public Transform RedPacketStartPosition;
    public Transform RedPacketEndPosition;
    private float _preSpwanTime = 0;
    private static readonly Vector3 FarFarAwayPosition = new Vector3(-10000, -10000,0);
    private List<BullFightRedPacketButton> Packets = new List<BullFightRedPacketButton>();
    public void AddNewPacket(int redPacketID)
    {
        Transform newButton = BullFightFactory.Instance.Spwan(BullFightFactory.PrefabTypeEnum.BullFightRedPacketButton);
        newButton.GetComponent<BullFightRedPacketButton>().RecPacketID = redPacketID;
        newButton.position = FarFarAwayPosition;
        Packets.Add(newButton.GetComponent<BullFightRedPacketButton>());
    }

    void Update()
    {
        // Real time is used, so the spacing ignores Time.timeScale.
        if(Time.realtimeSinceStartup - _preSpwanTime < 0.5f)
        {
            return;
        }
        if (Packets.Count == 0)
        {
            return;
        }
        BullFightRedPacketButton redPacket= Packets[0];
        Packets.Remove(redPacket);
        redPacket.transform.position = RedPacketStartPosition.position;
        LeanTween.move(redPacket.gameObject, RedPacketEndPosition.position, 5f).onComplete = () =>
        {
            BullFightFactory.Instance.DeSpwan(redPacket.transform);
        };
        // The timer resets only on a launch, so a packet added after a quiet spell launches on the
        // next frame.
        _preSpwanTime = Time.realtimeSinceStartup;
    }
}
