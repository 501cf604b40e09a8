/*
 * Handles the lamp skill. A click asks the server to release it. The server notice, for any chair,
 * flies a lamp from that chair's cannon to a computed fish position, starts the cooldown bar for
 * the local player and syncs diamonds.
 */
using UnityEngine;
using SimpleJson;
using Newtonsoft.Json;

public class LampControl : SkillControlBase
{
    private CannonsControl _cannonControl;
    private GameObject LampPrefab;
    public LampControl(CannonsControl cannonControl ,GameObject lampPrefab, PropButton propButton)
        : base(propButton)
    {
        _cannonControl = cannonControl;
        LampPrefab = lampPrefab;
    }

    #region button clicked
    public override void OnButtonClicked()
    {
        if (!_propButton.IsEnable)
        {
            MessageBox.ShowDialog(string.Format(Word.VIPLevelNotEnough, _propButton.VIPLevel), MessageBox.StyleEnum.OK, null);
            return;
        }
        // Goes to the rescue payment only when the player owns no lamps and also lacks the item's
        // diamond price.
        if (_cannonControl.Me.Diamond < ConfigManager.ItemTemplateConfig[3].jewel && _propButton.Count == 0)
        {
            GameControler.Instance.GetBrokenSafePay(false);
            return;
        }
        //在冷却中，不允许使用
        if (!_propButton.IsInProgress)
        {
            SoundControler.Instance.PlaySound(SoundTypeEnum.Click);
            GameControler.Instance.ReleaseSkill((int)(SkillTypeEnum.Lamp), 0, 0, 0);
        }
    }
    #endregion

    public override void OnServerNotify(JsonObject json)
    {
        S_Summon info = JsonConvert.DeserializeObject<S_Summon>(json.ToString());
        Cannon cannon = _cannonControl.GetCannonByChairID(info.chairId);
        if (info != null && cannon != null)
        {
            GameObject lampClone = GameObject.Instantiate(LampPrefab, ConfigManager.GameConfig.InVisiablePosition, Quaternion.identity) as GameObject;
            Vector3 sourcePosition = cannon.transform.position;
            // The target is computed from the spawn data in the message (type, path, speed
            // multiplier, creation time) rather than taken from a live fish object.
            Vector3 targetPosition = Fish.GetPosition(info.fishType, info.fishPathId, info.speedMulti, info.fishCreateTime);
            lampClone.GetComponent<Lamp>().Move(sourcePosition, targetPosition);
            if (cannon.IsMe)
            {
                // The cooldown runs from the server's summon time, so it lines up with the server
                // even when the notice arrives late.
                GameControler.Instance.StartCoroutine(Display_CD_Progress(info.SummonTime, info.SummonTime + ConfigManager.GameConfig.LampCDTime));
            }
            //同步钻石信息
            SynchronousDiamondInfo(cannon, info.jewel);
        }
    }
}
