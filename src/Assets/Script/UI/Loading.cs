/*
 * Shows one shared loading overlay, built lazily from the UI/Loading resource. Show waits 0.5 s
 * before appearing, so requests that call Hidden sooner never show it, then after 7 s more, if
 * still shown, drops the server connection and offers reconnect or return. ShowForever appears at
 * once with no timeout.
 */
using UnityEngine;

public class Loading : MonoBehaviour
{
    private void OnDestroy()
    {
        // Clears the static reference so the next Show builds a new overlay.
        _instance = null;
    }

    private const float ShowDelayTime = 0.5f;

    private const float LoadingTimeOut = 7f;
	private static Loading _instance;
    private bool isShowLoading;

    public void ShowLoading(bool isAlwaysJump2Login = false)
    {
        isShowLoading = true;
        LeanTween.delayedCall(gameObject, ShowDelayTime, () =>
          {
              // Hidden within the first 0.5 s clears this flag, so the overlay stays hidden.
              if (!isShowLoading)
              {
                  return;
              }
              gameObject.SetActive(true);
              LeanTween.delayedCall(gameObject, LoadingTimeOut, () =>
              {
                  //reconnect
                  if (gameObject.activeSelf && isShowLoading)
                  {
                      ServerProxy.Dispose();
                      HiddenLoading();
                      Debug.LogError("ShowLoading call back timeout");
                      MessageBox.ShowDialog(Word.RequestTimeOut, 
                          MessageBox.StyleEnum.ReconnectOrReturn,
                          isOK =>
                          {
                              // OK returns to the main page unless isAlwaysJump2Login was set;
                              // every other case disposes the connection and goes to login.
                              if (isOK && !isAlwaysJump2Login)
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
              });
          }
          );
    }

    public void ShowLoadingForever()
    {
        isShowLoading = true;
        gameObject.SetActive(true);
    }

    public void HiddenLoading()
    {
        isShowLoading = false;
        gameObject.SetActive(false);
        // Cancels both pending delayed calls so the timeout cannot fire after hiding.
        LeanTween.cancel(gameObject);
    }

    public static void Show(bool isAlwaysJump2Login=false)
    {
        if (_instance == null)
        {
            GameObject go = Instantiate(Resources.Load("UI/Loading")) as GameObject;
            _instance = go.GetComponent<Loading>();
        }
        _instance.ShowLoading(isAlwaysJump2Login);
  }

    public static void ShowForever()
    {
        if (_instance == null)
        {
            GameObject go = Instantiate(Resources.Load("UI/Loading")) as GameObject;
            _instance = go.GetComponent<Loading>();
        }
        _instance.ShowLoadingForever();
    }

	public static void Hidden(){
		if (_instance != null) {
			_instance.HiddenLoading ();
		}
	}
}
