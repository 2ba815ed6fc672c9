/*
 * Shows one of two static text panels in a single screen: the first open parameter picks List1
 * with the title 用户协议 (user agreement) or List2 with 隐私政策 (privacy policy), hides the other panel,
 * and the return button closes the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;

public class AboutUsController : BaseUI<UIType>
{
    bool isUserMes = true;

    /// <summary>
    /// 获取UI类型
    /// </summary>
    /// <returns></returns>
    public override UIType GetUIType()
    {
        return UIType.AboutUs;
    }

    public override void Receipt(string eventName, params object[] data)
    {
    }

    protected override void SetUI(params object[] _uiParams)
    {
        // The first open parameter must be a bool, because a missing or non-bool value makes this
        // index or cast throw.
        isUserMes = (bool)_uiParams[0];
        if (isUserMes)
        {
            transform.Find("List1").gameObject.SetActive(true);
            transform.Find("List2").gameObject.SetActive(false);
            transform.Find("Title/Text").GetComponent<Text>().text = "用户协议";


        }
        else
        {
            transform.Find("List2").gameObject.SetActive(true);
            transform.Find("List1").gameObject.SetActive(false);
            transform.Find("Title/Text").GetComponent<Text>().text = "隐私政策";


        }
    }

    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if (_btn.name == "returnBtn")
        {
            Singleton<UIManager>.Instance.CloseUI(GetUIType(), 0f);
        }
    }
}
