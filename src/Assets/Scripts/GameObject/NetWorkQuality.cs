/*
 * Treats unanswered client bullets as a sign of a slow link, and reacts to connection state
 * changes. CheckNetWorkQualityEx starts a once-a-second loop that runs while any client bullet is
 * outstanding. Each pass shows or updates a warning and asks the server to re-check those bullets;
 * after ten passes the loop drops the connection and returns to the main page. NetWorkStateChanged
 * moves state events to the main thread and shows a dialog before leaving the table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pomelo.DotNetClient;
using UniRx;

public class NetWorkQualityControl
{
    /// <summary>
    /// Passes the current wait has lasted; reset when the warning is removed.
    /// </summary>
    int CheckNetWorkQualityCount = 0;
    Transform _WaitingMessageText;
    Transform DialogParent;
    public NetWorkQualityControl(Transform dialogParent)
    {
        DialogParent = dialogParent;
    }

    /// <summary>
    /// True while no warning is on screen.
    /// </summary>
    public bool IsHeighNetWorkQuality
    {
        get
        {
            return _WaitingMessageText == null;
        }
    }

    public void CheckNetWorkQualityEx
        ()
    {
        // Avoids a second loop: the first pass spawns the warning before the coroutine yields, so
        // a later call sees it and returns.
        if (!IsHeighNetWorkQuality)
        {
            return;
        }
        GameControler.Instance.StartCoroutine(CheckNetWorkQuality());
    }

    IEnumerator CheckNetWorkQuality()
    {
        while (BulletFactory.Instance.ClientBulletCount >= 1)
        {
            CheckNetWorkQualityCount++;
            if (_WaitingMessageText == null)
            {
                _WaitingMessageText = FXFactory.Instance.Spwan(FXFactory.FXTypeEnum.MessageText);
                _WaitingMessageText.SetParent(DialogParent, false);
                _WaitingMessageText.GetComponent<MessageText>().Show(string.Format(Word.NetWorkWarningText, CheckNetWorkQualityCount));
            }
            else
            {
                _WaitingMessageText.GetComponent<MessageText>().Show(string.Format(Word.NetWorkWarningText, CheckNetWorkQualityCount));
                // The count reaches 10 on the tenth pass, about nine seconds after the first, and
                // then the session is disposed.
                if (CheckNetWorkQualityCount >= 10)
                {
                    ServerProxy.Dispose();
                    SceneControler.Go2MainPage();
                }
                if (CheckNetWorkQualityCount >= 1)
                {
                    foreach (KeyValuePair<ulong, Bullet> bullet in BulletFactory.Instance.BulletPool)
                    {
                        if (bullet.Value.Config.IsClientBullet)
                        {
                            // Asks the server about each still-unconfirmed client bullet by its
                            // client id.
                            GameControler.Instance.CheckBullet(bullet.Value.Config.ClientBulletID.ToString());
                        }
                    }
                }
            }
            yield return new WaitForSeconds(1);
        }
        // Once no client bullets remain, the warning is removed and the count is reset for the
        // next wait.
        if (_WaitingMessageText != null)
        {
            FXFactory.Instance.DeSpwan(_WaitingMessageText);
            CheckNetWorkQualityCount = 0;
            _WaitingMessageText = null;
        }
    }

    public void NetWorkStateChanged(NetWorkState state)
    {
        // Unity UI calls must run on the main thread, so the handling is posted through
        // MainThreadDispatcher.
        MainThreadDispatcher.Post(() =>
        {
            switch (state)
            {
                case NetWorkState.DISCONNECTED:
                case NetWorkState.TIMEOUT:
                case NetWorkState.ERROR:
                case NetWorkState.CLOSED:
                    {
                        ServerProxy.Dispose();
                        MessageBox.ShowDialog(Word.DisConnectWithServer, MessageBox.StyleEnum.OK, (isOK) =>
                        {
                            if (isOK)
                            {
                                SceneControler.Go2MainPage();
                            }
                        });
                        break;
                    }
                // Kicks return to the login screen instead of the main page.
                case NetWorkState.KICK:
                    {
                        ServerProxy.Dispose();
                        MessageBox.ShowDialog(Word.Kick, MessageBox.StyleEnum.OK, (isOK) =>
                        {
                            if (isOK)
                            {
                                SceneControler.Go2Login();
                            }
                        });
                        break;
                    }
                case NetWorkState.KICK_BY_SERVER:
                    {
                        ServerProxy.Dispose();
                        MessageBox.ShowDialog(Word.KickByServer, MessageBox.StyleEnum.OK, (isOK) =>
                        {
                            if (isOK)
                            {
                                SceneControler.Go2Login();
                            }
                        });
                        break;
                    }
            }
        });
    }

}
