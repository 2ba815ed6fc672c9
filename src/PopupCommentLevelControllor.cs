/*
 * Registers the level popup under UIType.PopupCommentLevel. Clicks only pass Music.click to the
 * base handler, and received events are ignored.
 */
using UnityEngine;
using AssemblyCSharp.Assets.MVC;

public class PopupCommentLevelControllor : BaseUI<UIType>
{
    public override UIType GetUIType()
    {
        return UIType.PopupCommentLevel;
    }

    public override void Receipt(string eventName, params object[] data)
    {
    }

    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
    }
}
