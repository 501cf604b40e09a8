using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using SimpleJson;
using UniRx;
using UnityEngine;

/// <summary>
/// 常用工具方法
/// </summary>
public static class Utility
{
    static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// 设备唯一标识
    /// </summary>
    public static string DeviceID
    {
        get { return SystemInfo.deviceUniqueIdentifier; }
    }

    /// <summary>
    /// 当前时间戳（毫秒）
    /// </summary>
    public static long NowTimeStamp
    {
        get { return (long)(DateTime.UtcNow - UnixEpoch).TotalMilliseconds; }
    }

    public static bool IsPressedEscKey
    {
        get { return Input.GetKeyDown(KeyCode.Escape); }
    }

    public static bool IsPressedEnterKey
    {
        get { return Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter); }
    }

    /// <summary>
    /// 服务器返回错误时提示玩家
    /// </summary>
    public static void HandlerError(JsonObject response, JsonObject request)
    {
        if (response == null || !response.ContainsKey("error") || !Convert.ToBoolean(response["error"]))
        {
            return;
        }
        int code = Convert.ToInt32(response["code"]);
        Debug.LogError(string.Format("request {0} failed: {1}", request, response));
        string message = string.Format(Word.UNKNOWN_ERROR, code);
        foreach (string name in Enum.GetNames(typeof(ServerErrorCode)))
        {
            var field = typeof(Word).GetField(name);
            if ((int)Enum.Parse(typeof(ServerErrorCode), name) == code && field != null)
            {
                message = (string)field.GetValue(null);
                break;
            }
        }
        MainThreadDispatcher.Post(() => MessageBox.ShowDialog(message, MessageBox.StyleEnum.OK));
    }

    /// <summary>
    /// 检查网络是否可用，不可用时提示玩家
    /// </summary>
    public static bool CheckNetWorkReachability()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            MessageBox.ShowDialog(Word.DisConnectWithServer, MessageBox.StyleEnum.OK);
            return false;
        }
        return true;
    }

    public static string ConvertNumber2String(long money)
    {
        return BullFightUtility.ConvertNumber2String(money);
    }

    /// <summary>
    /// 话费以角为单位，显示为元
    /// </summary>
    public static string ConvertTelephoneFare2String(long count)
    {
        return string.Format("{0:0.#}元", count / 10f);
    }

    /// <summary>
    /// 毫秒时间戳转换为本地时间
    /// </summary>
    public static DateTime ConvertIntDateTime(long timeStamp)
    {
        return UnixEpoch.AddMilliseconds(timeStamp).ToLocalTime();
    }

    public static string FilterNewLine(string text)
    {
        return text == null ? string.Empty : text.Replace("\r", string.Empty).Replace("\n", string.Empty);
    }

    public static void SetRotation(Transform transform, float angle)
    {
        transform.eulerAngles = new Vector3(0, 0, angle);
    }

    public static List<object> ToObjects<T>(this List<T> list)
    {
        return list.ConvertAll(item => (object)item);
    }

    /// <summary>
    /// 把列表按每组 count 个分组，每组是一个 List<T>
    /// </summary>
    public static List<object> SpliteList<T>(List<T> list, int count)
    {
        var result = new List<object>();
        for (int i = 0; i < list.Count; i += count)
        {
            result.Add(list.GetRange(i, Math.Min(count, list.Count - i)));
        }
        return result;
    }

    public static void Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }

    /// <summary>
    /// 三个骰子的点数和：4-10 为小，11-17 为大，三个相同为豹子
    /// </summary>
    public static string GetDiceName(List<int> dices)
    {
        if (dices[0] == dices[1] && dices[1] == dices[2])
        {
            return Word.GetDiceTypeName(4);
        }
        int total = dices[0] + dices[1] + dices[2];
        return Word.GetDiceTypeName(total >= 11 ? 1 : 0);
    }

    /// <summary>
    /// 捕鱼牌的小图地址，不是捕鱼牌返回 null
    /// </summary>
    public static string GetFragmentSmallImageURL(int id)
    {
        var config = Global.Instance.FragmentConfig;
        if (config == null || config.compose == null)
        {
            return null;
        }
        var item = config.compose.Find(c => c.id == id);
        return item == null ? null : item.smallUrl;
    }

    public static IEnumerator GetFragmentConfig(Action<S_FragmentConfig> callback)
    {
        WWW www = new WWW(ConfigManager.GameConfig.FragmentConfigURL);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);
            www.Dispose();
            yield break;
        }
        string text = www.text;
        www.Dispose();
        callback(JsonConvert.DeserializeObject<S_FragmentConfig>(text));
    }

    /// <summary>
    /// 图形验证码签名：md5(手机号 + 验证码 + 时间戳)
    /// </summary>
    public static string EncryptImageAuthenCode(string phone, string code, out string timeStamp)
    {
        timeStamp = NowTimeStamp.ToString();
        using (var md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(phone + code + timeStamp));
            return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
        }
    }

    public static IEnumerator HttpPut(string url, byte[] data, Dictionary<string, string> header, Action<int> callback)
    {
        var request = new HTTP.Request("PUT", url, data);
        foreach (var item in header)
        {
            request.AddHeader(item.Key, item.Value);
        }
        request.Send();
        while (!request.isDone)
        {
            yield return null;
        }
        callback(request.status);
    }
}
