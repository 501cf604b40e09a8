/*
 * Drives the crazy skill. A button click checks VIP eligibility and the diamond or stock cost,
 * then asks GameControler to release the skill. The server's reply marks the matching cannon
 * crazy, runs the cooldown display for the local player and syncs that cannon's diamonds.
 */
using System;
using Newtonsoft.Json;
using SimpleJson;
using UnityEngine;

public class CrazyControl : SkillControlBase
{
    CannonsControl _cannonControl;

    public CrazyControl(CannonsControl cannonControl, PropButton propButton) : base(propButton)
    {
        _cannonControl = cannonControl;
    }

    override public void OnButtonClicked()
    {
        if (!_propButton.IsEnable)
        {
            MessageBox.ShowDialog(String.Format(Word.Crazy_VIP_Not_Enough, _propButton.VIPLevel), MessageBox.StyleEnum.OK);
            return;
        }

        // The player is sent to the payment flow only when diamonds fall short of item template
        // 5's jewel price and no stock remains.
        if (_cannonControl.Me.Diamond < ConfigManager.ItemTemplateConfig[5].jewel && _propButton.Count == 0)
        {
            GameControler.Instance.GetBrokenSafePay(false);
            return;
        }

        // A click while the skill is still running does nothing.
        if (!_propButton.IsInProgress)
        {
            SoundControler.Instance.PlaySound (SoundTypeEnum.Click);
            GameControler.Instance.ReleaseSkill((int)SkillTypeEnum.Crazy, 0, 0);
        }
    }

    override public void OnServerNotify(JsonObject json)
    {
        S_Crazy obj = JsonConvert.DeserializeObject<S_Crazy>(json.ToString());
        Cannon cannon = _cannonControl.GetCannonByChairID(obj.chairId);

        if (obj != null && cannon != null)
        {
            cannon.IsCrazy = true;
            if (cannon.IsMe)
            {
                GameControler.Instance.StartCoroutine(Display_CD_Progress(obj.CrazyTime, obj.endTime));
            }
            SynchronousDiamondInfo(cannon, obj.jewel);
        }
    }
}
