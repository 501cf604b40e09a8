/*
 * Plays a start countdown. Begin shows the object, plays the 3, 2, 1 and go sounds one second
 * apart, and hides the object after about four seconds. It is an iterator, so the caller must run
 * it as a coroutine.
 */
using UnityEngine;
using System.Collections;

public class CountDown : MonoBehaviour 
{

    public IEnumerator Begin()
    {
        gameObject.SetActive(true);

        SoundControler.Instance.PlaySound(SoundTypeEnum.PVP_Start_3);
        yield return new WaitForSeconds(1);

        SoundControler.Instance.PlaySound(SoundTypeEnum.PVP_Start_2);
        yield return new WaitForSeconds(1);

        SoundControler.Instance.PlaySound(SoundTypeEnum.PVP_Start_1);
        yield return new WaitForSeconds(1);

        SoundControler.Instance.PlaySound(SoundTypeEnum.PVP_Start_go);
        yield return new WaitForSeconds(1);

        gameObject.SetActive(false);
    }
}
