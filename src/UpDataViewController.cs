/*
 * Shows the update prompt with the server's version number and lets the user go to an app market.
 * SetUI compares the major and minor parts of that version with the installed one. The close
 * button is shown only when both match, so any other difference leaves no way to dismiss the
 * prompt. The market button picks a market package from the device model and opens the app's
 * market page through an Android intent.
 */
using AssemblyCSharp.Assets.MVC;
using UnityEngine;

/// <summary>
/// 更新包
/// </summary>
public class UpDataViewController : BaseUI<UIType>
{
    private string versionNumber = "";
    private string url = "";
    public GameObject closeBtn;

    public override UIType GetUIType()
    {
        return UIType.UpDataView;
    }

    public override void Receipt(string eventName, params object[] data)
    {
    }

    protected override void SetUI(params object[] _uiParams)
    {
        if (_uiParams.Length != 0)
        {
            // Parameters: [0] the version number to compare, [1] a URL kept in a field and not
            // read anywhere else here.
            versionNumber = _uiParams[0].ToString();
            if (_uiParams.Length > 1)
            {
                url = _uiParams[1].ToString();
            }
        }
        bool isupdate = true;
        string[] c = new string[] { "." };
        // A version without a minor part counts as a different minor version.
        string[] win = versionNumber.Split(c, System.StringSplitOptions.None);
        string[] local = (Application.version).Split(c, System.StringSplitOptions.None);
        // With server 2.3.5 and local 2.3.1, both parts match, so the prompt can be closed. With
        // 2.4.0, the minor part differs and the close button stays hidden.
        if (win[0] != local[0])
        {
            isupdate = false;
        }
        if (win.Length < 2 || local.Length < 2 || win[1] != local[1])
        {
            isupdate = false;
        }
        print(isupdate);
        closeBtn.SetActive(isupdate);
    }

    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if (_btn.name == "CloseBtn")
        {

            Singleton<UIManager>.Instance.CloseUI(UIType.UpDataView);
        }
        else if (_btn.name == "GotoStoreBtn")
        {
            OnRateToStore();
        }
    }

    public void OnRateToStore()
    {
        // The lower-cased device model is matched against several vendor names; when none matches,
        // a general market package is used.
        string model = SystemInfo.deviceModel.ToLower();
        Debug.Log(model);
        if (model.Contains("huawei"))
        {
            RateToOther("com.GarreLor.deerbayTeacher", "com.huawei.appmarket");
        }
        else if (model.Contains("xiaomi"))
        {
            RateToOther("com.GarreLor.deerbayTeacher", "com.xiaomi.market");
        }
        else if (model.Contains("oppo"))
        {
            RateToOther("com.GarreLor.deerbayTeacher", "com.oppo.market");
        }
        else if (model.Contains("vivo"))
        {
            RateToOther("com.GarreLor.deerbayTeacher", "com.bbk.appstore");
        }
        else
        {
            RateToOther("com.GarreLor.deerbayTeacher", "com.tencent.android.qqdownloader");
        }
    }

    public static void RateToOther(string appPkg, string marketPkg)
    {
        // The intent is skipped in the editor, where there is no Android activity to start it.
        if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_VIEW"));
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "market://details?id=" + appPkg);
            intentObject.Call<AndroidJavaObject>("setData", uriObject);
            intentObject.Call<AndroidJavaObject>("setPackage", marketPkg);
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);
        }
    }
}
