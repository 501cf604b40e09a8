/*
 * Switches the background with a wipe: the new sprite goes on the back image, the front image's
 * fill shrinks from 1 to 0 while a wave object follows the edge, then the sprites swap and the
 * fill resets, so the front shows the new scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SceneControl : MonoBehaviour
{
    public const float SceneWidth = 1280f;
    public const float SceneChangeAnimationTime = 2.0f;
    public const float Offset = 150f;

    public Image Back;
    public Image Front;
    public GameObject SeaWavePrefab;

    public List<Sprite> SceneSprites;

    public void InitScene(int sceneID)
    {
        // An ID at or past the sprite count falls back to the first sprite.
        if (sceneID >= SceneSprites.Count)
        {
            Front.sprite = SceneSprites[0];
        }
        else
        {
            Front.sprite = SceneSprites[sceneID];
        }
    }

    public float ChangeScene(int sceneID)
    {
        if (sceneID >= SceneSprites.Count)
        {
            Back.sprite = SceneSprites[0];
        }
        else
        {
            Back.sprite = SceneSprites[sceneID];
        }
        GameObject wave = Instantiate(SeaWavePrefab, ConfigManager.GameConfig.InVisiablePosition, Quaternion.identity) as GameObject;
        LeanTween.value(gameObject, (v) =>
        {
            Front.GetComponent<Image>().fillAmount = v;
            // For v from 1 to 0, x goes from 790 (1280 - 640 + 150) to -490.
            wave.transform.position = new Vector3(SceneWidth * v - 640 + Offset, 0, 0);
        }, 1, 0, SceneChangeAnimationTime).onComplete = () =>
        {
            WaveGoOn(wave);
            // The back image now keeps the old sprite for the next change.
            SwithBackAndFront();
        }; 
        // Callers can use the returned time to wait for the wipe to finish.
        return SceneChangeAnimationTime;
    }

    void SwithBackAndFront()
    {
        var t = Front.sprite;
        Front.sprite = Back.sprite;
        Back.sprite = t;
        Front.GetComponent<Image>().fillAmount = 1;
    }

    void WaveGoOn(GameObject wave)
    {
        LeanTween.value(gameObject, (v) =>
        {
            // The wave keeps moving left from -490 to -1130 over one second, so it starts where
            // the wipe left it.
            wave.transform.position = new Vector3(-640 + Offset - SceneWidth * v, 0, 0);
        }, 0, 0.5f, 1).onComplete = () =>
        {
            Destroy(wave);
        }; 
    }
}
