/*
 * Opening the network error popup closes the loading screen at once and keeps an optional callback
 * taken from the first parameter. A click closes the popup, and the callback runs only when the
 * clicked button is named "btn".
 */
using UnityEngine;
using AssemblyCSharp.Assets.MVC;
using DG.Tweening;
using System;

public class NetWorkErrorController : BaseUI<UIType>
{
    private Action action;
    public override UIType GetUIType()
    {
        return UIType.NetWorkError;
    }

    public override void Receipt(string eventName, params object[] data)
    {
    }

    protected override void SetUI(params object[] _uiParams)
    {
        Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
        // With no parameters, the field keeps the action from an earlier opening, because it is
        // never cleared.
        if (_uiParams.Length > 0)
        {
            action = (Action)_uiParams[0];
        }
    }
    public void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        Singleton<UIManager>.Instance.CloseUI(UIType.NetWorkError);
        if (_btn.name == "btn")
        {
            if (action != null)
            {
                action();
            }
        }
    }
}
