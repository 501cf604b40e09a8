/*
 * Preloads game assets behind a progress bar before entering the game or the PVP sign-up. Without
 * a selected PVP config, it starts loading the Game scene in the background and holds back its
 * activation. The coroutine then spawns and despawns each configured fish once, moves the bar
 * through the paths, and finally lets the scene activate. With a PVP config, no scene load is
 * started and the coroutine ends by calling SceneControler.Go2PVPSignUP.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏加载
/// 预加载将鱼相关的prefab加载出来，不然玩家进入到游戏之后会切换更新的时候会不流畅（此时正在更新pd、pn等文件，读取IO也比较重）
/// </summary>
public class GameLoading : MonoBehaviour
{
    /// <summary>
    /// 加载界面的提示文字
    /// </summary>
    public Text TipText;

    /// <summary>
    /// 进度条
    /// </summary>
    public Image ProgressImage;

    AsyncOperation _operation;
    bool _isAnimationCompleted;

    void Start()
    {
        // Keeps the screen awake while loading.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        if (Global.Instance.SelectedPVPConfig != null)
        {
            StartCoroutine(LoadAllResources());
        }
        else
        {
            _operation = Application.LoadLevelAsync("Game");
            // Holds the loaded scene back until preloading finishes, when LoadAllResources sets
            // this to true.
            _operation.allowSceneActivation = false;

            StartCoroutine(LoadAllResources());
        }

        TipText.text = Word.LoadingTip;
    }

    IEnumerator LoadAllResources()
    {
        float fishCount = ConfigManager.AllFishes.Count;
        float pathCount = ConfigManager.AllPathes.Count;

        int processCount = 0;

        while (FishFactory.Instance == null)
        {   //加载界面的时候，等FishFactory被创建。之前会当机在这里(前面一帧是一个空消息)
            yield return null;
        }

        foreach (var fish in ConfigManager.AllFishes)
        {
            // Fishes fill the first 80% of the bar, and float division keeps the fractions.
            // Example: 4 fishes give 0.2, 0.4, 0.6 and 0.8.
            ProgressImage.fillAmount = (++processCount / fishCount) * 0.8f;

            //load
            var trans = FishFactory.Instance.Spwan(fish);
            FishFactory.Instance.DeSpwan(trans);    //是为了把消耗分散到不同帧上，不然会有短暂的卡顿
            yield return new WaitForSeconds(0.005f);
        }

        processCount = 0;
        foreach (var t in ConfigManager.AllPathes)
        {
            // Paths fill the last 20% of the bar, yielding only after every tenth path.
            ProgressImage.fillAmount = 0.8f + (++processCount / pathCount) * 0.2f;
            if (processCount % 10 == 0)
                yield return new WaitForSeconds(0.005f);
        }

        _isAnimationCompleted = true;

        // A pending scene load means the normal game path was taken. Otherwise the PVP branch from
        // Start applies.
        if (_operation != null)
        {
            _operation.allowSceneActivation = true;
            SceneControler.PrePage = SceneControler.PageEnum.GameLoading;
            SceneControler.CurrentPage = SceneControler.PageEnum.GamePage;
        }
        else
        {
            SceneControler.Go2PVPSignUP();
        }
    }
}
