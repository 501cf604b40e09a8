using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 异步下载图片（头像、活动图）并显示到 Image 上
/// </summary>
public class AsyncImageDownload : MonoBehaviour
{
    /// <summary>
    /// 下载完成时判断是否还需要这张图（节点可能已经换了数据）
    /// </summary>
    public delegate bool CheckHandler(string url);

    static AsyncImageDownload _instance;
    readonly Dictionary<string, Sprite> _cache = new Dictionary<string, Sprite>();

    public static AsyncImageDownload CreateSingleton()
    {
        if (_instance == null)
        {
            GameObject go = new GameObject("AsyncImageDownload");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<AsyncImageDownload>();
        }
        return _instance;
    }

    public void SetAsyncImage(string url, Image image, CheckHandler check = null, bool isCache = false)
    {
        if (string.IsNullOrEmpty(url) || image == null)
        {
            return;
        }
        Sprite sprite;
        if (isCache && _cache.TryGetValue(url, out sprite))
        {
            image.sprite = sprite;
            return;
        }
        StartCoroutine(Download(url, image, check, isCache));
    }

    public static IEnumerator SimpleSetAsyncImage(string url, Image image, CheckHandler check)
    {
        return CreateSingleton().Download(url, image, check, false);
    }

    IEnumerator Download(string url, Image image, CheckHandler check, bool isCache)
    {
        WWW www = new WWW(url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(string.Format("download {0} failed: {1}", url, www.error));
            www.Dispose();
            yield break;
        }
        Texture2D texture = www.texture;
        www.Dispose();
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        sprite.name = url;
        if (isCache)
        {
            _cache[url] = sprite;
        }
        if (image != null && (check == null || check(url)))
        {
            image.sprite = sprite;
        }
    }
}
