/*
 * Red-packet amount picker. SetData shows each offered amount and the player's own money. Clicking
 * an amount button highlights it. OK closes the panel and asks BullFight to create a packet of the
 * selected amount. SetData must run before OK, because the amounts list is only stored there.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BullFightRedPacket : MonoBehaviour
{
    public List<Button> AmountButtons;
    private List<long> Ammount;
    public Text SelfMoney;
    public List<Text> AmmountText;
    public Sprite NormalSprite;
    public Sprite HighlightSprite;
    private int _selectedIndex;
    public int SelectedIndex
    {
        get
        {
            return _selectedIndex;
        }
        set
        {
            _selectedIndex = value;
            foreach (Button button in AmountButtons)
            {
                button.GetComponent<Image>().sprite = NormalSprite;
            }
            // Every button is reset to the normal sprite first, so only the chosen one stays
            // highlighted.
            AmountButtons[value].GetComponent<Image>().sprite = HighlightSprite;
        }
    }

    private static readonly long WAN = 10000L;

    public void SetData(List<long> ammount,long selfGold) 
    {
        // The loop is driven by the given amounts, so AmmountText needs at least that many
        // entries.
        for (int i = 0; i < ammount.Count; i++) 
        {
            AmmountText[i].text = Utility.ConvertNumber2String(ammount[i]);
        }
        Ammount = ammount;
        SelfMoney.text = Utility.ConvertNumber2String(selfGold);
    }

    public void OnCloseButtonClicked()
    {
        BullFightFactory.Instance.DeSpwan(transform);
    }

    public void OnAmountButtonClicked(int index)
    {
        SelectedIndex = index;
    }

    public void OnOKButtonClicked()
    {
        OnCloseButtonClicked();
        // If no amount was clicked, _selectedIndex is still 0, so the first amount is used.
        BullFight.Instance.CreateBullFightRedPacket(Ammount[_selectedIndex]);
    }
}
