/*
 * Turns the server's catch-fish message into the client-side death of each caught fish, with coin
 * and score popups, item drops, explosions and updates to the owning cannon's gold, diamonds and
 * prop counts. onChairCatchFish is the entry point. Chain-type catches are passed to
 * ShowLightChain, which links them with one lightning and shows their total before they die, while
 * other fish go straight to HandleDieFish. HandleDieFish runs as a coroutine on
 * MainThreadDispatcher and waits for drops and ShowCoinFly in turn, then plays effects by fish
 * type. In a private room, killing a boss freezes input and returns to the main page after a
 * countdown.
 */
using SimpleJson;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class FishDieControl
{
    CannonsControl _cannonControler;
    GameObject LightningPrefab;
    DropManager _dropManager;
    GameObject FlyCoinPrefab;
    GameObject ScorePrefab;
    /// <summary>
    /// Indexed by prop item ID minus one; drops with IDs 1 to 6 add to these counts.
    /// </summary>
    List<PropButton> PropButtons;
    bool IsPrivateRoom;

    public FishDieControl(CannonsControl cannonControler,
                          GameObject lightningPrefab,
                          DropManager dropManager,
                          GameObject flyCoinPrefab,
                          GameObject scorePrefab,
                          List<PropButton> propButtons,
                          bool isPrivateRoom) {
        _cannonControler = cannonControler;
        LightningPrefab = lightningPrefab;
        _dropManager = dropManager;
        FlyCoinPrefab = flyCoinPrefab;
        ScorePrefab = scorePrefab;
        PropButtons = propButtons;
        IsPrivateRoom = isPrivateRoom;
    }

    public void onChairCatchFish(JsonObject json) {
        List<S_CatchFishItem> fishes = new List<S_CatchFishItem>();

        // The whole message is read into S_CatchFish, while the player's new total comes from its
        // money field.
        S_CatchFish catchFish = JsonConvert.DeserializeObject<S_CatchFish>(json.ToString());
        long gold = System.Convert.ToInt64(json["money"].ToString());
        int chairId = -1;
        if (catchFish != null && catchFish.catchFish != null) {
            foreach (S_CatchFishItem fishitem in catchFish.catchFish) {
                // Overwritten for each item, so the balance below goes to the chair of the last
                // listed fish; it stays -1 for an empty list, and GetCannonByChairID then returns
                // null.
                chairId = fishitem.chairId;
                // Lightning, bomb and one-net catches are held back to die together after the
                // chain effect; all others start dying now.
                if (fishitem.hitType == ConfigManager.GameConfig.LightHitType ||
                    fishitem.hitType == ConfigManager.GameConfig.BombHitType ||
                    fishitem.hitType == ConfigManager.GameConfig.OneNetFishType) {
                    fishes.Add(fishitem);
                } else {
                    MainThreadDispatcher.StartCoroutine(HandleDieFish(fishitem));
                }

                // see if shoot network caught, need open net
                if (BulletFactory.Instance.GetBullet(fishitem.bulletID) != null) {
                    BulletFactory.Instance.GetBullet(fishitem.bulletID).OpenNet();
                }
            }
        }

        Cannon cannon = _cannonControler.GetCannonByChairID(chairId);
        if (cannon != null) {
            if (GameControler.Instance.IsPVP) {
                // The server total is assigned, not added: PVP rooms keep it as Score, other rooms
                // as Gold.
                cannon.Score = gold;
            } else {
                cannon.Gold = gold;
            }
        }
        // Started even with an empty list; ShowLightChain then ends at once.
        MainThreadDispatcher.StartCoroutine(ShowLightChain(fishes));
    }

    IEnumerator ShowLightChain(List<S_CatchFishItem> fishes) {
        if (fishes == null || fishes.Count == 0) {
            yield break;
        }
        long totleMoney = 0;

        SoundControler.Instance.PlaySound (SoundTypeEnum.Thunder);

        List<Vector3> positions = new List<Vector3>();
        // A fish already gone on the client adds no lightning point, but its price still counts
        // toward the total.
        foreach (S_CatchFishItem serverFish in fishes) {
            Fish clientFish = FishFactory.Instance.GetFish(serverFish.id);
            if (clientFish != null) {
                positions.Add(clientFish.transform.position);
                clientFish.Pause = true;
            }
            totleMoney += serverFish.fishPrice;
        }

        GameObject lightning = null;
        // A chain needs two points, so a single found fish skips the lightning and its 1.5 second
        // wait.
        if (positions.Count >= 2) {
            lightning = GameObject.Instantiate(LightningPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            lightning.GetComponent<Lightning>().Refresh(positions);

            yield return new WaitForSeconds(1.5f);
        }

        // The total is shown only when the first fish's chair is the own one; prices of 10, 20 and
        // 30, for example, show 60.
        if (fishes != null && fishes.Count > 0 && _cannonControler.IsChairBelongToMe(fishes[0].chairId)) {
            ShowGreat(totleMoney);
        }
        
        yield return new WaitForSeconds(0.5f);
        if (lightning != null) {
            GameObject.Destroy(lightning);
        }

        
        foreach (S_CatchFishItem serverFish in fishes) {
            MainThreadDispatcher.StartCoroutine(HandleDieFish(serverFish));
        }
    }

    void ShowGreat(long gold) {
        Transform gamePanelFX = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.Diaobaole);
        Text text = VisualTreeHelper.FindChild(gamePanelFX, "NumberText").GetComponent<Text>();

        // Counts the label up from 0 to gold over 1.5 seconds, cutting each step to an int.
        LeanTween.value(gamePanelFX.gameObject, (v) => {
            text.text = ((int)v).ToString();
        }, 0, gold, 1.5f);
    }

    IEnumerator HandleDieFish(S_CatchFishItem serverFish) {
        if (FishFactory.Instance == null) {
            yield break;
        }
        Fish clientFish = FishFactory.Instance.GetFish(serverFish.id);
        if (clientFish != null)
        {
            // Type, name and position are read before Go2Die so that later steps still have them.
            FishConfig config = ConfigManager.GetFishConfig(clientFish.ActionConfig.ClientFishType);
            int clientFishtype = config.Type;
            string clientFishName = clientFish.FishConfig.Name;
            Vector3 clientFishPosition = clientFish.transform.position;
            clientFish.Go2Die();
            Cannon cannon = _cannonControler.GetCannonByChairID(serverFish.chairId);
            // With no cannon at that chair the fish still dies, but no drop, coin or effect
            // follows.
            if (cannon == null) {
                yield break;
            }
            // if drop exsit
            if (serverFish.isdrop)
            {
                // Drop items appear 50 units to the right of the fish and fly to the cannon.
                _dropManager.Drop(serverFish.dropInfo, clientFish.transform.position + new Vector3(50, 0, 0), cannon.transform.position);
                cannon.Diamond += serverFish.dropInfo.jewel;
                cannon.Gold += serverFish.dropInfo.gold;
                if (_cannonControler.IsChairBelongToMe(serverFish.chairId))
                {
                    foreach (DropItem item in serverFish.dropInfo.items)
                    {
                        if (item.id > 0 && item.id < 7)
                        {
                            // Item ID 3, for example, adds to PropButtons[2]; IDs outside 1 to 6
                            // are ignored.
                            int propButtonIndex = item.id - 1;
                            PropButtons[propButtonIndex].Count += item.count;
                        }
                    }                  
                }
                yield return new WaitForSeconds(1.5f);
            }

            // Waits until the coin fly finishes before the type effect plays.
            yield return MainThreadDispatcher.StartCoroutine(ShowCoinFly(serverFish, clientFish, clientFishPosition));
            // Bonus and boss fish also shake the camera and spin the cannon's rotary table with
            // the fish price; one-net fish always use explosion 1.
            if (clientFishtype == ConfigManager.GameConfig.BonusFishType || clientFishtype == ConfigManager.GameConfig.BossFishType)
            {
                ShowExpAnimation(clientFishPosition, config.FXWay);
                CameraShake.shakeCamera();
                cannon.ShowRotaryTable(serverFish.fishPrice, clientFishName);
                SoundControler.Instance.PlaySound (SoundTypeEnum.RewardRotation);
            }
            else if (clientFishtype == ConfigManager.GameConfig.OneNetFishType)
            {
                ShowExpAnimation(clientFishPosition, 1);
            }
            else if(config.FXWay != 0)
            {
                ShowExpAnimation(clientFishPosition, config.FXWay);
            }

            // Show finger guess player entry button.
            if (_cannonControler.IsChairBelongToMe(serverFish.chairId) && serverFish.isPSR && clientFish.ActionConfig.IsFingerGuessFish) {
                GameControler.Instance.ShowFingerGuessEntranceButton (clientFishPosition);
            }
        }
        else
        {
            // When the client has no fish with this ID, it is despawned by ID alone.
            FishFactory.Instance.DeSpwan(serverFish.id);
        }

        // private room kill boss exits game
        if (IsPrivateRoom && clientFish != null && clientFish.FishConfig.Type == ConfigManager.GameConfig.BossFishType)
        {
            // Firing stops here: the event listener is hidden, auto fire and the prop buttons are
            // turned off, and bullets are disposed.
            EventListener listener = GameObject.Find("EventListener").GetComponent<EventListener>();
            listener.gameObject.SetActive(false);
            _cannonControler.Me.IsAutoFire = false;
            foreach (PropButton item in PropButtons)
            {
                item.CDImage.fillAmount = 1f;
                item.GetComponent<Button>().enabled = false;
            }
            BulletFactory.Instance.Dispose();
            yield return new WaitForSeconds(2);
            Transform messageText = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.MessageText);
            int closeTime = 10;
            // Counts from 10 down to 0 inclusive, so eleven messages one second apart come before
            // leaving for the main page.
            while (closeTime >= 0)
            {
                messageText.GetComponent<MessageText>().Show(string.Format(Word.BossDie, closeTime));
                yield return new WaitForSeconds(1);
                closeTime--;              
            }
            SceneControler.Go2MainPage();
        }
    }

    private void ShowExpAnimation(Vector3 pos, int way)
    {
        // Way 0 means no explosion; way 2, for example, spawns the effect named Explosion_2.
        if (way != 0)
        {
            FXFactory.Instance.Spwan("Explosion_" + way, pos);
            SoundControler.Instance.PlaySound (SoundTypeEnum.Explosion);
        }
    }

    IEnumerator ShowCoinFly(S_CatchFishItem serverFish, Fish clientFish, Vector3 position)
    {
        // A zero-price fish shows neither coins nor a score.
        if (serverFish.fishPrice == 0) {
            yield break;
        }
        int basicFishPrice = ConfigManager.GetFishConfig(clientFish.ActionConfig.ClientFishType).Price;
        // Checks once per frame until the fish reports it is dead.
        while (!clientFish.IsDie)
        {
            yield return null;
        }
        Cannon cannon = _cannonControler.GetCannonByChairID(serverFish.chairId);
        if (cannon == null) {
            yield break;
        }
        GameObject flyCoin = GameObject.Instantiate(FlyCoinPrefab, position, Quaternion.identity) as GameObject;
        // Coins fly from the saved death position to the cannon, given both the configured base
        // price and the price paid.
        flyCoin.GetComponent<FlyCoin>().ShowCoin(basicFishPrice, serverFish.fishPrice, cannon.transform.position);
        ShowScore(serverFish.fishPrice, position, _cannonControler.IsChairBelongToMe(serverFish.chairId));
    }

    void ShowScore(int gotMoney, Vector3 position, bool isMe)
    {
        GameObject score = GameObject.Instantiate(ScorePrefab, position, Quaternion.identity) as GameObject;
        // The own player's score uses style INDEX1, and every other player's uses INDEX2.
        Score.ScoreType type = isMe ? Score.ScoreType.INDEX1 : Score.ScoreType.INDEX2;
        score.GetComponent<Score>().ShowNumber(type, gotMoney);
    }
}
