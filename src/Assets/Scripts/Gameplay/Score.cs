/*
 * Pops up a score as a row of sprite digits. ShowNumber first builds one child sprite per digit
 * after a leading symbol sprite. It then runs a coroutine that scales the row up, holds it, fades
 * it out and destroys the object, about two seconds in all.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Score : MonoBehaviour {

    /// <summary>
    /// INDEX1 and INDEX2 share the values of Gold and Silver. Only Gold selects the gold sprites;
    /// any other value uses the silver ones.
    /// </summary>
    public enum ScoreType
    {
        Gold = 0,
        Silver = 1,
        INDEX1 = Gold,
        INDEX2 = Silver,
        
    }
    private float FontSize = 40.0f;
    private const float ScaleAniTime = 0.5f;//0.5秒 放大效果
    private const float StayTime = 1.0f;//1秒 停留
    private const float FadeOutTime = 0.5f;//0.5秒 淡出
    public List<Sprite> GoldNumberSprites;
    public List<Sprite> SilverNumberSprites;
    private List<SpriteRenderer> renders = new List<SpriteRenderer>();


    public void ShowNumber(ScoreType type, int score)
    {
        LayoutNumber(type, score);
        StartCoroutine(ApplyAnimation());
    }

    private void LayoutNumber(ScoreType type, int score)
    {
        var str = score.ToString();
        // Index -1 places the leading symbol, taken from entry 10 of the chosen sprite list, so
        // each list needs at least eleven sprites.
        for (int i = -1; i < str.Length; i++)
        {
            GameObject go = new GameObject();
            var render = go.AddComponent<SpriteRenderer>();
            render.sortingLayerName = "UI";
            render.sortingOrder = ConfigManager.GameConfig.ScoreSortOrder;

            if (i == -1)
            {           
                render.sprite = type == ScoreType.Gold ? GoldNumberSprites[10] : SilverNumberSprites[10];
               
            }
            else
            {
                var n = Convert.ToInt32(str.Substring(i, 1));
                render.sprite = type == ScoreType.Gold ? GoldNumberSprites[n] : SilverNumberSprites[n];
            }
            go.transform.SetParent(this.transform, false);
            // Glyphs are centred on the parent at FontSize spacing. For score 25 the three glyphs
            // sit at x = -40, 0 and 40.
            var x = FontSize /2 + (i + 1)* FontSize - (str.Length + 1) * FontSize / 2 ;
            go.transform.localPosition = new Vector3(x ,0,transform.position.z);

            renders.Add(render);
        }  
    }

    private IEnumerator ApplyAnimation()
    {
        // Scale eases from 0.4 to 0.75 with a slight overshoot. The wait below lets it finish
        // before the hold begins.
        LeanTween.value(this.gameObject , (float v) => 
           {
                this.transform.localScale = new Vector3(v, v, v);
           }
           , 0.4f, 0.5f + 0.25f, ScaleAniTime).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(ScaleAniTime);

        yield return new WaitForSeconds(StayTime);
       
        LeanTween.value(this.gameObject, (float v) => 
        {
            foreach (var item in renders)
            {
                // Only alpha is meant to change, but colour is reset to white, overriding any tint
                // on the renderers.
                item.color = new Color(1, 1, 1, v);
            }
        }, 1, 0 , FadeOutTime);

        yield return new WaitForSeconds(FadeOutTime);
        // Destroying this object also removes the digit children created in LayoutNumber.
        Destroy(gameObject);

    }
}
