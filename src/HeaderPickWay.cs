/*
 * A picker popup: a button reports its id through SelectWay if one is set, and the popup despawns
 * itself either way, as the close button does.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeaderPickWay : MonoBehaviour
{
    public GenericDelegate<int> SelectWay; 

    public void OnButtonClick(int id)
    {
        if (SelectWay != null)
        {
            SelectWay(id);
        }
        DialogFactory.Instance.DeSpwan(transform);
    }

    public void OnCloseButtonClicked()
    {
        DialogFactory.Instance.DeSpwan(transform);
    }
}
