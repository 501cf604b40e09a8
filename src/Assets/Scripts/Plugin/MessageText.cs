/*
 * Shows a text message and moves itself under the scene's RootCanvas when one exists. When hidden,
 * it hands itself back to FXFactory.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageText : MonoBehaviour
{

    public Text ContentText;

    public void Show(string message)
    {
        ContentText.text = message;
        var go = GameObject.Find("RootCanvas");
        if (go != null)
        {
            // Passing false keeps the local layout relative to the canvas instead of preserving
            // the world position.
            transform.SetParent(go.transform, false);
        }
        
    }

    public void Hidden()
    {
        FXFactory.Instance.DeSpwan(transform);
    }
}
