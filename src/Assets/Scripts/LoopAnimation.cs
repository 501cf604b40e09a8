/*
 * Loops PlayImage through frames and switches to a fixed SelectedImage frame once CurrentSelected
 * is set. Reset shows the looping image only when IsSystem is true.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LoopAnimation : MonoBehaviour
{ 

	public List<Sprite> Sprites;

	public Image PlayImage;
	public Image SelectedImage;

	private int _index;

	public bool IsSystem;

	private float _deltaTime;
	public bool _needUpdate;

	private int _currentSelected;

	void Start ()
	{
		Reset ();
	}

	void Update ()
	{
		_deltaTime += Time.deltaTime;
		// Frames step every 0.2s through indices 1, 2, 3. At the wrap to 0 the timer is not reset,
		// so the next frame jumps straight to 1 and Sprites[0] is never shown here.
		if (_deltaTime > 0.2f) {
			_index = (_index + 1) % 4;
			if (_index != 0) {
				PlayImage.sprite = Sprites [_index];
				_deltaTime = 0;
			}
		}
	}

	public int CurrentSelected {
		get{ return _currentSelected;} 
		set {
			PlayImage.color = new Color (1f, 1f, 1f, 0f);
			SelectedImage.color = new Color (1f, 1f, 1f, 1f);
			_currentSelected = value;
			SelectedImage.sprite = Sprites [value];
		}
	}

	public void Reset ()
	{
		if (IsSystem) {
			if (PlayImage != null) {
				PlayImage.color = new Color (1f, 1f, 1f, 1f);
			}

			if (SelectedImage != null) {
				SelectedImage.color = new Color (1f, 1f, 1f, 0f);
			}
		} else {

			if (PlayImage != null) {
				PlayImage.color = new Color (1f, 1f, 1f, 0f);
			}

			if (SelectedImage != null) {
				SelectedImage.color = new Color (1f, 1f, 1f, 0f);
			}
		}
	}

}
