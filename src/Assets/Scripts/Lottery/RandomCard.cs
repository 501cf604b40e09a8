/*
 * Animates one card. ZoomIn and ZoomOut scale it over 0.3 s and wait that long, so a caller
 * yielding them resumes when the tween ends. RandomShow flicks through the sprites, settles on the
 * given card, and shows a light effect for 1.5 s.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;
using System.Collections.Generic;

public class RandomCard : MonoBehaviour
{

    public Image CardImage;

    public List<Sprite> CardSprites;

    /// <summary>
    /// Not reset between calls, so each RandomShow continues cycling from where the previous one
    /// stopped.
    /// </summary>
    private int RandomIndex;

    public GameObject LightFXPrefab;

    public IEnumerator ZoomIn()
    {
        LeanTween.scale(gameObject,Vector3.zero,0.3f).setEase(LeanTweenType.easeInQuad);
        yield return new WaitForSeconds(0.3f);
    }

    public IEnumerator ZoomOut()
    {
        LeanTween.scale(gameObject,Vector3.one*1.5f,0.3f).setEase(LeanTweenType.easeOutQuad);
        yield return new WaitForSeconds(0.3f);
    }

    public IEnumerator RandomShow(int card)
    {
        // Twenty frames at 0.1 s give about two seconds of flicking, with a tick sound on each
        // frame.
        for (int i = 0; i < 20; i++)
        {
            var index = RandomIndex++%CardSprites.Count;
            CardImage.sprite = CardSprites[index];
            SoundControler.Instance.PlaySound(SoundTypeEnum.Lottery_1);
            yield return new WaitForSeconds(0.1f);
        }
        SoundControler.Instance.PlaySound(SoundTypeEnum.Success);
        // Card is a direct index into CardSprites.
        CardImage.sprite = CardSprites[card];
        GameObject fx = Instantiate(LightFXPrefab);
        fx.transform.position=transform.position;
        yield return new WaitForSeconds(1.5f);
        Destroy(fx);
    }
}
