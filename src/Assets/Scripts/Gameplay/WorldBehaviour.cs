/*
 * Base MonoBehaviour for scenes that talk to the game server after login. It starts the
 * connection, offers one request method per server route, and defines empty virtual hooks that
 * subclasses override to react. Each request builds a SimpleJson JsonObject and sends it through
 * ServerProxy.Proxy.request. The reply then either goes to Utility.HandlerError or is posted to a
 * matching hook on Unity's main thread through UniRx's MainThreadDispatcher. Server pushes arrive
 * on the ServerProxy.WorldChat event, and onWorldChat routes them by their "command" string to the
 * on... hooks; EnterWorld subscribes that handler and Dispose removes it. A few private handlers
 * at the end run the red-packet popup, and some handlers write balance changes into
 * Global.Instance.PlayerInfo.
 */
using System;
using Newtonsoft.Json;
using SimpleJson;
using UnityEngine;
using UniRx;

/// <summary>
/// Abstract, so it only runs through a subclass. The subclass decides which hooks to override and
/// calls the protected request methods; only EnterWorld, GetPlayerInfo, GetRoleInfo, CheckEntrance
/// and Dispose are public.
/// </summary>
public abstract class WorldBehaviour : MonoBehaviour
{
    /// <summary>
    /// Logs in once per connection. When ServerProxy already reports the server as available, it
    /// returns at once, without showing the loading screen and without calling RegisterEvent.
    /// Otherwise it shows the loading screen, starts ServerProxy.Init and then subscribes to
    /// WorldChat.
    /// </summary>
    public void EnterWorld()
    {
        if (ServerProxy.IsServerAvailiable)
        {
            return;
        }
        Loading.Show(false);
        #region --处理登录
        // The Init callback is posted to the main thread before it touches any UI. The loading
        // screen is hidden on both outcomes. Success passes the player info to AfterEnterWorld,
        // and failure passes the server code to EnterWorldFailed.
        ServerProxy.Init((isSuccess, serverTime, code, playerInfo) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                Loading.Hidden();
                if (isSuccess)
                {
                    AfterEnterWorld(playerInfo);
                }
                else
                {
                    EnterWorldFailed(code);
                }
            });
        });
        #endregion
        // Runs right after Init is started, not inside its callback, so the handler is subscribed
        // even if login later fails.
        RegisterEvent();
    }

    /// <summary>
    /// Removing the handler before adding it keeps a single onWorldChat subscription for this
    /// instance, even when RegisterEvent runs more than once. An override that skips the base call
    /// leaves pushes undelivered to this instance.
    /// </summary>
    protected virtual void RegisterEvent()
    {
        ServerProxy.WorldChat -= onWorldChat;
        ServerProxy.WorldChat += onWorldChat;
    }

    /// <summary>
    /// Chooses a dialog by the failure code. The banned code gets an OK-only dialog whose answer
    /// always ends at the login scene after ServerProxy.Dispose. Any other code is shown as a
    /// request timeout with a reconnect-or-return choice.
    /// </summary>
    protected virtual void EnterWorldFailed(int code)
    {
        if(code==(int)ServerErrorCode.YOU_ARE_BANED)
        {
            MessageBox.ShowDialog(Word.YOU_ARE_BANED,MessageBox.StyleEnum.OK, isOK =>
            {
                ServerProxy.Dispose();
                SceneControler.Go2Login();
            });
        }
        else
        {
            MessageBox.ShowDialog(Word.RequestTimeOut, MessageBox.StyleEnum.ReconnectOrReturn, isOK =>
            {
                // The proxy is disposed before the answer is checked, so both destinations start
                // without the old connection.
                ServerProxy.Dispose();
                // A true answer, the reconnect choice, goes to the main page; a false one goes
                // back to login.
                if (isOK)
                {
                    SceneControler.Go2MainPage();
                }
                else
                {
                    ServerProxy.Dispose();
                    SceneControler.Go2Login();
                }
            });
        }
    }

    #region ======Request方法=============================================

    /// <summary>
    /// Sends an empty argument object, and the callback hands the reply only to
    /// Utility.HandlerError. Player data for a subclass therefore comes through onWorldChat's
    /// "onGetPlayerInfo" case. This callback is not posted to the main thread.
    /// </summary>
    public void GetPlayerInfo()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onGetPlayerInfo", arg, (json) =>
        {
            // 不需要特殊处理
            Utility.HandlerError(json, arg);
        });
    }

    /// <summary>
    /// Same pattern as GetPlayerInfo: the direct reply only reaches HandlerError, and bag contents
    /// reach onGetPlayerBag through the "onGetPlayerBag" command.
    /// </summary>
    protected void GetBagInfo()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onGetPlayerBag", arg, (json) =>
        {
            // 不需要特殊处理
            Utility.HandlerError(json, arg);
        });
    }

    /// <summary>
    /// The ranking data reaches onGetRankList through the "onGetRankList" command, not through this
    /// callback.
    /// </summary>
    protected void GetRankList()

    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("world.rankHandler.onGetRankList", arg, (json) =>
        {
            // 不需要特殊处理
            Utility.HandlerError(json, arg);
        });
    }

    /// <summary>
    /// page is sent unchanged, with no range check here. The list itself arrives through the
    /// "onGetMailList" case.
    /// </summary>
    protected void GetMailList(int page)
    {
        var arg = new JsonObject();
        arg["page"] = page;
        ServerProxy.Proxy.request("mail.mailHandler.onGetMailList", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }
    protected void GetAttachment(string id)
    {
        var arg = new JsonObject();
        // The key is capitalised "Id" here and in DeleteMail and ReadMail, but is lowercase "id"
        // in CheckEntrance and CrabRedPacket, so keep each spelling as written when editing.
        arg["Id"] = id;
        ServerProxy.Proxy.request("mail.mailHandler.onGetMailItem", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }

    /// <summary>
    /// Takes no mail id and sends an empty argument, asking for every attachment at once; nothing
    /// here forwards the reply to a hook.
    /// </summary>
    protected void GetAllMailAttachment()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("mail.mailHandler.onGetAllMailItem", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }

    /// <summary>
    /// Deletes every mail. HandlerError runs in the raw callback, and the success check is then
    /// posted to the main thread.
    /// </summary>
    protected void DeleteAllMail()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("mail.mailHandler.onDelAllMails", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
            MainThreadDispatcher.Post(() =>
            {
                // onDelAllMails fires only when the reply's "error" value converts to false, so
                // the hook never runs for a failed delete.
                if (!Convert.ToBoolean(json["error"]))
                {
                    this.onDelAllMails();
                }
            });
        });
    }

    /// <summary>
    /// The single-mail result reaches onDelMail through the "onDelMail" command.
    /// </summary>
    protected void DeleteMail(string id)
    {
        var arg = new JsonObject();
        arg["Id"] = id;
        ServerProxy.Proxy.request("mail.mailHandler.onDelMail", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }

    protected void GetActivityList()
    {
        var arg = new JsonObject();
        // The list type is fixed at 3. GetActivityDetail asks for one entry by Id, and the replies
        // arrive through the "onGetPlayerQuests" and "onGetPlayerQuest" cases.
        arg["Type"] = 3;
        ServerProxy.Proxy.request("quest.questHandler.onGetPlayerQuests", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }
    protected void GetActivityDetail(int id)
    {
        var arg = new JsonObject();
        arg["Id"] = id;
        ServerProxy.Proxy.request("quest.questHandler.onGetPlayerQuest", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }

    /// <summary>
    /// The notice text reaches onGetNotice through the "onGetNotice" command.
    /// </summary>
    protected void GetNotice()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("manager.noticeHandler.onGetNotice", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }

    /// <summary>
    /// GetGoldGoods and GetDiamodGoods call the same route and differ only in type, 1 here and 0
    /// there. Both results arrive on the single "onGetTradeConf" case, so onGetTradeConf must read
    /// the reply to tell them apart.
    /// </summary>
    protected void GetGoldGoods()
    {
        var arg = new JsonObject();
        arg["type"] = 1;
        ServerProxy.Proxy.request("object.playerHandler.onGetTradeConf", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }

    protected void GetDiamodGoods()
    {
        var arg = new JsonObject();
        arg["type"] = 0;
        ServerProxy.Proxy.request("object.playerHandler.onGetTradeConf", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }

    /// <summary>
    /// The callback is empty, so nothing reacts to the direct reply. A result can reach a subclass
    /// only through the "onPlayerSignIn" case of onWorldChat.
    /// </summary>
    protected void SignIn(int version)
    {
        var arg = new JsonObject();
        arg["version"] = version;
        ServerProxy.Proxy.request("object.playerHandler.onPlayerSignIn", arg, (json) =>
        {
           
        });
    }
   

    /// <summary>
    /// Unlike the query requests, the reply skips HandlerError and goes straight to
    /// OnSellItemCallBack on the main thread. The override has to inspect the reply for errors
    /// itself.
    /// </summary>
    protected void SellItems(int id,int count)
    {
        var arg = new JsonObject();
        arg["itemId"] = id;
        arg["itemCount"] = count;
        ServerProxy.Proxy.request("object.playerHandler.onSellItems", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                OnSellItemCallBack(json);   
            });
        });
    }
    /// <summary>
    /// Same arguments as SellItems on a different route. The reply goes only to OnBuyItemCallBack,
    /// while the pushed result goes to onBuyItems.
    /// </summary>
    protected void BuyItems(int id, int count)
    {
        var arg = new JsonObject();
        arg["itemId"] = id;
        arg["itemCount"] = count;
        ServerProxy.Proxy.request("object.playerHandler.onBuyItems", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                OnBuyItemCallBack(json);
            });
        });
    }

    /// <summary>
    /// The VIP table reaches onGetVipConfig through the "onGetVipConfig" command.
    /// </summary>
    protected void GetVIPConfig()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onGetVipConfig", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }

    /// <summary>
    /// Marks a mail as read.
    /// </summary>
    protected void ReadMail(string id)
    {
        var arg = new JsonObject();
        arg["Id"] = id;
        ServerProxy.Proxy.request("mail.mailHandler.onReadMailItem", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                // OnReadMailItem receives the Id taken from the reply, not the id argument, and
                // only when the reply's "error" converts to false.
                if (!Convert.ToBoolean(json["error"]))
                {
                    this.OnReadMailItem(json["Id"].ToString());
                }
            });
        });
    }

    /// <summary>
    /// The direct reply goes to onGiveProp. The separate onGiveItems hook is driven only by the
    /// "onGiveItems" command.
    /// </summary>
    protected void GiveProp(int id,int Count,int receiverID)
    {
        var arg = new JsonObject();
        arg["itemId"] = id;
        arg["itemCount"] = Count;
        arg["recvId"] = receiverID;

        ServerProxy.Proxy.request("object.playerHandler.onGiveItems", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                onGiveProp(json);
            });
        });
    }

    /// <summary>
    /// Result arrives through the "onGetTableConfig" case.
    /// </summary>
    protected void GetTableConfig()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onGetTableConfig", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }
    /// <summary>
    /// Sends the url under "avatar".
    /// </summary>
    protected void ChangeAvatar(string url)
    {
        var arg = new JsonObject();
        arg["avatar"] = url;
        ServerProxy.Proxy.request("object.playerHandler.onSetPlayerAvatar", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                // OnChangedAvatar runs before HandlerError, both on the main thread, so the
                // override sees the reply even when it carries an error.
                this.OnChangedAvatar(json);
                Utility.HandlerError(json, arg);
            });
        });
    }

    protected void GetPrivateRoomInfo()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onGetPrivateInfo", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }
    /// <summary>
    /// Sends an empty object built inline. The reply goes to OnBuyPrivateCountCallBack, while
    /// onBuyPrivateCount is the hook for the pushed command.
    /// </summary>
    protected void BuyPrivateCount()
    {
        ServerProxy.Proxy.request("object.playerHandler.onBuyPrivateCount", new JsonObject(), (json) =>
        {
            MainThreadDispatcher.Post(() =>
           {
               this.OnBuyPrivateCountCallBack(json);
           });
        });
    }
    /// <summary>
    /// Luck-draw state arrives through the "onGetLuckDraw" case. UseLuckDraw sends its type under
    /// "Type", and its result arrives through "onUseLuckDraw".
    /// </summary>
    protected void GetLuckyDrawInfo()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("table.tableHandler.onGetLuckDraw", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }
    protected void UseLuckDraw(int type)
    {
        var arg = new JsonObject();
        arg["Type"] = type;
        ServerProxy.Proxy.request("table.tableHandler.onUseLuckDraw", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }

    /// <summary>
    /// The direct reply goes to GetUnlockEnergyInfoCallBack. The pushed "onGetUnlockEnergyInfo"
    /// command goes to the separate onGetUnlockEnergyInfo hook.
    /// </summary>
    protected void GetUnlockEnergyInfo()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onGetUnlockEnergyInfo", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                GetUnlockEnergyInfoCallBack(json);
            });
        });
    }

    protected void ForgeCannonEnergy(int count)
    {
        var arg = new JsonObject();
        // stoneId is fixed at 15 whatever the caller wants; only stoneCount follows the count
        // argument.
        arg["stoneId"] = 15;
        arg["stoneCount"] = count;
        ServerProxy.Proxy.request("object.playerHandler.onForgeCannonEnergy", arg, (json) =>
        {
            Utility.HandlerError(json, arg);
        });
    }
    /// <summary>
    /// Sends the old password, the new password, the nickname and the phone in one request. The
    /// reply goes to onSetPlayerBand, which no onWorldChat case calls, so this request is that
    /// hook's only source.
    /// </summary>
    protected void SetPlayerBand(string oldPassWord,string nickname,string phone,string password)
    {
        var arg = new JsonObject();
        arg["oldPassWord"] = oldPassWord;
        arg["nickname"] = nickname;
        arg["phone"] = phone;
        arg["password"] = password;
        ServerProxy.Proxy.request("object.playerHandler.onSetPlayerBand", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
           {
               this.onSetPlayerBand(json);
           });
        });
    }

    /// <summary>
    /// Unlike the earlier query requests, HandlerError is posted to the main thread here, as in
    /// most of the requests below.
    /// </summary>
    protected void GetExchangeConfig()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onGetExchangeConfig", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
            {
                Utility.HandlerError(json, arg);
            });
         });
    }

    /// <summary>
    /// The phone number travels under "phoneNum". The direct reply goes to ExChangeItemCallBack,
    /// and the pushed result goes to onExchangeItem.
    /// </summary>
    protected void ExChangeItem(int type,string PhoneNumber)
    {
        var arg = new JsonObject();
        arg["Type"] = type;
        arg["phoneNum"] = PhoneNumber;
        ServerProxy.Proxy.request("object.playerHandler.onExchangeItem", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                this.ExChangeItemCallBack(json);
            });
        });

    }
    /// <summary>
    /// The order id is sent as "id", pay as "cash" and tradeID as "trade_id". pay is a float, which
    /// holds about seven significant digits, so larger amounts are rounded before sending.
    /// </summary>
    protected void PlayerAuthOrder(string orderID,int tradeID,float pay)
    {
        var arg = new JsonObject();
        arg["id"] = orderID;
        arg["cash"] = pay;
        arg["trade_id"] = tradeID;
        ServerProxy.Proxy.request("object.playerHandler.onPlayerAuthOrder", arg, (json) =>
        {
            MainThreadDispatcher.Post(()=> 
            {
                Utility.HandlerError(json, arg);
            });
        });
       
    }

    /// <summary>
    /// Sends no arguments; the reply goes only to PlayerLostOrderCallBack.
    /// </summary>
    protected void PlayerLostOrder()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onPlayerLostOrder", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
             {
                 this.PlayerLostOrderCallBack(json);
             });
         });
    }

    /// <summary>
    /// The reply only reaches HandlerError, and onWorldChat has no case named after this route.
    /// </summary>
    protected void CheckIsNeedSignIn()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onIsNeedSignIn", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                Utility.HandlerError(json, arg);
            });
        });
    }

    protected void PlayerNobleReward()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onPlayerNobleReward", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
             {
                 Utility.HandlerError(json, arg);
             });
         });
    }

    /// <summary>
    /// FriendType is sent as its integer value; page and limit go through unchanged.
    /// </summary>
    protected void Getsocial(int page,int limit,FriendType type)
    {
        var arg = new JsonObject();
        arg["page"] = page;
        arg["limit"] = limit;
        arg["type"] = (int)type;
        ServerProxy.Proxy.request("social.socialHandler.onGetSocialListByType", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
            {
                Utility.HandlerError(json, arg);
            });
         });
    }

    /// <summary>
    /// Sends a numeric uid. The reply goes to RequiredsocialCallBack, and the pushed
    /// "onRequestSocialByUid" result goes to onRequestSocialByUid.
    /// </summary>
    protected void Requiredsocial(int uid)
    {
        var arg = new JsonObject();
        arg["uid"] = uid;
        ServerProxy.Proxy.request("social.socialHandler.onRequestSocialByUid", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
            {
                RequiredsocialCallBack(json);
            });
         });
    }

    /// <summary>
    /// AcceptSocial, Refusesocial and Relievesocial all send a string socialId. Only Relievesocial
    /// forwards its reply to a hook; the other two rely on the "onAcceptSocialId" and
    /// "onRefuseSocialId" cases.
    /// </summary>
    protected void AcceptSocial(string socialId)
    {
        var arg = new JsonObject();
        arg["socialId"] = socialId;
        ServerProxy.Proxy.request("social.socialHandler.onAcceptSocialId", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                Utility.HandlerError(json, arg);
            });
        });
    }

    protected void Refusesocial(string socialId)
    {
        var arg = new JsonObject();
        arg["socialId"] = socialId;
        ServerProxy.Proxy.request("social.socialHandler.onRefuseSocialId", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
            {
                Utility.HandlerError(json, arg);
            });
         });
    }

    protected void Relievesocial(string socialId)
    {
        var arg = new JsonObject();
        arg["socialId"] = socialId;
        ServerProxy.Proxy.request("social.socialHandler.onRelieveSocialId", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                RelievesocialCallBack(json);
            });
        });
    }

    /// <summary>
    /// Uses the player handler, not the social handler, and its reply goes only to
    /// CheckSocialCanTrackCallBack.
    /// </summary>
    protected void CheckSocialCanTrack(int uid)
    {
        var arg = new JsonObject();
        arg["uid"] = uid;
        ServerProxy.Proxy.request("object.playerHandler.onSocialCanTrack", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                CheckSocialCanTrackCallBack(json);
            });
        });
    }

    /// <summary>
    /// Ignoresocial targets a numeric uid, while RemoveIgnoreSocial takes the string socialId of
    /// the existing relation.
    /// </summary>
    protected void Ignoresocial(int uid)
    {
        var arg = new JsonObject();
        arg["uid"] = uid;
        ServerProxy.Proxy.request("social.socialHandler.onIgnoreSocial", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
            {
                IgnoresocialCallBack(json);
            });
         });
    }

    protected void RemoveIgnoreSocial(string socialId)
    {
        var arg = new JsonObject();
        arg["socialId"] = socialId;
        ServerProxy.Proxy.request("social.socialHandler.onRemoveIgnoreSocial", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
            {
                RemoveIgnoreSocialCallBack(json);
            });
         });
    }

    /// <summary>
    /// The message text is sent unchanged under "message"; the reply goes to SocialMessageCallBack.
    /// </summary>
    protected void SocialMessage(string socialId,string message)
    {
        var arg = new JsonObject();
        arg["socialId"] = socialId;
        arg["message"] = message;
        ServerProxy.Proxy.request("social.socialHandler.onSocialMessage", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
            {
                SocialMessageCallBack(json);
            });
         });
    }

    protected void ReadMessageSocial(string socialId)
    {
        var arg = new JsonObject();
        arg["socialId"] = socialId;
        ServerProxy.Proxy.request("social.socialHandler.onSocialReadMessage", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
            {
                ReadMessageSocialCallBack(json);
            });

         });
    }

    /// <summary>
    /// uid is sent as a number here, but SelectSocialPlayerByUid below sends it as a string, so the
    /// two JSON values differ in type.
    /// </summary>
    protected void GetPlayerSocial(int uid)
    {
        var arg = new JsonObject();
        arg["uid"] = uid;
        ServerProxy.Proxy.request("social.socialHandler.onGetSocialPlayerByUid", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                Utility.HandlerError(json, arg);
            });
        });
    }

    protected void SelectSocialPlayerByUid(string uid)
    {
        var arg = new JsonObject();
        arg["uid"] = uid;
        ServerProxy.Proxy.request("social.socialHandler.onSelectSocialPlayerByUid", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                Utility.HandlerError(json, arg);
            });
        });
    }

    /// <summary>
    /// Public, so other components can ask for the role at a table chair; the reply goes to
    /// GetRoleInfoCallBack.
    /// </summary>
    public void GetRoleInfo(int chairID)
    {
        var arg = new JsonObject();
        arg["chairId"] = chairID;
        ServerProxy.Proxy.request("table.tableHandler.onGetRoleInfo", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                GetRoleInfoCallBack(json);
            });
        });
    }

    /// <summary>
    /// Public; the id is sent under lowercase "id", and the reply goes to CheckEntranceCallBack.
    /// </summary>
    public void CheckEntrance(int id)
    {
        var arg = new JsonObject();
        arg["id"] = id;
        ServerProxy.Proxy.request("object.playerHandler.onPlayerCheckMiniEnter", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                CheckEntranceCallBack(json);
            });
        });
    }

    /// <summary>
    /// Sends a gift by player uid. GiftToPlayer below sends one by table chair, and both replies
    /// land in SendGiftSocialCallBack, so its override handles both.
    /// </summary>
    protected void SendGiftSocial(int uid,int giftId,int count)
    {
        var arg = new JsonObject();
        arg["uid"] = uid;
        arg["giftId"] = giftId;
        arg["count"] = count;
        ServerProxy.Proxy.request("object.playerHandler.onSendGiftMailToPlayer", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
            {
                SendGiftSocialCallBack(json);
            });
         });

    }

    protected void GetPlayerGift()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onGetPlayerGift", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
             {
                 Utility.HandlerError(json, arg);
             });
         });
    }

    /// <summary>
    /// The count is sent under "giftCount", unlike the "count" key used by the two gift-sending
    /// requests.
    /// </summary>
    protected void Sellgift(int giftId,int count)
    {
        var arg = new JsonObject();
        arg["giftId"] = giftId;
        arg["giftCount"] = count;
        ServerProxy.Proxy.request("object.playerHandler.onSellGifts", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
             {
                 SellgiftCallBack(json);
             });
         });
    }

    protected void GiftToPlayer(int chairId,int giftId,int count)
    {
        var arg = new JsonObject();
        arg["chairId"] = chairId;
        arg["giftId"] = giftId;
        arg["count"] = count;
        ServerProxy.Proxy.request("table.tableHandler.onGiftToPlayer", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
             {
                 SendGiftSocialCallBack(json);
             });
         });

    }

    /// <summary>
    /// The reply goes only to ChangeNickNameCallBack; there is no matching onWorldChat case.
    /// </summary>
    protected void ChangeNickName(string nickName)
    {
        var arg = new JsonObject();
        arg["nickname"] = nickName;
        ServerProxy.Proxy.request("object.playerHandler.onSetPlayerNickname", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
             {
                 ChangeNickNameCallBack(json);
             });
         });
    }

    /// <summary>
    /// The key goes to the spree handler. The direct reply goes to ExchangeCDKeyCallBack, and the
    /// pushed reward goes to onGetSpreeReward.
    /// </summary>
    protected void ExchangeCDKey(string cdKey)
    {
        var arg = new JsonObject();
        arg["key"] = cdKey;
        ServerProxy.Proxy.request("object.spreeHandler.onGetSpreeReward", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
             {
                 ExchangeCDKeyCallBack(json);
             });
         });
    }
    /// <summary>
    /// Sends the multiplier as "multi". The reply goes to WaterSlotBeginCallBack, and the pushed
    /// "onCheckWaterMarginBox" result goes to onCheckWaterMarginBox.
    /// </summary>
    protected void GetWaterSlotData(int multi)
    {
        var arg = new JsonObject();
        arg["multi"] = multi;
        ServerProxy.Proxy.request("object.playerHandler.onCheckWaterMarginBox", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
             {
                 WaterSlotBeginCallBack(json);
             });
         });
    }

    protected void GetEveryColorInfo()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("miniColor.colorHandler.onGetEveryColorInfo", arg, (json) =>
          {
              MainThreadDispatcher.Post(() =>
              {
                  Utility.HandlerError(json, arg);
              });
          });
    }

    /// <summary>
    /// The out-of-room and in-room bets send identical arguments and differ only in handler, player
    /// handler versus table handler. Their replies, like those of both continue-bet variants, all
    /// go to LotteryBetCallBack.
    /// </summary>
    protected void LotteryBetOutOfRoom(int type,int multi)
    {
        var arg = new JsonObject();
        arg["type"] = type;
        arg["multi"] = multi;
        ServerProxy.Proxy.request("object.playerHandler.onPlayerColorMulti", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
            {
                LotteryBetCallBack(json);
            });
         });
    }

    protected void LotteryBetInRoom(int type,int multi)
    {
        var arg = new JsonObject();
        arg["type"] = type;
        arg["multi"] = multi;
        ServerProxy.Proxy.request("table.tableHandler.onPlayerColorMulti", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
            {
                LotteryBetCallBack(json);
            });
         });
    }

    /// <summary>
    /// Rank and trend replies only reach HandlerError; their data arrives through the
    /// "onGetEveryColorRank" and "onGetEveryColorOutCome" cases.
    /// </summary>
    protected void GetLotteryRank()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("miniColor.colorHandler.onGetEveryColorRank", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
             {
                 Utility.HandlerError(json, arg);
             });
         });
    }

    protected void GetLotteryTrend()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("miniColor.colorHandler.onGetEveryColorOutCome", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                Utility.HandlerError(json, arg);
            });
        });
    }

    /// <summary>
    /// The message is sent under "content"; the reply goes to SendLoudSpeakerCallBack.
    /// </summary>
    protected void SendLoudSpeaker(string message)
    {
        var arg = new JsonObject();
        arg["content"] = message;
        ServerProxy.Proxy.request("object.playerHandler.onPlayerChatHorn", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                SendLoudSpeakerCallBack(json);
            });
        });
    }

    /// <summary>
    /// multiArray is sent as the caller's string, not as a JSON array, so the caller decides its
    /// format.
    /// </summary>
    protected void ContinueBetOutOfRoom(string message)
    {
        var arg = new JsonObject();
        arg["multiArray"] = message;
        ServerProxy.Proxy.request("object.playerHandler.onPlayerColorMultiContinue", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
             {
                 LotteryBetCallBack(json);
             });
             
         });
    }

    protected void ContinueBetInRoom(string message)
    {
        var arg = new JsonObject();
        arg["multiArray"] = message;
        ServerProxy.Proxy.request("table.tableHandler.onPlayerColorMultiContinue", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                LotteryBetCallBack(json);
            });

        });
    }

    /// <summary>
    /// Called from the popup's click handler built in onRedPacketsTime. The direct reply matters
    /// only on failure, in OnOpenRedPacketCallBack. A successful open is applied when the
    /// "onOpenRedPacket" command arrives.
    /// </summary>
    protected void CrabRedPacket(int id)
    {
        var arg = new JsonObject();
        arg["id"] = id;
        ServerProxy.Proxy.request("redPackets.redPacketsHandler.onOpenRedPacket", arg, (json) =>
         {
             MainThreadDispatcher.Post(()=> 
             {
                 OnOpenRedPacketCallBack(json);
             });
         });
    }

    protected void GetPvPRoomConfig()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onGetPvPRoomConfig", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
             {
                 Utility.HandlerError(json, arg);
             });
         });
    }

    /// <summary>
    /// The reply goes to onPlayerOpenDicePageCallBack, and the pushed command goes to the separate
    /// onPlayerOpenDicePage hook.
    /// </summary>
    protected void PlayerOpenWaterDicePage()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onPlayerOpenDicePage", arg, (json) =>
         {
             MainThreadDispatcher.Post(()=> 
             {
                 onPlayerOpenDicePageCallBack(json);
             });
         });
    }

    /// <summary>
    /// Sends type and multi; the reply goes to StartBetOnWaterDiceCallBack, and the push goes to
    /// onPlayerHuDiceCheck.
    /// </summary>
    protected void StartBetOnWaterDice(int type,int multi)
    {
        var arg = new JsonObject();
        arg["type"] = type;
        arg["multi"] = multi;
        ServerProxy.Proxy.request("object.playerHandler.onPlayerHuDiceCheck", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
             {
                 StartBetOnWaterDiceCallBack(json);
             });
         });

    }

    /// <summary>
    /// Here the request object is named json and the reply result. HandlerError still receives the
    /// reply first and the request second, as everywhere else.
    /// </summary>
    protected void GetSignInPage()
    {
        JsonObject json = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onGetSignPage", json, (result) =>
         {
             MainThreadDispatcher.Post(() =>
            {
                Utility.HandlerError(result, json);
            });
         });
    }

    /// <summary>
    /// The reply goes to PlayerSignInNewCallBack, while the "onPlayerSignInNew" push goes to
    /// onPlayerSignInNew.
    /// </summary>
    protected void PlayerSignInNew()
    {
        JsonObject json = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onPlayerSignInNew", json, result =>
         {
             MainThreadDispatcher.Post(() =>
             {
                 PlayerSignInNewCallBack(result);
             });
         });
    }

    /// <summary>
    /// Claims the reward for the given day, sent unchanged as "day"; the result arrives through
    /// "onPlayerSignInRewardNew".
    /// </summary>
    protected void PlayerSinInContinueNew(int day)
    {
        var arg = new JsonObject();
        arg["day"] = day;
        ServerProxy.Proxy.request("object.playerHandler.onPlayerSignInRewardNew", arg, (json) =>
         {
             MainThreadDispatcher.Post(()=> 
             {
                 Utility.HandlerError(json, arg);
             });
         });
    }

    protected void GetDiscountPay()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("object.payHandler.onGetDiscountPay", arg, (json) =>
        {
            MainThreadDispatcher.Post(() =>
            {
                Utility.HandlerError(json, arg);
            });
        });
    }

    /// <summary>
    /// Sends the phone number and the code the player entered; the reply goes to
    /// onSetPlayerAuthPhoneCallBack.
    /// </summary>
    protected void AuthenPhone(string phoneNo, string authenCode)
    {
        var arg = new JsonObject();
        arg["phone"] = phoneNo;
        arg["code"] = authenCode;
        ServerProxy.Proxy.request("object.playerHandler.onSetPlayerAuthPhone", arg, json =>
        {
            MainThreadDispatcher.Post(()=> 
            {
                onSetPlayerAuthPhoneCallBack(json);
            });
        });
    }

    protected void GetCasionEntranceInfo()
    {
        var arg = new JsonObject();
        ServerProxy.Proxy.request("object.playerHandler.onPlayerOpenMiniPager", arg, (json) =>
         {
             MainThreadDispatcher.Post(() =>
             {
                 Utility.HandlerError(json, arg);
             });
         });
    }

    #endregion
    /// <summary>
    /// Handles every ServerProxy.WorldChat message. It first posts to the main thread, then routes
    /// the message by its "command" string to one hook.
    /// </summary>
    protected virtual void onWorldChat(JsonObject json)
    {
        MainThreadDispatcher.Post(() =>
        {
            // Unity overloads == so that a destroyed component compares equal to null. Messages
            // that arrive after destruction but before Dispose are therefore dropped instead of
            // reaching a dead object.
            if (this == null)
            {
                return;
            }
            // The command is matched exactly, since a C# string switch is case-sensitive. Commands
            // without a case reach default and are ignored.
            string command = json["command"].ToString();
            switch (command)
            {
                case "onGetPlayerInfo":
                    onGetPlayerInfo(json);
                    break;
                case "onGetRankList":
                    onGetRankList(json);
                    break;
                case "onGetMailList":
                    this.onGetMailList(json);
                    break;
                case "onGetMailItem":
                    onGetMailItem(json);
                    break;
                case "onGetPlayerQuests":
                    onGetPlayerQuests(json);
                    break;
                case "onGetPlayerQuest":
                    onGetPlayerQuest(json);
                    break;
                case "onDelMail":
                    onDelMail(json);
                    break;
                case "onWorldHornChat":
                    onWorldHornChat(json);
                    break;
                case "onGetNotice":
                    onGetNotice(json);
                    break;
                case "onGetTradeConf":
                    onGetTradeConf(json);
                    break;
                case "onPlayerSignIn":
                    onPlayerSignIn(json);
                    break;
                case "onSellItems":
                    onSellItems(json);
                    break;
                case "onBuyItems":
                    onBuyItems(json);
                    break;
                case "onGetVipConfig":
                    this.onGetVipConfig(json);
                    break;
                case "onGetPlayerBag":
                    onGetPlayerBag(json);
                    break;
                case "onGiveItems":
                    onGiveItems(json);
                    break;
                case "onGetTableConfig":
                    onGetTableConfig(json);
                    break;
                case "onGetPrivateInfo":
                    onGetPrivateInfo(json);
                    break;
                case "onBuyPrivateCount":
                    onBuyPrivateCount(json);
                    break;
                case "onGetLuckDraw":
                    onGetLuckDraw(json);
                    break;
                case "onUseLuckDraw":
                    onUseLuckDraw(json);
                    break;
                case "onGetUnlockEnergyInfo":
                    onGetUnlockEnergyInfo(json);
                    break;
                case "onForgeCannonEnergy":
                    onForgeCannonEnergy(json);
                    break;
                case "onSysMailReceived":
                    onSysMailReceived(json);
                    break;
                case "onGetExchangeConfig":
                    onGetExchangeConfig(json);
                    break;
                case "onExchangeItem":
                    onExchangeItem(json);
                    break;
                case "onNotifiyPaySuccess":
                    this.onNotifiyPaySuccess(json);
                    break;
                case "onPlayerAuthOrder":
                    onPlayerAuthOrder(json);
                    break;
                case "onSignInNotify":
                    this.onSignInNotify(json);
                    break;
                case "onPlayerNobleReward":
                    onPlayerNobleReward(json);
                    break;
                case "onSellGifts":
                    onSellGifts(json);
                    break;
                case "onRequestSocialByUid":
                    onRequestSocialByUid(json);
                    break;
                case "onGetSocialListByType":
                    onGetSocialListByType(json);
                    break;
                case "onAcceptSocialId":
                    onAcceptSocialId(json);
                    break;
                case "onRefuseSocialId":
                    onRefuseSocialId(json);
                    break;
                case "onRelieveSocialId":
                    onRelieveSocialId(json);
                    break;
                case "onIgnoreSocial":
                    onIgnoreSocial(json);
                    break;
                case "onRemoveIgnoreSocial":
                    onRemoveIgnoreSocial(json);
                    break;
                case "onSocialMessage":
                    onSocialMessage(json);
                    break;
                case "onSocialReadMessage":
                    onSocialReadMessage(json);
                    break;
                case "onGetSocialPlayerByUid":
                    onGetSocialPlayerByUid(json);
                    break;
                case "onSendGiftMailToPlayer":
                    onSendGiftMailToPlayer(json);
                    break;
                case "onSysSocialNotify":
                    onSysSocialNotify(json);
                    break;
                case "onRequestSocialId":
                    onRequestSocialId(json);
                    break;
                case "onGetPlayerGift":
                    onGetPlayerGift(json);
                    break;
                case "onCheckWaterMarginBox":
                    onCheckWaterMarginBox(json);
                    break;
                case "onGetSpreeReward":
                    onGetSpreeReward(json);
                    break;
                case "onGetEveryColorInfo":
                    onGetEveryColorInfo(json);
                    break;
                case "onColorBalance":
                    onColorBalance(json);
                    break;
                case "onGetEveryColorRank":
                    onGetEveryColorRank(json);
                    break;
                case "onGetEveryColorOutCome":
                    onGetEveryColorOutCome(json);
                    break;
                case "onPlayerColorReward":
                    onPlayerColorReward(json);
                    break;
                case "onPlayerColorMulti":
                    onPlayerColorMulti(json);
                    break;
                case "onPlayerColorMultiContinue":
                    onPlayerColorMultiContinue(json);
                    break;
                // The command name and the hook differ here: "onBullBalancePlayer" goes to
                // onBullBalancePlayerOutSide.
                case "onBullBalancePlayer":
                    this.onBullBalancePlayerOutSide(json);
                    break;
                case "onDiceBalancePlayer":
                    this.onDiceBalancePlayer(json);
                    break;
                // The red-packet commands go to private handlers below, so subclasses cannot
                // override them.
                case "onRedPacketsTime":
                    onRedPacketsTime(json);
                    break;
                case "onOpenRedPacket":
                    onOpenRedPacket(json);
                    break;
                case "onGetPvPRoomConfig":
                    onGetPvPRoomConfig(json);
                    break;
                case "onPlayerHuDiceCheck":
                    onPlayerHuDiceCheck(json);
                    break;
                case "onPlayerOpenDicePage":
                    onPlayerOpenDicePage(json);
                    break;
                case "onGetSignPage":
                    onGetSignPage(json);
                    break;
                case "onPlayerSignInNew":
                    this.onPlayerSignInNew(json);
                    break;
                case "onPlayerSignInRewardNew":
                    onPlayerSignInRewardNew(json);
                    break;
                case "onWorldWarningNotify":
                    onWorldWarningNotify(json);
                    break;
                case "onGetDiscountPay":
                    onGetDiscountPay(json);
                    break;
                case "onSelectSocialPlayerByUid":
                    onSelectSocialPlayerByUid(json);
                    break;
                case "onPlayerOpenMiniPager":
                    onPlayerOpenMiniPager(json);
                    break;
                default:
                    break;
            }
        });
    }

    /// <summary>
    /// Empty default hooks follow, and a subclass overrides the ones it needs. Names matching a
    /// case above are fed by onWorldChat, while ...CallBack names and a few others are fed directly
    /// by a request's reply.
    /// </summary>
    protected virtual void onGetPlayerInfo(JsonObject json)
    {
    }

    protected virtual void onGetRankList(JsonObject json)
    {
    }

    protected virtual void onGetMailList(JsonObject json)
    {

    }

    protected virtual void onGetMailItem(JsonObject json)
    {

    }

    protected virtual void onGetPlayerQuests(JsonObject json)
    {

    }

    protected virtual void onGetPlayerQuest(JsonObject json)
    {

    }

    protected virtual void onDelMail(JsonObject json)
    {

    }

    protected virtual void onWorldHornChat(JsonObject json)
    {

    }

    protected virtual void onGetNotice(JsonObject json)
    {

    }

    protected virtual void onGetTradeConf(JsonObject json)
    {

    }

    /// <summary>
    /// Called on the main thread after a successful login, with the player info from
    /// ServerProxy.Init.
    /// </summary>
    protected virtual void AfterEnterWorld(S_Player player)
    {
       
    }
    protected virtual void onPlayerSignIn(JsonObject json)
    {

    }
    protected virtual void onSellItems(JsonObject json)
    {

    }
    protected virtual void onBuyItems(JsonObject json)
    {

    }
    protected virtual void onGetVipConfig(JsonObject json)
    {
    }
    /// <summary>
    /// Receives only the mail id, taken from ReadMail's successful reply.
    /// </summary>
    protected virtual void OnReadMailItem(string id)
    {

    }
    protected virtual void onGetAllMailItem()
    {

    }
    /// <summary>
    /// Has no argument; DeleteAllMail calls it only when the reply has no error.
    /// </summary>
    protected virtual void onDelAllMails()
    {

    }
    protected virtual void onGetPlayerBag(JsonObject json)
    {
        
    }

    protected virtual void onGiveItems(JsonObject json)
    {

    }

    /// <summary>
    /// Fed by GiveProp's direct reply, not by a pushed command.
    /// </summary>
    protected virtual void onGiveProp(JsonObject json)
    {

    }

    protected virtual void OnSellItemCallBack(JsonObject json)
    {

    }

    protected virtual void OnBuyItemCallBack(JsonObject json)
    {

    }
    protected virtual void onGetTableConfig(JsonObject json)
    {

    }

    protected virtual void OnChangedAvatar(JsonObject json)
    {
      
    }

    protected virtual void onGetPrivateInfo(JsonObject json)
    {

    }

    protected virtual void onBuyPrivateCount(JsonObject json)
    {

    }

    protected virtual void OnBuyPrivateCountCallBack(JsonObject json)
    {

    }

    protected virtual void onGetLuckDraw(JsonObject json)
    {

    }

    protected virtual void onUseLuckDraw(JsonObject json)
    {

    }

    protected virtual void onGetUnlockEnergyInfo(JsonObject json)
    {

    }

    protected virtual void onForgeCannonEnergy(JsonObject json)
    {

    }

    protected virtual void onSysMailReceived(JsonObject json)
    {

    }

    protected virtual void onSetPlayerBand(JsonObject json)
    {

    }

    protected virtual void onGetExchangeConfig(JsonObject json)
    {

    }

    protected virtual void onExchangeItem(JsonObject json)
    {

    }

    protected virtual void onPlayerAuthOrder(JsonObject json)
    {

    }

    protected virtual void onNotifiyPaySuccess(JsonObject json)
    {

    }

    protected virtual void onSignInNotify(JsonObject json)
    {

    }

    protected virtual void onPlayerNobleReward(JsonObject json)
    {

    }

    protected virtual void onRequestSocialByUid(JsonObject json)
    {

    }

    protected virtual void onGetSocialListByType(JsonObject json)
    {

    }

    protected virtual void onAcceptSocialId(JsonObject json)
    {

    }

    protected virtual void onRefuseSocialId(JsonObject json)
    {

    }

    protected virtual void onRelieveSocialId(JsonObject json)
    {

    }

    protected virtual void onIgnoreSocial(JsonObject json)
    {

    }

    protected virtual void onRemoveIgnoreSocial(JsonObject json)
    {

    }

    protected virtual void onSocialMessage(JsonObject json)
    {

    }

    protected virtual void onSocialReadMessage(JsonObject json)
    {

    }

    protected virtual void onGetSocialPlayerByUid(JsonObject json)
    {

    }
    protected virtual void onSendGiftMailToPlayer(JsonObject json)
    {

    }

    protected virtual void onGetPlayerGift(JsonObject json)
    {

    }

    protected virtual void onSellGifts(JsonObject json)
    {

    }

    protected virtual void RequiredsocialCallBack(JsonObject json)
    {

    }

    protected virtual void SocialMessageCallBack(JsonObject json)
    {

    }

    protected virtual void IgnoresocialCallBack(JsonObject json)
    {

    }

    protected virtual void RemoveIgnoreSocialCallBack(JsonObject json)
    {

    }

    protected virtual void RelievesocialCallBack(JsonObject json)
    {

    }

    protected virtual void ReadMessageSocialCallBack(JsonObject json)
    {

    }

    protected virtual void SendGiftSocialCallBack(JsonObject json)
    {

    }

    protected virtual void SellgiftCallBack(JsonObject json)
    {

    }

    /// <summary>
    /// Public, unlike the other hooks; fed by the "onSysSocialNotify" command.
    /// </summary>
    public virtual void onSysSocialNotify(JsonObject json)
    {

    }

    protected virtual void GetRoleInfoCallBack(JsonObject json)
    {

    }

    protected virtual void onRequestSocialId(JsonObject json)
    {

    }

    protected virtual void onSelectSocialPlayerByUid(JsonObject json)
    {

    }

    protected virtual void ChangeNickNameCallBack(JsonObject json)
    {

    }

    protected virtual void WaterSlotBeginCallBack(JsonObject json)
    {

    }

    protected virtual void onCheckWaterMarginBox(JsonObject json)
    {

    }

    protected virtual void CheckSocialCanTrackCallBack(JsonObject json)
    {

    }

    protected virtual void ExChangeItemCallBack(JsonObject json)
    {

    }

    protected virtual void GetUnlockEnergyInfoCallBack(JsonObject json)
    {

    }

    protected virtual void onGetSpreeReward(JsonObject json)
    {

    }

    protected virtual void ExchangeCDKeyCallBack(JsonObject json)
    {

    }
    protected virtual void onGetEveryColorInfo(JsonObject json)
    {

    }

    protected virtual void onColorBalance(JsonObject json)
    {

    }

    /// <summary>
    /// Shared by four requests: both one-off bets and both continue bets, in and out of a room.
    /// </summary>
    protected virtual void LotteryBetCallBack(JsonObject json)
    {

    }

    protected virtual void onGetEveryColorRank(JsonObject json)
    {

    }

    protected virtual void onGetEveryColorOutCome(JsonObject json)
    {

    }

    protected virtual void onPlayerColorReward(JsonObject json)
    {

    }

    protected virtual void onPlayerColorMulti(JsonObject json)
    {

    }

    protected virtual void SendLoudSpeakerCallBack(JsonObject json)
    {

    }

    protected virtual void PlayerLostOrderCallBack(JsonObject json)
    {

    }

    protected virtual void onPlayerColorMultiContinue(JsonObject json)
    {

    }

    protected virtual void onGetPvPRoomConfig(JsonObject json)
    {

    }

    protected virtual void CheckEntranceCallBack(JsonObject json)
    {

    }

    protected virtual void onPlayerOpenDicePageCallBack(JsonObject json)
    {

    }

    protected virtual void onPlayerOpenDicePage(JsonObject json)
    {

    }

    protected virtual void onPlayerHuDiceCheck(JsonObject json)
    {

    }

    protected virtual void StartBetOnWaterDiceCallBack(JsonObject json)
    {

    }

    protected virtual void onPlayerSignInNew(JsonObject json)
    {

    }

    protected virtual void onGetSignPage(JsonObject json)
    {

    }

    protected virtual void onPlayerSignInRewardNew(JsonObject json)
    {

    }

    protected virtual void PlayerSignInNewCallBack(JsonObject json)
    {
    }

    protected virtual void onGetDiscountPay(JsonObject json)
    {

    }

    protected virtual void onSetPlayerAuthPhoneCallBack(JsonObject json)
    {

    }

    protected virtual void onPlayerOpenMiniPager(JsonObject json)
    {

    }

    /// <summary>
    /// Only removes the WorldChat subscription; it does not call ServerProxy.Dispose. An override
    /// that skips the base leaves this instance subscribed.
    /// </summary>
    public virtual void Dispose()
    {
        ServerProxy.WorldChat -= onWorldChat;
    }

    /// <summary>
    /// Shows at most one red-packet popup. If an object with the configured name already exists,
    /// the new announcement is ignored. Otherwise it loads the UI/RedPacket prefab, creates it at
    /// the origin and wires its click to open this packet.
    /// </summary>
    private void onRedPacketsTime(JsonObject json)
    {
        GameObject redPacket = GameObject.Find(ConfigManager.GameConfig.RedPacketGameObjectName);
        if (redPacket != null)
        {
            return;
        }
        Debug.Log(json);
        // The id is parsed here and captured by the click lambda, so each popup opens the packet
        // it was created for.
        int id = Convert.ToInt32(json["redPacketId"].ToString());
        GameObject obj = Resources.Load("UI/RedPacket") as GameObject;
        if (obj != null)
        {
            // The camera is set on the loaded prefab before Instantiate, so the copy starts with
            // Camera.main as its world camera.
            obj.GetComponent<Canvas>().worldCamera = Camera.main;
            GameObject go = Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
            if (go != null)
            {
                // The duplicate check above and both result handlers below look the popup up by
                // this name, so changing it breaks all three.
                go.name = ConfigManager.GameConfig.RedPacketGameObjectName;
                go.GetComponent<RedPacket>().OnClick = () =>
                {
                    CrabRedPacket(id);
                };
            }
        }
    }

    /// <summary>
    /// Re-parses the raw reply with Newtonsoft into S_CallBackPacketHeader and acts only when error
    /// is true. In that case the popup, if still present, is told the grab failed.
    /// </summary>
    private void OnOpenRedPacketCallBack(JsonObject json)
    {
        Debug.Log(json);
        S_CallBackPacketHeader retrunHeader = JsonConvert.DeserializeObject<S_CallBackPacketHeader>(json.ToString());
        if (retrunHeader.error == true)
        {
            GameObject redPacket = GameObject.Find(ConfigManager.GameConfig.RedPacketGameObjectName);
            if (redPacket != null)
            {
                redPacket.GetComponent<RedPacket>().CrabFailed();
            }
        }
    }

    /// <summary>
    /// Handles the pushed result of an opening and updates state only when uid matches the local
    /// player. Example: uid 1001 with local UID 1001, modify 500 and money 20500 shows 500 on the
    /// popup, sets the stored money to 20500 and raises OnPlayerInfoChanged.
    /// </summary>
    private void onOpenRedPacket(JsonObject json)
    {
        Debug.Log(json);
        int uid = Convert.ToInt32(json["uid"].ToString());
        if (uid == Global.Instance.UID)
        {
            long modyfiy = Convert.ToInt64(json["modify"].ToString());
            // money replaces the stored balance rather than being added to it, so the server's
            // total is what the client keeps.
            long money = Convert.ToInt64(json["money"].ToString());
            GameObject redPacket = GameObject.Find(ConfigManager.GameConfig.RedPacketGameObjectName);
            // The balance is updated even when the popup has already been closed.
            if (redPacket != null)
            {
                redPacket.GetComponent<RedPacket>().CrabSuccess(modyfiy);
            }
            Global.Instance.PlayerInfo.money = money;
            Global.Instance.OnPlayerInfoChanged();
        }
    }

    /// <summary>
    /// Re-parses the SimpleJson text into S_BullFightBalancePlayer. For the local uid only, it
    /// overwrites PlayerInfo.money and notifies listeners; other players' results and a null parse
    /// are ignored.
    /// </summary>
    protected virtual void onBullBalancePlayerOutSide(JsonObject json)
    {
        Debug.Log(json.ToString());
        S_BullFightBalancePlayer packBody = JsonConvert.DeserializeObject<S_BullFightBalancePlayer>(json.ToString());
        if (packBody != null)
        {
            if (packBody.uid == Global.Instance.UID)
            {
                Global.Instance.PlayerInfo.money = packBody.money;
                Global.Instance.OnPlayerInfoChanged();
            }
        }
    }


    /// <summary>
    /// Same flow as the bull-fight balance, using S_DiceBalancePlayer.
    /// </summary>
    protected virtual void onDiceBalancePlayer(JsonObject json)
    {
        Debug.Log(json.ToString());
        S_DiceBalancePlayer packBody = JsonConvert.DeserializeObject<S_DiceBalancePlayer>(json.ToString());
        if (packBody != null)
        {
            if (packBody.uid == Global.Instance.UID)
            {
                Global.Instance.PlayerInfo.money = packBody.money;
                Global.Instance.OnPlayerInfoChanged();
            }
        }
    }

    protected virtual void onWorldWarningNotify(JsonObject json)
    {
        Debug.Log(json.ToString());
        // Reads the "massage" key, spelled that way in the message. When that key is absent,
        // nothing is shown.
        if (json.ContainsKey("massage"))
        {
            GlobalTips.Show(json["massage"].ToString());
        }
    }
}
