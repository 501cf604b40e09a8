/*
 * Rules popup. The Show coroutine downloads the rule text once, caches it in a static field shared
 * by every instance, and displays it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BullFightRule : MonoBehaviour
{
    public Text RuleText;

    private static string RuleString = null;

    public void OnCloseButtonClicked()
    {
        BullFightFactory.Instance.DeSpwan(transform);
    }

    public IEnumerator Show()
    {
        if (RuleString == null)
        {
            WWW www = new WWW(ConfigManager.GameConfig.BullFightRuleURL);
            yield return www;

            // On a download error the cache stays null, so the text is set to null and the next
            // Show tries again.
            if (string.IsNullOrEmpty(www.error))
            {
                RuleString = www.text;
                Debug.Log(RuleString);
            }
        }

        RuleText.text = RuleString;
    }
}
