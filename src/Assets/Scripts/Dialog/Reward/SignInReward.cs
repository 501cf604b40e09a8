/*
 * Each frame, lights the one marker in Lighter that matches the pointer's current rotation sector
 * and switches off the marker lit before.
 */
using System.Collections.Generic;
using UnityEngine;

public class SignInReward : MonoBehaviour
{
    private const float StartAngle = 9f;

    public Transform Pointer;

    public List<GameObject> Lighter;

    private int _preIndex;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // The circle is split into ten 36-degree sectors; for example 250 degrees gives
        // floor(6.94) = 6, so Lighter needs ten entries.
        var index = Mathf.FloorToInt(Pointer.transform.localEulerAngles.z / 36);
        index = index % 10;
        if (_preIndex != index)
        {
            Lighter[_preIndex].gameObject.SetActive(false);

        }
        Lighter[index].gameObject.SetActive(true);
        _preIndex = index;
    }
}
