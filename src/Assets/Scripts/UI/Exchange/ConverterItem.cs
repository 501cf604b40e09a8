/*
 * Shows one exchange option as its name and count, picks an icon by type, and passes clicks to the
 * enclosing Converter.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConverterItem : MonoBehaviour 
{
    public Text NameText;

    public Image IconImage;

    private S_ExchangeConfigItem _data;

    public void SetData(S_ExchangeConfigItem data)
    {
        _data = data;

        NameText.text = string.Format("{0}X{1}", data.name, Utility.ConvertNumber2String(data.count));
        
        // Type 0 uses the diamond drop icon when Id is 0 and the gold drop icon otherwise. Type 1
        // uses the prop sprite for its own Id, and any other type uses the fixed prop 1002.
        if(data.type == 0)
        {
            if(data.Id == 0)
            {
                IconImage.sprite = ResourcesManager.LoadPropsSprite(ConfigManager.GameConfig.DiamondDropID);
            }
            else
            {
                IconImage.sprite = ResourcesManager.LoadPropsSprite(ConfigManager.GameConfig.GoldDropID);
            }
        }
        else if(data.type == 1)
        {
            IconImage.sprite = ResourcesManager.LoadPropsSprite(data.Id);
        }
        else
        {
            IconImage.sprite = ResourcesManager.LoadPropsSprite(1002);
        }
    }

    public void OnClick()
    {
        // The Converter is looked up among the parents each time the item is clicked.
        VisualTreeHelper.FindParent<Converter>(transform).GetComponent<Converter>().OnClickItem(_data);
    }
}
