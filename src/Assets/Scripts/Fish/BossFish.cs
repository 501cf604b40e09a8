/*
 * For boss-type fish only, initialisation may announce the boss with a sound and the controller's
 * arrival coroutine, and despawning restores the combat sound before the base despawn.
 */
using Newtonsoft.Json;
using SimpleJson;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BossFish : NormalFish
{
    public const float WARNING_PERCENT = 0.5f;
    public Sprite SnapShot;
    protected override void InitFish()
    {
        base.InitFish();
        if (FishConfig.Type == ConfigManager.GameConfig.BossFishType)
        {
            float percent = 1f;        
            if (movePoints != null && movePoints.Count > 0)
            {
                // Progress along the path, clamped to 0..1; with no move points it stays 1, so no
                // warning is shown.
                percent = Mathf.Clamp01(_preLength / movePoints.Count);
            }
            if (percent < WARNING_PERCENT)
            {
                SoundControler.Instance.PlaySound(SoundTypeEnum.Boss);
                StartCoroutine(GameControler.Instance.BossComing(SnapShot, FishConfig.Price));
            }     
        }
    }

    protected override void DeSpwan()
    {
        if (FishConfig.Type == ConfigManager.GameConfig.BossFishType)
        {
            SoundControler.Instance.PlaySound(SoundTypeEnum.Combat);
        }

        base.DeSpwan();
    }
}
