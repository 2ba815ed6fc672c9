/*
 * At startup this turns off logging, keeps the screen awake, caps the frame rate at 60 and records
 * the canvas size in Global. With no saved token it goes straight to login. Otherwise it shows
 * loading and asks the server for the app version. When that version differs from the build, it
 * opens the update view and login. When the version matches, GotoMain fetches the user info,
 * stores the user and loads the "main" scene, or falls back to login if the request fails.
 */
using UnityEngine;
using Tacticsoft;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;

public class OpeningInitial : MonoBehaviour
{

    void Start()
    {
        // This turns off output for every Debug.Log call in the app, including the upload logs.
        Debug.unityLogger.logEnabled=false;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = 60;
        // The size comes from the RectTransform of the first Canvas found, so it is in canvas
        // units rather than pixels.
        Global.screenWidth = FindObjectOfType<Canvas>().GetComponent<RectTransform>().sizeDelta.x;
        Global.screenHeight = FindObjectOfType<Canvas>().GetComponent<RectTransform>().sizeDelta.y;
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("token")))
        {
            Singleton<UIManager>.Instance.OpenUICloseOther(UIType.Login);
        }
        else
        {
            Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
            Singleton<WWWJson>.Instance.WWWGetJson<Version>(UIType.UpDataView, NetWork.GetAppVersion, "", (json) =>
            {
                Singleton<UIManager>.Instance.CloseUI(UIType.Loading);
                // On a non-200 code the loading screen closes and nothing else opens.
                if (json.code == 200)
                {
                    // The check is plain string inequality, so an older server version also opens
                    // the update view.
                    if (Application.version != json.data.androidVersionInfo.versionNumber)
                    {
                        Singleton<UIManager>.Instance.OpenUI(UIType.UpDataView, json.data.androidVersionInfo.versionNumber, json.data.androidVersionInfo.downloadUrl);
                        Singleton<UIManager>.Instance.OpenUICloseOther(UIType.Login);
                    }
                    else
                    {

                        GotoMain();
                    }
                }
            });
            
        }
    }

    private void GotoMain()
    {
        // GotoMain runs only after Start has found a non-empty saved token.
        Global.token = PlayerPrefs.GetString("token");
        Singleton<WWWJson>.Instance.WWWGetJson<GetInfoData>(UIType.Login, NetWork.GetInfo, "", delegate (GetInfoData jsonData)
        {
            if (jsonData.code == 200)
            {
                DDOLSingleton<UserData>.Instance.user = jsonData.user;
                UnityEngine.SceneManagement.SceneManager.LoadScene("main");
            }
            else
            {
                Singleton<UIManager>.Instance.OpenUICloseOther(UIType.Login);
            }
        });
    }
}
