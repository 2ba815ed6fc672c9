/*
 * Builds one toggle row per level number whenever the model's level list changes, and keeps a
 * single row highlighted. Awake subscribes LevelListChange to the model's levelListChange event
 * and OnDestroy removes it again. Each rebuild takes rows from the object pool, lays them out in
 * two columns and labels them. It also wires a click that shows the clicked row's "type" child and
 * hides the "type" child of every other row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using System;
using System.Linq;

public class PopupChooseLevelView : MonoBehaviour
{
    PopupChooseLevelModel popupChooseLevelModel;
    void Awake()
    {
        popupChooseLevelModel = GetComponent<PopupChooseLevelModel>();
        popupChooseLevelModel.levelListChange += LevelListChange;
    }

    void LevelListChange(List<int> _list)
    {
        popupChooseLevelModel.objs = Singleton<ObjectPool>.Instance.Add(ResType.PopupToggle, _list.Count);
        for (int i = 0; i < popupChooseLevelModel.objs.Count; i++)
        {
            popupChooseLevelModel.objs[i].transform.SetParent(popupChooseLevelModel.list.transform, false);
            // Rows 0 to 7 fill the left column, and later rows start again at the top of a column
            // 300 to the right. For example, i = 9 lands at (300, -90) and i = 3 at (0, -230).
            if (i > 7)
            {
              popupChooseLevelModel.objs[i].transform.localPosition = new Vector2(300, -((i - 8) * 70 + 20));
            }else
            {
                popupChooseLevelModel.objs[i].transform.localPosition = new Vector2(0, -(i * 70 + 20));
            }
            popupChooseLevelModel.objs[i].name = _list[i].ToString();
            // This is a copy made on each pass, so each click handler highlights its own row and
            // not the final value of i.
            int n = i;
            popupChooseLevelModel.objs[i].transform.Find("type").gameObject.SetActive(false);
            popupChooseLevelModel.objs[i].transform.Find("Label").GetComponent<Text>().text = "Lv." + _list[i];
            // Pooled toggles can come back already holding a Button from an earlier use; the check
            // stops a second Button being added, and its earlier listener is replaced.
            if (!popupChooseLevelModel.objs[i].GetComponent<Button>())
            {
                popupChooseLevelModel.objs[i].gameObject.AddComponent<Button>();
            }
            popupChooseLevelModel.objs[i].GetComponent<Button>().onClick.RemoveAllListeners();
            popupChooseLevelModel.objs[i].GetComponent<Button>().onClick.AddListener(() => {

                for (int j = 0; j < popupChooseLevelModel.objs.Count; j++)
                {
                    popupChooseLevelModel.objs[j].transform.Find("type").gameObject.SetActive(false);
                }
                popupChooseLevelModel.objs[n].transform.Find("type").gameObject.SetActive(true);
            });
        }
    }

    private void OnDestroy()
    {
        popupChooseLevelModel.levelListChange -= LevelListChange;
    }
}
