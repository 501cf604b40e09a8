/*
 * Fills one reward slot from an item id: fragment ids get the shared fragment sprite, ids 215 to
 * 219 become gift sprites 1 to 5, others their own prop sprite, and the telephone-fare id formats
 * its count specially.
 */
using UnityEngine;
using UnityEngine.UI;

public class Attachment : MonoBehaviour
{

	public Image PropImage;
	public Text NumText;

	public void SetData(int id, int count)
	{
	    if (Utility.GetFragmentSmallImageURL(id) != null)
	    {
	        PropImage.sprite = ResourcesManager.LoadFragmentSprite();
	    }
	    else if (id >= 215 && id <= 219)
	    {
	        PropImage.sprite = ResourcesManager.LoadGiftSprite(id-214);
	    }
        else
        {
            PropImage.sprite = ResourcesManager.LoadPropsSprite(id);
        }
	    if (id == ConfigManager.GameConfig.TelephoneFare)
	    {
	        NumText.text = Utility.ConvertTelephoneFare2String(count);
	    }
	    else
	    {
	        NumText.text = count.ToString();
	    }
	}
}
