/*
 * Controls a message popup that shows editable text and reports the result. SetUI takes the
 * initial text, a confirm callback and a cancel callback, each optional from the end. Any click
 * closes the popup first. The confirm button then passes the field's current text to the confirm
 * callback, and the cancel button or background calls the cancel callback.
 */
using AssemblyCSharp.Assets.MVC;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupClassMesageController : BaseUI<UIType>
{
    public InputField mesText;
    private Action<string> trueAction;
    private Action falseAction;

    public override UIType GetUIType()
    {
        return UIType.PopupClassMesage;
    }

    public override void Receipt(string eventName, params object[] data)
    {
    }

    protected override void SetUI(params object[] _uiParams)
    {
        if (_uiParams.Length > 0)
        {
            // The direct casts throw if a parameter has the wrong type; callbacks left out keep
            // their earlier values.
            mesText.text = (string)_uiParams[0];
            if(_uiParams.Length>1)
            {
                trueAction = (Action<string>)_uiParams[1];
                if(_uiParams.Length>2)
                {
                    falseAction = (Action)_uiParams[2];
                }
            }
        }
    }

    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        // The popup closes for every button, including names that the branches below do not
        // handle.
        Singleton<UIManager>.Instance.CloseUI(GetUIType(), 0);
        if (_btn.name == "trueBtn")
        {
            if(trueAction != null)
            {
                trueAction(mesText.text);
            }
        }
        else if (_btn.name == "falseBtn" || _btn.name == "bg")
        {
            if(falseAction != null)
            {
                falseAction();        
            }
        }
    }
}
