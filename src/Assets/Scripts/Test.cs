/*
 * Sends an HTTP PUT with a UTF-8 body and caller-supplied headers as a coroutine that waits frame
 * by frame until the request finishes. It also shows a given string in an OK dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HTTP;

public class Test : MonoBehaviour
{
    protected static System.Text.UTF8Encoding Encoding = new System.Text.UTF8Encoding();

    public void OnButtonClicked()
    {
    }

    public IEnumerator HttpPut(string url, string input, Dictionary<string, string> header)
    {
        byte[] bs = Encoding.GetBytes(input);
        var request = new Request("PUT", url, bs);
        foreach (var item in header)
        {
            request.AddHeader(item.Key, item.Value);
        }

        request.Send();
        // Yielding null resumes the coroutine on the next frame until the request reports done;
        // the response is not read.
        while (!request.isDone)
        {
            yield return (null);
        }
    }

    public void OnCallBack(string path)
    {
        MessageBox.ShowDialog(path, MessageBox.StyleEnum.OK, null);
    }
}
