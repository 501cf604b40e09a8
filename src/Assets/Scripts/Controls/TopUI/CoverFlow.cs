/*
 * Runs a three-slot carousel: Items[0] is on the left, Items[1] in the centre and Items[2] on the
 * right. GoLeft and GoRight tween all three items through the Process handlers, then after
 * TotleTime rotate the list so the indices match the slots again. IsFlowing blocks a second
 * rotation until then. Pointer input arrives through OnPointerDown and the OnDrag coroutine, which
 * tells a swipe, a side tap and a centre click apart.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class CoverFlow : MonoBehaviour, IPointerDownHandler
{
	/// <summary>
	/// Matches the two 0.15s half-steps of a wrapping item, so the list rotation lands after every
	/// tween has finished.
	/// </summary>
	private const float TotleTime = 0.3f;
	private const float LeftLeftPosX = -510f;
	private const float LeftPosX = -340f;
	private const float CenterPosX = 0f;
	private const float RightPosX = 340f;
	private const float RightRightPosX = 510f;


	private static readonly Vector3 MinScale = new Vector3 (0.8f, 0.8f, 0.8f);
	private static readonly Vector3 MaxScale = new Vector3 (1f, 1f, 1f);

	public GenericDelegate<string> ClickItem;

	public List<Transform> Items;

	public Vector3 LeftPosition;
	public Vector3 CenterPosition;
	public Vector3 RightPosition;

	/// <summary>
	/// While true, GoLeft and GoRight return at once, so input during a rotation is dropped, not
	/// queued.
	/// </summary>
	private bool IsFlowing;

	public enum CoverFlowTypeEnum
	{
		Left,
		Center,
		Right
	}

	void Start ()
	{
		Items [0].localScale = MinScale;
		Items [2].localScale = MinScale;
	}

	/// <summary>
	/// Brings the right item to the centre: with items A, B, C, A wraps around to the right and the
	/// list becomes B, C, A.
	/// </summary>
	public void GoLeft ()
	{
		if (IsFlowing) {
			return;
		}
		IsFlowing = true;
		ProcressLeft (Items [0], true);
		ProcessCenter (Items [1], true);
		ProcessRight (Items [2], true);

		LeanTween.delayedCall (gameObject, TotleTime, () => {
			ResetAfterGoLeft ();
			IsFlowing = false;
		});
	}

	/// <summary>
	/// Mirror of GoLeft: A, B, C becomes C, A, B, with C wrapping around to the left slot.
	/// </summary>
	public void GoRight ()
	{
		if (IsFlowing) {
			return;
		}
		IsFlowing = true;
		ProcressLeft (Items [0], false);
		ProcessCenter (Items [1], false);
		ProcessRight (Items [2], false);

		LeanTween.delayedCall (gameObject, TotleTime, () => {
			ResetAfterGoRight ();
			IsFlowing = false;
		});
	}

	#region "Reset After Go Left or Go Right"

	private void ResetAfterGoRight ()
	{
		var thirdItem = Items [2];
		Items [2] = Items [1];
		Items [1] = Items [0];
		Items [0] = thirdItem;
	}

	private void ResetAfterGoLeft ()
	{
		var firstItem = Items [0];
		Items [0] = Items [1];
		Items [1] = Items [2];
		Items [2] = firstItem;

	}
	#endregion

	#region "Procress Handler"

	/// <summary>
	/// A leaving item slides to LeftLeftPosX while shrinking to zero, then jumps to RightPosX and
	/// grows to MinScale. An item moving to the centre grows to MaxScale as its tint rises from 0.5
	/// to 1.
	/// </summary>
	private void ProcressLeft (Transform tran, bool gotoLeft)
	{
		if (gotoLeft) {
			LeanTween.moveLocalX (tran.gameObject, LeftLeftPosX, 0.15f);
			LeanTween.scale (tran.gameObject, new Vector3 (0f, 0f, 0f), 0.15f);
			LeanTween.delayedCall (gameObject, 0.15f, () => {
				tran.localPosition = new Vector3 (RightPosX, 0, 0);
				LeanTween.scale (tran.gameObject, MinScale, 0.15f);
			});
		} else {
			LeanTween.moveLocalX (tran.gameObject, CenterPosX, TotleTime);
			LeanTween.scale (tran.gameObject, MaxScale, TotleTime);
			// Tints the item's Image and every child Image with the same grey, with alpha fixed at
			// 1, so the whole card dims together.
			LeanTween.value (gameObject, v => {
				tran.GetComponent<Image> ().color = new Color (v, v, v, 1f);
				var images = VisualTreeHelper.FindChildren<Image> (tran);
				foreach (var image in images) {
					image.color = new Color (v, v, v, 1f);
				}
			}, 0.5f, 1f, TotleTime);
		}
	}

	private void ProcessCenter (Transform tran, bool gotoLeft)
	{
		if (gotoLeft) {
			LeanTween.moveLocalX (tran.gameObject, LeftPosX, TotleTime);
			LeanTween.scale (tran.gameObject, MinScale, TotleTime);
			LeanTween.value (gameObject, v => {
				tran.GetComponent<Image> ().color = new Color (v, v, v, 1f);
				var images = VisualTreeHelper.FindChildren<Image> (tran);
				foreach (var image in images) {
					image.color = new Color (v, v, v, 1f);
				}
			}, 1f, 0.5f, TotleTime);
		} else {
			LeanTween.moveLocalX (tran.gameObject, RightPosX, TotleTime);
			LeanTween.scale (tran.gameObject, MinScale, TotleTime);
			LeanTween.value (gameObject, v => {
				tran.GetComponent<Image> ().color = new Color (v, v, v, 1f);
				var images = VisualTreeHelper.FindChildren<Image> (tran);
				foreach (var image in images) {

					image.color = new Color (v, v, v, 1f);
				}
			}, 1f, 0.5f, TotleTime);
		}
	}

	private void ProcessRight (Transform tran, bool gotoLeft)
	{

		if (gotoLeft) {
			LeanTween.moveLocalX (tran.gameObject, CenterPosX, TotleTime);
			LeanTween.scale (tran.gameObject, MaxScale, TotleTime);
			LeanTween.value (gameObject, v => {
				tran.GetComponent<Image> ().color = new Color (v, v, v, 1f);

				var images = VisualTreeHelper.FindChildren<Image> (tran);
				foreach (var image in images) {

					image.color = new Color (v, v, v, 1f);
				}
			}, 0.5f, 1f, TotleTime);
		} else {
			LeanTween.moveLocalX (tran.gameObject, RightRightPosX, 0.15f);
			LeanTween.scale (tran.gameObject, new Vector3 (0f, 0f, 0f), 0.15f);
			LeanTween.delayedCall (gameObject, 0.15f, () => {
				tran.localPosition = new Vector3 (LeftPosX, 0, 0);
				LeanTween.scale (tran.gameObject, MinScale, 0.15f);
			});
		}
	}
	#endregion


	#region "IPointerDownHandler"

	Vector3 mouseDownPos = Vector3.zero;

	public void OnPointerDown (PointerEventData eventData)
	{
		mouseDownPos =  Camera.main.ScreenToWorldPoint (Input.mousePosition);

		StartCoroutine (OnDrag ());
	}
	#endregion


	/// <summary>
	/// 1 brings the left item to the centre and 3 the right item. 2 and any other value change
	/// nothing.
	/// </summary>
	public void Move2CanEnterRoom (int room)
	{
		switch (room) {
		case 1:
			{
				GoRight ();
			}
			break;

		case 2:
			{	
				//Nothing to do.
			}
			break;

		case 3:
			{
				GoLeft ();
			}
			break;

		default:
			{
			}
			break;
		}
	}

	private IEnumerator OnDrag ()
	{
		bool isContinue = true;
		// A move of more than 5 world units while the button is held counts as a swipe. A
		// rightward swipe calls GoRight, which pulls the left item toward the pointer.
		while (Input.GetMouseButton (0) && isContinue) {
			Vector3 mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			if (Vector3.Distance (mousePos, mouseDownPos) > 5) {
				if (mousePos.x > mouseDownPos.x) {	
					GoRight ();
					isContinue = false;
				} else if (mousePos.x < mouseDownPos.x) {
					GoLeft ();
					isContinue = false;
				}
			}
			yield return null;
		}
		// On release without a swipe, a point more than 200 units right of the carousel brings the
		// right item in and more than 200 left brings the left one in. Anything in between reports
		// the centre item's name to ClickItem.
		if (isContinue) {

			Vector3 mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			if (mousePos.x > (transform.position.x + 200f)) {
				
				SoundControler.Instance.PlaySound (SoundTypeEnum.Click);
				GoLeft ();
			} else if (mousePos.x < (transform.position.x - 200f)) {
				
				SoundControler.Instance.PlaySound (SoundTypeEnum.Click);
				GoRight ();
			} else if (ClickItem != null) {
				
				SoundControler.Instance.PlaySound (SoundTypeEnum.Click);
				ClickItem (Items [1].transform.name);
			}
		}
	}

}
