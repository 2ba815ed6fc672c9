/*
 * Lays out the level selection popup from pooled LevelBtn objects: one button at the top, then
 * fourteen labelled Level.1 to Level.14 in a grid. Their click listeners only print a number.
 */
using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using UnityEngine.UI;

public class PopupCommentLevelView : MonoBehaviour
{
    void Awake()
    {
        GameObject btn = Singleton<ObjectPool>.Instance.Add(ResType.LevelBtn, 1)[0];
        btn.transform.SetParent(transform, false);
        btn.transform.localPosition = new Vector2(-256, 267);
        if (!btn.GetComponent<Button>())
        {
            btn.AddComponent<Button>().onClick.AddListener(() =>
            {
                print(0);
            });
        }

        List<GameObject> btnList = Singleton<ObjectPool>.Instance.Add(ResType.LevelBtn, 14);
        int _x = 0;
        int _y = 0;
        for (int i = 0; i < btnList.Count; i++)
        {
            btnList[i].transform.SetParent(transform, false);
            // The grid wraps once x passes 266. Columns 0 to 3 sit at -256, -82, 92 and 266, and
            // column 4 would be at 440, so each row holds four buttons. The result is rows of 4,
            // 4, 4 and 2 at y 181, 95, 9 and -77.
            if (-256 + _x * 174 > 266)
            {
                _x = 0;
                _y++;
            }
            btnList[i].transform.localPosition = new Vector2(-256 + _x * 174, 181 - _y * 86);
            btnList[i].transform.Find("Text").GetComponent<Text>().text = "Level." + (i + 1);
            btnList[i].transform.Find("type/Text").GetComponent<Text>().text = "Level." + (i + 1);

            // A copy made on each pass of the loop, so each listener prints its own level rather
            // than the final loop value.
            int _num = i;
            if (!btnList[_num].GetComponent<Button>())
            {
                btnList[_num].AddComponent<Button>().onClick.AddListener(() =>
                {
                    print(_num + 1);
                });
            }
            _x++;
        }
    }

    void Update()
    {
    }
}
