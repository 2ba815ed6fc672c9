/*
 * Runs the loading overlay: a row of circles pulses in a staggered loop that never ends, and the
 * text label shows whatever progress message arrives with the "DownLoadFile" event.
 */
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingController : BaseUI<UIType>
{
    DownLoadFile downLoadFile = new DownLoadFile();

    private UIType GoToUI;
    private int ListLength;
    public Text text;

    public Transform[] circles;
    public override UIType GetUIType()
    {
        return UIType.Loading;
    }

    public override void Receipt(string eventName, params object[] data)
    {
        if (eventName == "DownLoadFile")
        {
            text.text = data[0].ToString();
        }
    }
    protected override void OnAwake()
    {
        Sequence sequence = DOTween.Sequence();
        for (int i = 0; i < circles.Length; i++)
        {
            // Circle i starts at i×0.15 s and yoyos to 1.3 and back over 0.4 s, so with three
            // circles one pass lasts 0.7 s.
            sequence.Insert(i * 0.15f, circles[i].DOScale(1.3f, .2f).SetLoops(2, LoopType.Yoyo));
        }
        sequence.SetLoops(-1);
    }
    protected override void OnLoadData()
    {
    }
}
