/*
 * Counts Tips down from 60 to 0 over 60 seconds, then hides the object; each call cancels any
 * running countdown first.
 */
using UnityEngine;
using UnityEngine.UI;

public class FingerGuessEntrance : MonoBehaviour
{
	public Text Tips;

	public void StartTimerTick ()
	{
		LeanTween.cancel (gameObject);
		LeanTween.value (gameObject, v => {
			Tips.text = Mathf.RoundToInt (v).ToString ();
		}, 60f, 0f, 60f).onComplete = () => {
			gameObject.SetActive (false);
		};
	}

	public void Hidden ()
	{
		LeanTween.cancel (gameObject);
		gameObject.SetActive (false);
	}
}
