/*
 * Animates one image in a three-slot carousel. The center slot is at x 0, full white, at scale 1,
 * and the side slots are at ±340, half-gray, at scale 0.8. Assigning CoverFlowType snaps the item
 * to a slot's resting pose. SetProgress then moves it out of that slot, with the flag choosing the
 * direction. Inward moves slide and brighten linearly, while an item pushed past an outer edge
 * shrinks away and regrows in the opposite side slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoverFlowItem : MonoBehaviour
{
	private const float _MiddleXPosition = 0f;
	private const float _LeftXPosition = -340f;
	private const float _RightXPosition = 340f;

	/// <summary>
	/// Fraction of the current transition. The Lerp calls clamp it to 0..1, so values above 1 hold
	/// the end pose.
	/// </summary>
	private float _Progress;

	/// <summary>
	/// Writing this field directly, as the Inspector does, skips the pose snap done by the
	/// CoverFlowType setter.
	/// </summary>
	public CoverFlowTypeEnum _CoverFlowType;

	public enum CoverFlowTypeEnum
	{
		Left,
		Center,
		Right
	}

	#region 属性

	public float Progress {
		get{ return _Progress;}
	}

	public CoverFlowTypeEnum CoverFlowType {
		get {
			return _CoverFlowType;
		} 
		set {
			_CoverFlowType = value;
			switch (value) {
			case CoverFlowTypeEnum.Left:
				{
					transform.localPosition = new Vector3 (_LeftXPosition, 0, 0);
					GetComponent<Image> ().color = new Color (0.5f, 0.5f, 0.5f);
					transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);

				}
				break;
			case CoverFlowTypeEnum.Center:
				{
					transform.localPosition = new Vector3 (_MiddleXPosition, 0, 0);
					GetComponent<Image> ().color = new Color (1f, 1f, 1f);
					transform.localScale = new Vector3 (1f, 1f, 1f);

				}
				break;
			case CoverFlowTypeEnum.Right:
				{
					transform.localPosition = new Vector3 (_RightXPosition, 0, 0);
					GetComponent<Image> ().color = new Color (0.5f, 0.5f, 0.5f);
					transform.localScale = new Vector3 (0.8f, 0.8f, 0.8f);
				}
				break;
			}
		}
	}

	/// <summary>
	/// isGoLeft true shifts everything left: Left wraps out, Center moves to Left and Right moves
	/// to Center. The slot is not changed here, so CoverFlowType has to be reassigned to settle the
	/// item.
	/// </summary>
	public void SetProgress (float value, bool isGoLeft)
	{
		_Progress = value;
		switch (CoverFlowType) {
		case CoverFlowTypeEnum.Left:
			{
				ProcessLeft (isGoLeft);
			}
			break;
		case CoverFlowTypeEnum.Center:
			{
				ProcessCenter (isGoLeft);
			}
			break;
		case CoverFlowTypeEnum.Right:
			{
				ProcessRight (isGoLeft);
			}
			break;
		}
	}
	#endregion

	private void ProcessLeft (bool goLeft = true)
	{
		if (goLeft) {
			//first stage
			if (_Progress < 0.5f && _Progress > 0) {
				// First stage: slide outward and shrink. The Lerp t stops at 0.5, so x only
				// reaches -390. Progress 0.25 gives x -365 and scale 0.5.
				float x = Mathf.Lerp (_LeftXPosition, -440f, Mathf.Clamp (Progress, 0f, 0.5f));
				float scale = Mathf.Lerp (1f, 0f, Mathf.Clamp (Progress, 0f, 0.5f) * 2);

				transform.localPosition = new Vector3 (x, 0, 0);
				transform.localScale = new Vector3 (scale, scale, scale);
			}
			//second stage
			if (_Progress > 0.5f) {
				// Second stage: jump to the right slot and regrow to 0.8. Progress 0.75 gives t =
				// (0.75 - 0.5) * 2 = 0.5 and scale 0.4. At exactly 0 or 0.5 neither stage runs,
				// and the transform keeps its last values.
				transform.localPosition = new Vector3 (_RightXPosition, 0, 0);
				float scale = Mathf.Lerp (0f, 0.8f, (Mathf.Clamp (Progress, 0.5f, 1f) - 0.5f) * 2);
				transform.localScale = new Vector3 (scale, scale, scale);
			}
			GetComponent<Image> ().color = new Color (0.5f, 0.5f, 0.5f);
		} else {
			// Moving right: slide into the center, grow from 0.8 to 1 and brighten. This path
			// keeps z scale at 1, while the staged path scales z too.
			float x = Mathf.Lerp (_LeftXPosition, _MiddleXPosition, _Progress);
			transform.localPosition = new Vector3 (x, 0, 0);

			float scale = Mathf.Lerp (0.8f, 1, _Progress);
			transform.localScale = new Vector3 (scale, scale, 1f);
			GetComponent<Image> ().color = Color.Lerp (new Color (0.5f, 0.5f, 0.5f), new Color (1, 1, 1), Progress);
		}
	}

	private void ProcessCenter (bool goLeft)
	{
		if (goLeft) {
			float x = Mathf.Lerp (_MiddleXPosition, _LeftXPosition, _Progress);
			transform.localPosition = new Vector3 (x, 0, 0);

			float scale = Mathf.Lerp (1f, 0.8f, _Progress);
			transform.localScale = new Vector3 (scale, scale, 1f);
			GetComponent<Image> ().color = Color.Lerp (new Color (1, 1, 1), new Color (0.5f, 0.5f, 0.5f), Progress);
		} else {
			float x = Mathf.Lerp (_MiddleXPosition, _RightXPosition, _Progress);
			transform.localPosition = new Vector3 (x, 0, 0);

			float scale = Mathf.Lerp (1f, 0.8f, _Progress);
			transform.localScale = new Vector3 (scale, scale, 1f);
			GetComponent<Image> ().color = Color.Lerp (new Color (1, 1, 1), new Color (0.5f, 0.5f, 0.5f), Progress);
		}
	}

	private void ProcessRight (bool goLeft)
	{
		if (goLeft) {
			float x = Mathf.Lerp (_RightXPosition, _MiddleXPosition, Progress);
			transform.localPosition = new Vector3 (x, 0, 0);

			float scale = Mathf.Lerp (0.8f, 1, Progress);
			transform.localScale = new Vector3 (scale, scale, 1f);
			GetComponent<Image> ().color = Color.Lerp (new Color (0.5f, 0.5f, 0.5f), new Color (1, 1, 1), Progress);
		} else {
			//first stage
			if (Progress < 0.5f && Progress > 0) {
				// Mirrors the left wrap: slide toward 440 while shrinking, then reappear at -340
				// and regrow in the second half.
				float x = Mathf.Lerp (_RightXPosition, 440f, Mathf.Clamp (Progress, 0f, 0.5f));
				float scale = Mathf.Lerp (1f, 0f, Mathf.Clamp (Progress, 0f, 0.5f) * 2);

				transform.localPosition = new Vector3 (x, 0, 0);
				transform.localScale = new Vector3 (scale, scale, scale);
			}
			//second stage
			if (Progress > 0.5f) {
				transform.localPosition = new Vector3 (_LeftXPosition, 0, 0);
				float scale = Mathf.Lerp (0f, 0.8f, (Mathf.Clamp (Progress, 0.5f, 1f) - 0.5f) * 2);
				transform.localScale = new Vector3 (scale, scale, scale);
			}
			GetComponent<Image> ().color = new Color (0.5f, 0.5f, 0.5f);
		}
	}
}
