/*
 * A yes/no popup. SetUI shows the message from the first parameter and keeps optional callbacks
 * from the second and third. Any click closes the popup. A click on "trueBtn" then runs the first
 * callback, and a click on "falseBtn" or on the background "bg" runs the second. A click on any
 * other button name only closes the popup.
 */
using AssemblyCSharp.Assets.MVC;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupChooseController : BaseUI<UIType>
{
    public Text mesText;
    private Action trueAction;
    private Action falseAction;

    public override UIType GetUIType()
    {
        return UIType.PopupChoose;
    }

    public override void Receipt(string eventName, params object[] data)
    {
    }

    protected override void SetUI(params object[] _uiParams)
    {
        // Callbacks set by an earlier opening stay in place when fewer parameters are passed,
        // because they are never reset.
        if (_uiParams != null)
        {
            mesText.text = (string)_uiParams[0];
            if (_uiParams.Length > 1)
            {
                trueAction = (Action)_uiParams[1];
            }
            if (_uiParams.Length > 2)
            {
                falseAction = (Action)_uiParams[2];
            }
        }
    }

    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        Singleton<UIManager>.Instance.CloseUI(UIType.PopupChoose);
        if (_btn.name == "trueBtn")
        {
            if (trueAction!=null)
            {
                trueAction();
            }
        }
        else
        {
            if (_btn.name=="falseBtn" || _btn.name == "bg")
            {
                if (falseAction!=null)
                {
                    falseAction();
                }
            }
        }
    }
}
