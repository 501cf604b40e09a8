/*
 * Shows a hand of cards and its result image. Sprites are loaded from Resources by name and cached
 * in a dictionary shared by every OpenCard.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OpenCard : MonoBehaviour {

    public List<Image> CardImages;

    /// <summary>
    /// Static, so all instances share it. A failed load caches null and is never retried.
    /// </summary>
    private static Dictionary<string, Sprite> SpritesDictionary = new Dictionary<string, Sprite>();

    private const string CardNameFormat = "card_{0}";

    private const string CardPathFormat = @"Card/{0}";

    private const string NIU = "niu";


    private const string NiuNameFormat = @"Niu_{0}";

    private const string CardNumberPathFormat = @"CardNumber/{0}";

    public GameObject CardNumberBackground;

    public Image CardNumImage;


    /// <summary>
    /// Reads one card code per Image, so cardFace.card needs at least CardImages.Count entries.
    /// Card keys carry the "card_" prefix; face keys are the raw face string, loaded from the
    /// CardNumber folder.
    /// </summary>
    public void Show(S_BullFighttCardFace cardFace)
    {
        gameObject.SetActive(true);
        for (int i = 0; i < CardImages.Count; i++)
        {
            string cardName = string.Format(CardNameFormat, cardFace.card[i]);
            if (!SpritesDictionary.ContainsKey(cardName))
            {
                SpritesDictionary[cardName] = Resources.Load<Sprite>(string.Format(CardPathFormat, cardName));
            }
            this.CardImages[i].sprite = SpritesDictionary[cardName];
        }
        CardNumberBackground.SetActive(true);
        if (!SpritesDictionary.ContainsKey(cardFace.face))
        {
            SpritesDictionary[cardFace.face] = Resources.Load<Sprite>(string.Format(CardNumberPathFormat, cardFace.face));
        }
        this.CardNumImage.sprite = SpritesDictionary[cardFace.face];
    }

    public void Hidden()
    {
        gameObject.SetActive(false);
    }
}
