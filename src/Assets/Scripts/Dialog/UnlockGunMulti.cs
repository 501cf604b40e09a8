/*
 * Shows up to five cannon multiplier levels around the one being unlocked, with the gold given and
 * diamonds needed for it, and closes through DialogFactory. The unlock button closes it and opens
 * the shop on its diamond list by setting Global.Instance.Context to false first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnlockCannonMulti : MonoBehaviour, IDialog
{
    public List<Transform> Items;

    public Text GiveGoldTex;

    public Text NeedDiamonText;

    private const int MinOffset = -2;

    private const int MaxOffset = 2;

    public List<Text> MultiTexts;

    public List<Image> CannonImages; 

    private void HiddenAllItems()
    {
        foreach (var item in Items)
        {
            item.gameObject.SetActive(false);
        }
    }



    public void Reload(int cannonEnergy,int cannonType)
    {
        HiddenAllItems();
        // The level to unlock is one above the current energy, and the slots show offsets -2 to +2
        // from it, so Items and MultiTexts need five entries. For example, energy 0 gives
        // candidates -1, 0, 1, 2, 3; -1 is skipped and its slot stays hidden.
        var current = cannonEnergy + 1;
        var availableMulits = new List<int>();
        for (int i = MinOffset; i <= MaxOffset; i++)
        {
            availableMulits.Add(current + i);
        }
        foreach (var image in CannonImages)
        {
            image.sprite = ResourcesManager.LoadGunSprite(cannonType);
        }
        for (int i = 0; i < availableMulits.Count;i++)
        {
            if (availableMulits[i] < 0 || availableMulits[i] > ConfigManager.GameConfig.MAX_CANNONTYPE)
            {
                continue;
            }
            var multi = availableMulits[i];
            Items[i].gameObject.SetActive(true);
            MultiTexts[i].text = string.Format(Word.UnlockCannonMulti, ConfigManager.GetCannonMulti(multi));
            if (multi == current)
            {
                GiveGoldTex.text = ConfigManager.GetCannonMultiConfig(current).gold.ToString();
                NeedDiamonText.text = string.Format("X{0}", ConfigManager.GetCannonMultiConfig(current).needJew);
            }
        }     
    }

    public void OnCloseButtonClick()
    {
        SoundControler.Instance.PlaySound(SoundTypeEnum.Close);
        DialogFactory.Instance.DeSpwan(transform);
    }

    public void OnClickUnlockButton()
    {
        OnCloseButtonClick();
        // This must be set before the shop is spawned, because the shop reads it on creation to
        // choose which list to show.
        Global.Instance.Context = false;
        DialogFactory.Instance.Spwan(DialogFactory.PrefabTypeEnum.Shop);
    }

    public void Close()
    {
        OnCloseButtonClick();
    }
}
