using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 打死鱼后的金币：在鱼的位置排出一排金币（鱼越值钱金币越多），停一下再飞向炮台，然后销毁自己
/// </summary>
public class FlyCoin : MonoBehaviour
{
    const int MaxCoinCount = 10;
    const float CoinSpace = 40f;
    const float StayTime = 0.5f;
    const float FlySpeed = 800f;
    const float FlyInterval = 0.05f;

    public GameObject CoinPrefab;

    public void ShowCoin(int basicPrice, int money, Vector3 target)
    {
        StartCoroutine(Fly(Mathf.Clamp(basicPrice, 1, MaxCoinCount), target));
    }

    IEnumerator Fly(int count, Vector3 target)
    {
        List<GameObject> coins = new List<GameObject>();
        float left = -(count - 1) * CoinSpace / 2;
        for (int i = 0; i < count; i++)
        {
            Vector3 position = transform.position + new Vector3(left + i * CoinSpace, 0, 0);
            GameObject coin = Instantiate(CoinPrefab, position, Quaternion.identity) as GameObject;
            coin.transform.SetParent(transform, true);
            coins.Add(coin);
        }
        yield return new WaitForSeconds(StayTime);

        SoundControler.Instance.PlaySound(SoundTypeEnum.CoinFly);
        float flyTime = 0;
        foreach (GameObject coin in coins)
        {
            flyTime = Vector3.Distance(coin.transform.position, target) / FlySpeed;
            LeanTween.move(coin, target, flyTime);
            yield return new WaitForSeconds(FlyInterval);
        }
        yield return new WaitForSeconds(flyTime);
        Destroy(gameObject);
    }
}
