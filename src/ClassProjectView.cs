/*
 * Draws the plan list with a lock toggle per unit whenever ClassProjectModel's rows are set. For
 * each unit it takes a pooled row, shows the on or off indicator from isLock and lays out pooled
 * course cells four per line. It wires the row's openBtn to the controller's PostUnLock for that
 * unit and row. The list container is sized from the summed row offsets.
 */
using System.Collections.Generic;
using AssemblyCSharp.Assets.MVC;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.Tool;
using LitJson;

public class ClassProjectView : MonoBehaviour
{
    private ClassProjectModel classProjectModel;

    // Use this for initialization
    void Awake()
    {
        classProjectModel = GetComponent<ClassProjectModel>();
        classProjectModel.rowUnitPlanChange += RowUnitPlanChange;
    }

    void RowUnitPlanChange(List<ClassPlanData.ClassPlanUnit> _list)
    {
        print(_list);
        List<GameObject> objs = Singleton<ObjectPool>.Instance.Add(ResType.ProjectUnit, _list.Count);
        // Rows start 70 below the container top; each one adds its divider depth plus 50.
        int height = 70;
        for (int i = 0; i < objs.Count; i++)
        {
            objs[i].transform.SetParent(classProjectModel.list.transform, false);
            objs[i].transform.localPosition = new Vector2(0, -height);
            objs[i].transform.Find("Text").GetComponent<Text>().text = "unit" + _list[i].planUnit;
            // A locked unit shows off and an unlocked one shows on; PostUnLock later swaps these
            // same two objects.
            if (_list[i].isLock)
            {
                objs[i].transform.Find("openBtn/on").gameObject.SetActive(false);
                objs[i].transform.Find("openBtn/off").gameObject.SetActive(true);
            }
            else
            {
                objs[i].transform.Find("openBtn/on").gameObject.SetActive(true);
                objs[i].transform.Find("openBtn/off").gameObject.SetActive(false);
            }
            List<GameObject> objs1 = Singleton<ObjectPool>.Instance.Add(ResType.ProjectCourse, _list[i].studyPlanList.Count);
            int j1 = 0;
            for (int j = 0; j < objs1.Count; j++)
            {
                objs1[j].transform.SetParent(objs[i].transform.Find("List").gameObject.transform, false);   //action
                // Four cells per line, 60 apart vertically. Example: j = 6 gives j1 = 1, column 2,
                // x = 300, y = -60.
                if (j - j1 * 4 > 3)
                {
                    j1++;
                }
                objs1[j].transform.localPosition = new Vector2((j - j1 * 4) * 150, -j1 * 60);
                if (!string.IsNullOrEmpty(_list[i].studyPlanList[j].taskReadNumber))
                {
                    StageData.CourseInfo _data = ResourcePool.GetCourse(_list[i].studyPlanList[j].taskReadNumber);
                    objs1[j].transform.Find("Text").GetComponent<Text>().text = System.Text.RegularExpressions.Regex.Split(_data.readSystemName, "_",
                        System.Text.RegularExpressions.RegexOptions.IgnoreCase)[0];
                }
                else
                {
                    objs1[j].transform.Find("Text").GetComponent<Text>().text = _list[i].studyPlanList[j].planText;
                }
                // The marker is set in both branches, so a reused pooled cell does not keep an
                // earlier state.
                if (_list[i].studyPlanList[j].planType != "work")
                {
                    objs1[j].transform.Find("type").gameObject.SetActive(true);
                }
                else
                {
                    objs1[j].transform.Find("type").gameObject.SetActive(false);
                }
            }
            // i1 copies i so the listener gets this unit and row, not the loop's final index.
            int i1 = i;
            // Pooled rows can come back with a Button already attached, so its earlier listener is
            // replaced with this unit's.
            if (!objs[i1].transform.Find("openBtn").GetComponent<Button>())
            {
                objs[i].transform.Find("openBtn").gameObject.AddComponent<Button>();
            }
            objs[i1].transform.Find("openBtn").GetComponent<Button>().onClick.RemoveAllListeners();
            objs[i1].transform.Find("openBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                GetComponent<ClassProjectController>().PostUnLock(_list[i1],objs[i1]);
            });
            // Divider under the last grid line: j1 = 0 gives y = -70 - 60 - 20 = -150, and the
            // next row moves down 200.
            objs[i].transform.Find("line").transform.localPosition = new Vector2(objs[i].transform.Find("line").transform.localPosition.x, -70 - (j1 + 1) * 60 - 20);
            height += Mathf.Abs((int)objs[i].transform.Find("line").transform.localPosition.y) + 50;
        }
        // Height is the summed offset plus 100; the container's width is kept.
        classProjectModel.list.GetComponent<RectTransform>().sizeDelta = new Vector2(classProjectModel.list.GetComponent<RectTransform>().sizeDelta.x, height + 100);

    }

    void OnDestroy()
    {
        classProjectModel.rowUnitPlanChange -= RowUnitPlanChange;
    }
}
