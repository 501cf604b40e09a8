/*
 * Pops up two UI labels, an amount and a name, at this object's position and at TextLocation, and
 * removes them when this object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class RotaryTable : MonoBehaviour {

    public GameObject RotaryPrefab;
    public GameObject RotaryTextPrefab;
    public Transform TextLocation;

    private GameObject _num;
    private GameObject _text;

	public void Show(int gold,string name)
    {
        var rootCanvas = GameObject.Find("RootCanvas");

        _num = Instantiate(RotaryPrefab, transform.position, Quaternion.identity) as GameObject;
        // Passing true keeps the world position while moving the label under RootCanvas, so it is
        // no longer a child here.
        _num.transform.SetParent(rootCanvas.transform,true);
        _num.GetComponent<Text>().text = gold.ToString();

        _text = Instantiate(RotaryTextPrefab, TextLocation.position, Quaternion.identity) as GameObject;
        _text.transform.SetParent(rootCanvas.transform, true);
        _text.GetComponent<Text>().text = name;
    }

    void OnDestroy()
    {
        if (_num != null)
            Destroy(_num);
        if (_text != null)
            Destroy(_text);
    }
    
}
