/*
 * Shows a brief hint: SetUI writes the first parameter into content and calls closeSelf one second
 * later, which closes the popup through the UI manager. OnAwake scales the first child in from
 * half size over 0.2 seconds.
 */
using AssemblyCSharp.Assets.MVC;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HintInfoPopUpController : BaseUI<UIType>
{

    public Text content;

    public override UIType GetUIType()
    {
        return UIType.HintInfoPopUp;
    }

    public override void Receipt(string eventName, params object[] data)
    {
    }

    protected override void SetUI(params object[] _uiParams)
    {
        content.text = (string)_uiParams[0];
        Invoke("closeSelf", 1);
    }

    protected override void OnAwake()
    {
        transform.GetChild(0).DOScale(0.5f, 0.2f).From();
    }

    protected override void OnRelease(float time = 0)
    {
        base.OnRelease(time);
    }

    private void closeSelf()
    {
        Singleton<UIManager>.Instance.CloseUI(UIType.HintInfoPopUp);
    }
}
