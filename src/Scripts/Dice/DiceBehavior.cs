/*
 * Base behaviour for a dice table that talks to the server through ServerProxy. Each request names
 * a route, and each reply is posted to the main thread before it is used. Server pushes on the
 * onDiceChat channel are dispatched by their command field to empty virtual hooks that subclasses
 * override. RegistDiceChat and UnRegistDiceChat add and remove that listener.
 */
using System;
using UnityEngine;
using Pomelo.DotNetClient;
using SimpleJson;
using UniRx;

public class DiceBehavior : WorldBehaviour
{
    public void Enter()
    {
        string route = "miniDice.diceHandler.onEnterDiceTable";
        JsonObject msg = new JsonObject();
        // Post moves the reply onto the main thread before any Unity object is touched;
        // RegisterEvent runs right after the request is sent, not after the reply.
        ServerProxy.Proxy.request(route, msg, (json) => {

            MainThreadDispatcher.Post(() => {
                OnEnterRoomCallBack(json);
            });
        });
        RegisterEvent();
    }

    protected void RegistDiceChat()
    {
        // Guarded against a missing proxy, so with no connection these calls do nothing.
        if (ServerProxy.Proxy != null)
        {
            ServerProxy.Proxy.on("onDiceChat", onDiceChat);
        }
    }

    protected void UnRegistDiceChat()
    {
        if (ServerProxy.Proxy != null)
        {
            ServerProxy.Proxy.RemoveOn("onDiceChat");
        }
    }

    protected virtual void OnEnterRoomCallBack(JsonObject json)
    {
        
    }

    protected void GetTableStatus()
    {
        var route = "miniDice.diceHandler.onGetDiceTableStatus";
        JsonObject input = new JsonObject();
        // The reply only goes to Utility.HandlerError; onGetDiceTableStatus runs only when the
        // same command arrives through onDiceChat.
        ServerProxy.Proxy.request(route, input, (resp) => {

            MainThreadDispatcher.Post(() => {
                Utility.HandlerError(resp, input);
            });
        });
    }

    protected virtual void onGetDiceTableStatus(JsonObject json)
    {

    }

    protected void LeaveRoom()
    {
        var route = "miniDice.diceHandler.onLevelDiceTable";
        JsonObject input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (resp) => {

            MainThreadDispatcher.Post(() =>
            {
                Utility.HandlerError(resp, input);
            });
        });
    }

    protected void PlayerMulti(int type, long multi)
    {
        var route = "object.playerHandler.onPlayerDiceMulti";
        JsonObject input = new JsonObject();
        // type and multi are sent as given. The reply reaches onPlayerDiceMultiCallBack, while
        // onPlayerDiceMulti handles the pushed command.
        input["type"] = type;
        input["multi"] = multi;
        ServerProxy.Proxy.request(route, input, resp =>
        {
            MainThreadDispatcher.Post(() => {

                onPlayerDiceMultiCallBack(resp);
            });
        });
    }

    protected virtual void onGameStart(JsonObject json)
    {
        
    }

    protected virtual void onGameBalance(JsonObject json)
    {
    }

    protected virtual void onPlayerDiceMulti(JsonObject json)
    {
        
    }

    protected virtual void onPlayerDiceMultiCallBack(JsonObject json)
    {

    }

    protected void GetDiceOutCome()
    {
        var route = "miniDice.diceHandler.onGetDiceOutCome";
        JsonObject input = new JsonObject();
        ServerProxy.Proxy.request(route, input, (resp) => {

            MainThreadDispatcher.Post(() => {
                Utility.HandlerError(resp, input);
            });
        });
    }

    protected virtual void onGetDiceOutCome(JsonObject json)
    {

    }

    private void onDiceChat(JsonObject json)
    {
        MainThreadDispatcher.Post(() => {
            // Unity's overloaded == reports a destroyed component as null, so a push that arrives
            // after this object is destroyed is dropped.
            if (this == null)
            {
                return;
            }

            String command = json["command"].ToString();

            // Unlisted commands fall through and are ignored.
            switch (command)
            {
                case "onPlayerDiceMulti":
                    onPlayerDiceMulti(json);
                    break;
                case "onGameBalance":
                    onGameBalance(json);
                    break;
                case "onGameStart":
                    onGameStart(json);
                    break;
                case "onGetDiceTableStatus":
                    onGetDiceTableStatus(json);
                    break;
                case "onGetDiceOutCome":
                    onGetDiceOutCome(json);
                    break;
            }
        });
    }
}
