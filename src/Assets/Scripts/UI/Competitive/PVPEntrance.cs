/*
 * Displays one arena room tab. SetData shows the minimum cannon multiple and locks the tab when
 * the player's energy is below data.minMulti; for example, energy 50 with minMulti 100 locks it.
 * IsLocked toggles the lock image. IsSelected shows the border and brightens the image, while
 * unselected tabs are greyed to half intensity. A null config leaves the tab unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class PVPEntrance : MonoBehaviour 
{
    public Image SelectedBorder;

    public Image EntranceImage;

    public Text UnlockMultiText;

    public GameObject LockImage;

    private bool _isLocked;
    public bool IsLocked
    {
        get
        {
            return _isLocked;
        }
        set
        {
            _isLocked = value;
            LockImage.SetActive(value);
        }
    }

    private bool _isSelected;
    public bool IsSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            _isSelected = value;
            SelectedBorder.gameObject.SetActive(_isSelected);
            EntranceImage.color = _isSelected ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1); 
        }
    }

    public void SetData(S_PVPTabConfigItem data)
    {
        if(data != null)
        {
            UnlockMultiText.text = string.Format(Word.PVPMiniMulti, ConfigManager.GetCannonMulti(data.minMulti));

            IsLocked = Global.Instance.PlayerInfo.energy < data.minMulti;
        }
    }
}
