/*
 * Runs the arena sign-up screen. Start subscribes to table chat and network events and sends the
 * enter request for Global.Instance.SelectedPVPConfig. Replies are posted to the main thread. The
 * enter reply either shows an error and leaves, jumps straight into the game when the player
 * already has a table, or shows the queue count and rewards. Queue pushes update the count, and a
 * start-fight push stores the table in Global and loads the PVP scene. Release undoes the
 * subscriptions, asks the server to leave the table and clears the selected config; both closing
 * and network failures use it.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Pomelo.DotNetClient;
using UniRx;

/// <summary>
/// 竞技场报名界面
/// </summary>
public class SignUp : MonoBehaviour
{
    public Text PeopleNumberText;

    public List<Text> RewardTexts;

    public Image TitleImage;

    public List<Sprite> TitleSprites;

    private S_PVPEnterCallBack _CBInfo;

    public GameObject Root;

    public Text Detail;

    void Start()
    {
        // Removing each handler before adding it keeps it subscribed only once, even if it is
        // already present.
        ServerProxy.TableChat -= onTableChat;
        ServerProxy.TableChat += onTableChat;
        ServerProxy.NetWorkStateChangeEvent -= NetWorkStateChanged;
        ServerProxy.NetWorkStateChangeEvent += NetWorkStateChanged;
        EnterPVP(Global.Instance.SelectedPVPConfig.id);

        // For a config whose isPvP is false, the panel is shown at once instead of waiting for the
        // enter reply.
        if(!Global.Instance.SelectedPVPConfig.isPvP)
        {
            Root.gameObject.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        ServerProxy.TableChat -= onTableChat;
        ServerProxy.NetWorkStateChangeEvent -= NetWorkStateChanged;
    }

    private void NetWorkStateChanged(NetWorkState state)
    {
        // The network event is posted to the main thread, where the UI and scene calls below run.
        MainThreadDispatcher.Post(() =>
        {
            if (state == NetWorkState.DISCONNECTED ||
              state == NetWorkState.TIMEOUT)
            {
                Loading.Hidden();
                // Release issues the leave request before ServerProxy.Dispose is called.
                Release();

                ServerProxy.Dispose();
                Debug.LogError(string.Format("NetWorkStateChanged currstate is {0}", state));
                // In this box, OK returns to the main page and cancel goes back to login.
                MessageBox.ShowDialog(Word.RequestTimeOut, MessageBox.StyleEnum.ReconnectOrReturn, (isOK) =>
                {
                    if (isOK)
                    {
                        SceneControler.Go2MainPage();//重新登陆失败，返回主界面
                    }
                    else
                    {
                        SceneControler.Go2Login();//取消，返回登录界面
                    }
                });
            }
            else if (state == NetWorkState.KICK)
            {
                Release();

                ServerProxy.Dispose();
                Debug.LogError(string.Format("NetWorkStateChanged current state is {0}", state));
                Loading.Hidden();
                MessageBox.ShowDialog(Word.Kick, MessageBox.StyleEnum.OK, (isOK) =>
                {
                    if (isOK)
                    {
                        SceneControler.Go2Login();
                    }
                });
            }
            else if(state == NetWorkState.KICK_BY_SERVER)
            {
                Release();
                ServerProxy.Dispose();
                Loading.Hidden();

                MessageBox.ShowDialog(Word.KickByServer, MessageBox.StyleEnum.OK, (isOK) =>
                {
                    if (isOK)
                    {
                        SceneControler.Go2Login();
                    }
                });
            }
        });
    }

    private void onTableChat(JsonObject json)
    {
        MainThreadDispatcher.Post(() =>
        {
            // The posted action may run after this object is destroyed. Unity's overloaded null
            // check then makes it return early.
            if (this == null)
            {
                return;
            }

            string CMD = json["command"].ToString();
            switch (CMD)
            {
                case "onPvPPlayerEnterQueue":
                    onPvPPlayerEnterQueue(json);
                    break;

                // A player leaving uses the same handler, because both messages are handled by
                // reading the count field.
                case "onPvPPlayerLeaveQueue":
                    onPvPPlayerEnterQueue(json);
                    break;

                case "onPvPTableStartFight":
                    onPvPTableStartFight(json);
                    break;

                default:
                    break;
            }
        });

    }

    private void onEnterPVPCallBack(JsonObject json)
    {
        Debug.Log(json.ToString());

        S_CallBackPacketHeader result = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (result.error)
        {
            // Falls back to the generic message with the numeric code when the code is not one of
            // the three mapped below.
            string message = string.Format(Word.UNKNOWN_ERROR, result.code);

            switch ((ServerErrorCode)result.code)
            {
                case ServerErrorCode.FA_USER_NOT_EXIST:
                    {
                        message = Word.FA_USER_NOT_EXIST;
                        break;
                    }

                case ServerErrorCode.FA_CAN_NOT_ENTER_ROOM:
                    {
                        message = Word.FA_CAN_NOT_ENTER_ROOM;
                        break;
                    }

                case ServerErrorCode.FA_IN_PVP_BALANCE:
                    {
                        message = Word.PVP_FA_CAN_NOT_ENTER_ROOM;
                        break;
                    }

                default:
                    break;
            }
            // After any error, dismissing the box releases the table and returns to the main page.
            MessageBox.ShowDialog(message, MessageBox.StyleEnum.OK, (isok) => { OnCloseButtonClick(); });
        }
        else
        {
            Debug.Log(json.ToString());
            // hasBeen true sends this same reply to onPvPTableStartFight, so the reply then needs
            // table and timer fields like a start-fight push.
            if (Convert.ToBoolean(json["hasBeen"].ToString()))
            {
                Root.gameObject.SetActive(false);
                onPvPTableStartFight(json);
            }
            else
            {
                Root.gameObject.SetActive(true);
                _CBInfo = JsonConvert.DeserializeObject<S_PVPEnterCallBack>(json.ToString());
                
                if (_CBInfo != null)
                {
                    // Title sprites are indexed by config id minus one, so id 1 uses the first
                    // sprite.
                    int index = Global.Instance.SelectedPVPConfig.id - 1;
                    TitleImage.sprite = TitleSprites[index];

                    PeopleNumberText.text = _CBInfo.playerCount.ToString();

                    // Writes one label per configured reward, so RewardTexts needs at least as
                    // many entries as the reward list.
                    for (int i = 0; i < Global.Instance.SelectedPVPConfig.reward.Count; ++i)
                    {
                        RewardTexts[i].text = string.Format("X{0}", Global.Instance.SelectedPVPConfig.reward[i].count);
                    }

                    Detail.text = string.Format(Word.PVP_Detail, Global.Instance.SelectedPVPConfig.count);
                }
            }
        }
    }

    private void onPvPTableStartFight(JsonObject json)
    {
        Debug.Log(json.ToString());

        // The table comes from the nested table field. The timer is read separately from the top
        // level and written into the table.
        S_Table table = JsonConvert.DeserializeObject<S_Table>(json["table"].ToString());
        table.timer = Convert.ToInt32(json["timer"].ToString());

        Global.Instance.Context = table;

        // The server time is set from the table before the scene changes.
        TimeStampManager.ServerTime = table.serverTime;

        SceneControler.Go2PVPGame();
    }

    /// <summary>
    /// 有玩家进入排队状态
    /// </summary>
    /// <param name="json"></param>
    private void onPvPPlayerEnterQueue(JsonObject json)
    {
        PeopleNumberText.text = json["count"].ToString();
    }

    protected void EnterPVP(int level)
    {
        // The reply is posted to the main thread before onEnterPVPCallBack touches the UI.
        string route = "connector.entryPvPTableHandler.enter";
        JsonObject jo = new JsonObject();
        jo["level"] = level;

        ServerProxy.Proxy.request(route, jo, (JsonObject json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                onEnterPVPCallBack(json);
            });
        });
    }

    protected void LeaveTable()
    {
        // Any exception thrown while sending the leave request is discarded, so Release can finish
        // the rest of its steps.
        try
        {
            string route = "table.tableHandler.onLeaveTable";
            JsonObject jo = new JsonObject();

            ServerProxy.Proxy.request(route, jo, (JsonObject Json) =>
            {
                Utility.HandlerError(Json, jo);
            });
        }
        catch(Exception)
        {
            
        }
    }

    private void Release()
    {
        ServerProxy.TableChat -= onTableChat;
        ServerProxy.NetWorkStateChangeEvent -= NetWorkStateChanged;
        LeaveTable();

        Global.Instance.SelectedPVPConfig = null;
        // Destroys the FishFactory object only when one exists.
        if(FishFactory.Instance != null)
        {
            Destroy(FishFactory.Instance.gameObject);
        }
    }

    public void OnCloseButtonClick()
    {
        Release();
        SceneControler.Go2MainPage();
    }
}
