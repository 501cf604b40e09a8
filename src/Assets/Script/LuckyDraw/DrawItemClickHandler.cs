/*
 * Passes this object's Number to the live lucky-draw animation as the clicked card index when the
 * object is pressed.
 */
using UnityEngine;

public class DrawItemClickHandler : MonoBehaviour
{
    public int Number;
    private void OnMouseDown()
    {
        if (LuckyDrawAnimation.Instance != null)
        {
            LuckyDrawAnimation.Instance.OnItemClicked(Number);
        }
    }
}
