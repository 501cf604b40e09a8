using UnityEngine;

/// <summary>
/// 场景切换，记录当前页面和上一个页面
/// </summary>
public class SceneControler
{
    public enum PageEnum
    {
        Null,           //登录页
        MainPage,
        GameLoading,
        GamePage,
        PVPSignUp,
        PVPGame,
        Lottery,
        BullFight,
        Dice,
        WaterSlotMachine
    }

    public static PageEnum PrePage = PageEnum.Null;
    public static PageEnum CurrentPage = PageEnum.Null;

    /// <summary>
    /// 启动时的登录场景（各渠道包不同）
    /// </summary>
    static string _loginScene = "Login";

    static void Go2(PageEnum page, string sceneName)
    {
        if (CurrentPage == PageEnum.Null)
        {
            _loginScene = Application.loadedLevelName;
        }
        PrePage = CurrentPage;
        CurrentPage = page;
        Application.LoadLevel(sceneName);
    }

    public static void Go2Login()
    {
        Go2(PageEnum.Null, _loginScene);
    }

    public static void Go2MainPage()
    {
        Go2(PageEnum.MainPage, "MainPage");
    }

    public static void Go2GameLoading()
    {
        Go2(PageEnum.GameLoading, "GameLoading");
    }

    public static void Go2PVPSignUP()
    {
        Go2(PageEnum.PVPSignUp, "PVPSignUp");
    }

    public static void Go2PVPGame()
    {
        Go2(PageEnum.PVPGame, "PVPGame");
    }

    public static void Go2Lottery()
    {
        Go2(PageEnum.Lottery, "Lottery");
    }

    public static void Go2BullFight()
    {
        Go2(PageEnum.BullFight, "BullFight");
    }

    public static void Go2Dice()
    {
        Go2(PageEnum.Dice, "Dice");
    }

    public static void Go2WaterSlotMachine()
    {
        Go2(PageEnum.WaterSlotMachine, "WaterSlot");
    }
}
