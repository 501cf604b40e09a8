/*
 * Destroys the dialog's own game object when its close handler runs.
 */
using UnityEngine;

public class WaterSlotDialog : MonoBehaviour
{
    public void OnCloseButtonClose()
    {
        Destroy(gameObject);
    }
}
