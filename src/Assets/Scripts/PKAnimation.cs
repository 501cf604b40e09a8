/*
 * Alternates Animator triggers on each click, sending Complete first, then Start, then Complete
 * again.
 */
using UnityEngine;

public class PKAnimation : MonoBehaviour
{
	public Animator AnimationControler;

	private bool isCompleted = true;

	public void OnButtonClicked ()
	{
		if (isCompleted) {
			AnimationControler.SetTrigger ("Complete");
		} else {
			AnimationControler.SetTrigger ("Start");
		}
		isCompleted = !isCompleted;
	}
}
