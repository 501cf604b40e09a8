/*
 * Passes the typed nickname and password to the Authen login request and closes itself, clearing
 * both fields when it is disposed.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJson;
using Newtonsoft.Json;
public class NickNameLogin : DialogBase
{
    #region Interface
    public InputField NickName;
    public InputField Password;
    #endregion

    #region Private
    private Authen _authon = new Authen();
    #endregion

    #region Mono
    protected override void OnCreate()
    {
    }

    protected override void OnDispose()
    {
        NickName.text = string.Empty;
        Password.text = string.Empty;
    }
    #endregion
    #region UserInteraction
    public void OnOKButtonClicked()
    {
        // When the reachability check fails, no request is made and the dialog stays open.
        if (!Utility.CheckNetWorkReachability())
        {
            return;
        }
        _authon.LoginRequestEx(NickName.text, Password.text);
        Close();
    }
    #endregion
}
