/*
 * Fills one reward row of the lucky draw list. Type 0 with id 0 or 1 uses a fixed name and prop
 * sprite, and type 1 loads a prop sprite named by its id.
 */
using UnityEngine;
using UnityEngine.UI;

public class LuckyDrawItem : MonoBehaviour
{


	public Text Name;
	public Text Number;
	public Image Icon;

	public void Refresh(S_LuckyDrawRewardItem rewardItem){
        if (rewardItem.type == 0 && rewardItem.id==0)//砖石
        {
            Name.text = Word.DiamonName;
            Icon.sprite = Resources.Load<Sprite>("Props/1001");
        }
        else if (rewardItem.type == 0 && rewardItem.id == 1)//金币
        {
            Name.text = Word.GoldName;
            Icon.sprite = Resources.Load<Sprite>("Props/1000");
        }
        else if (rewardItem.type==1)
        {
            Name.text = Word.GetLuckDrawRewardName(rewardItem.id);
            Icon.sprite = Resources.Load<Sprite>(string.Format("Props/{0}", rewardItem.id));
        }
	    // Whenever the id equals the configured TelephoneFare id, whatever the type, the count is
	    // formatted by the phone-credit helper.
	    if (rewardItem.id == ConfigManager.GameConfig.TelephoneFare)
	    {
	        Number.text =Utility.ConvertTelephoneFare2String(rewardItem.count);
	    }
	    else
	    {
	        Number.text = rewardItem.count.ToString();
        }
        
	}
}
