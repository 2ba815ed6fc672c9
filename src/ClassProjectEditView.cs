/*
 * Draws the editable plan list each time ClassProjectEditModel's rows are set. It destroys the
 * previous rows, takes one pooled unit row per plan unit and one pooled course cell per plan
 * entry, and lays the cells out four per line. Each cell's remove button opens a confirmation
 * popup that leads to the controller's RemoveProject. Each unit's add button offers that unit's
 * courses not yet planned, and the popup's callback calls AddProject. The list container's height
 * comes from the summed row offsets.
 */
using System.Collections.Generic;
using AssemblyCSharp.Assets.MVC;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.Tool;
using System;

public class ClassProjectEditView : MonoBehaviour
{
    private ClassProjectEditModel classProjectEditModel;

    /// <summary>
    /// Rows from the last redraw, kept so the next redraw can destroy them.
    /// </summary>
    private List<GameObject> objs;

    // Use this for initialization
    void Awake()
    {
        classProjectEditModel = GetComponent<ClassProjectEditModel>();
        // OnDestroy removes this handler again, so the model stops calling into the destroyed
        // view.
        classProjectEditModel.rowUnitPlanChange += RowUnitPlanChange;
    }

    void RowUnitPlanChange(List<ClassPlanData.ClassPlanUnit> _list)
    {
        if (objs != null)
        {
            for (int i = 0; i < objs.Count; i++)
            {
                Destroy(objs[i]);
            }
        }
        // _list must not be null, since its Count is read here; an empty list draws no rows.
        objs = Singleton<ObjectPool>.Instance.Add(ResType.ProjectUnit, _list.Count);
        // Vertical offset of the next row, starting 420 below the container top; each row adds its
        // divider depth plus 50.
        int height = 420;
        for (int i = 0; i < objs.Count; i++)
        {
            objs[i].transform.SetParent(classProjectEditModel.list.transform, false);
            objs[i].transform.localPosition = new Vector2(0, -height);
            objs[i].transform.Find("Text").GetComponent<Text>().text = "unit" + _list[i].planUnit;
            // The lock toggle is hidden while editing.
            objs[i].transform.Find("openBtn").gameObject.SetActive(false);
            List<GameObject> objs1 = Singleton<ObjectPool>.Instance.Add(ResType.ProjectCourse, _list[i].studyPlanList.Count);
            int j1 = 0;
            // i0 and j2 copy the loop variables so each listener captures its own unit and entry
            // rather than the loop's last values.
            int i0 = i;
            for (int j = 0; j < objs1.Count; j++)
            {
                objs1[j].transform.Find("removeBtn").gameObject.SetActive(true);
                objs1[j].transform.SetParent(objs[i].transform.Find("List").gameObject.transform, false);   //action
                // j1 is the grid line and advances when the column j - j1*4 would reach 4.
                // Example: j = 5 gives j1 = 1, column 1, x = 150, y = -80.
                if (j - j1 * 4 > 3)
                {
                    j1++;
                }
                objs1[j].transform.localPosition = new Vector2((j - j1 * 4) * 150, -j1 * 80);
                // Entries with a taskReadNumber show the course name up to its first underscore;
                // the others show planText.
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
                // The type marker is turned on for every planType other than work.
                if (_list[i].studyPlanList[j].planType != "work")
                {
                    objs1[j].transform.Find("type").gameObject.SetActive(true);
                }
                int j2 = j;
                if (!objs1[j].transform.Find("removeBtn").GetComponent<Button>())
                {
                    objs1[j].transform.Find("removeBtn").gameObject.AddComponent<Button>().onClick.AddListener(() =>
                    {
                        Action action = () =>
                        {
                            // The id is turned into text and parsed as an int for the delete
                            // request.
                            GetComponent<ClassProjectEditController>().RemoveProject(int.Parse(_list[i0].studyPlanList[j2].id.ToString()));
                        };
                        // Deletion happens only through the confirmation popup's action.
                        Singleton<UIManager>.Instance.OpenUI(UIType.PopupChoose, "是否删除当前课程计划", action);
                    });
                }
            }
            // When the count is a positive multiple of 4, the last line is full, so j1 advances
            // and the add button starts a new line. Example: 8 cells end with j1 = 1, which
            // becomes 2, giving column 0.
            if (objs1.Count > 0 && objs1.Count / 4 == objs1.Count / 4.0f)
            {
                j1++;
            }
            objs[i].transform.Find("List/addBtn").gameObject.SetActive(true);
            if (!objs[i].transform.Find("List/addBtn").GetComponent<Button>())
            {
                objs[i].transform.Find("List/addBtn").gameObject.AddComponent<Button>().onClick.AddListener(() =>
                {
                    // Built on each click from the current course data. In the course matching the
                    // class level, and the unit matching this plan unit, each reading whose
                    // readNumber is not already a taskReadNumber in the plan becomes a work entry
                    // with no id.
                    List<ClassPlanData.ClassPlanInfo> _courseList = new List<ClassPlanData.ClassPlanInfo>();
                    for (int i1 = 0; i1 < DDOLSingleton<UserData>.Instance.courseData.Count; i1++)
                    {
                        if (DDOLSingleton<UserData>.Instance.courseData[i1].readLevel == classProjectEditModel.classInfo.classReadLevel)
                        {
                            for (int i2 = 0; i2 < DDOLSingleton<UserData>.Instance.courseData[i1].unitList.Count; i2++)
                            {
                                if (DDOLSingleton<UserData>.Instance.courseData[i1].unitList[i2].unit == _list[i0].planUnit)
                                {
                                    for (int i3 = 0; i3 < DDOLSingleton<UserData>.Instance.courseData[i1].unitList[i2].readInfoList.Count; i3++)
                                    {
                                        if (_list[i0].studyPlanList.Count > 0)
                                        {
                                            for (int i4 = 0; i4 < _list[i0].studyPlanList.Count; i4++)
                                            {
                                                // A match breaks out; reaching the last plan entry
                                                // without one adds the reading.
                                                if (_list[i0].studyPlanList[i4].taskReadNumber == DDOLSingleton<UserData>.Instance.courseData[i1].unitList[i2].readInfoList[i3].readNumber)
                                                {
                                                    break;
                                                }
                                                if (i4 == _list[i0].studyPlanList.Count - 1)
                                                {
                                                    _courseList.Add(new ClassPlanData.ClassPlanInfo
                                                    {
                                                        id = null,
                                                        planType = "work",
                                                        planText = "作业",
                                                        taskReadNumber = DDOLSingleton<UserData>.Instance.courseData[i1].unitList[i2].readInfoList[i3].readNumber
                                                    });
                                                }
                                            }
                                        }
                                        else
                                        {
                                            _courseList.Add(new ClassPlanData.ClassPlanInfo
                                            {
                                                id = null,
                                                planType = "work",
                                                planText = "作业",
                                                taskReadNumber = DDOLSingleton<UserData>.Instance.courseData[i1].unitList[i2].readInfoList[i3].readNumber
                                            });
                                        }
                                    }
                                    break;
                                }
                            }
                            break;
                        }
                    }
                    // The popup gets the choices, unit number and lock state, and calls back with
                    // the chosen entry, unit and lock flag, which are passed to AddProject.
                    Singleton<UIManager>.Instance.OpenUI(UIType.PopupClassAddProject, _courseList, _list[i0].planUnit, _list[i0].isLock, (Action<ClassPlanData.ClassPlanInfo, int, bool>)((ClassPlanData.ClassPlanInfo _data, int _unit, bool _bool) =>
                    {
                        GetComponent<ClassProjectEditController>().AddProject(_bool,
               _data.planText,
               _data.planType,
               _unit,
               _data.taskReadNumber);
                    }));
                });
            }
            // Puts the add button in the cell after the last course. Example: 5 cells give j1 = 1,
            // so x = 218 and y = -108.
            objs[i].transform.Find("List/addBtn").transform.localPosition = new Vector2((objs1.Count - j1 * 4) * 150 + 68, -j1 * 80 - 28);
            // Places the divider under the last grid line: j1 = 1 gives y = -70 - 160 - 20 = -250.
            objs[i].transform.Find("line").transform.localPosition = new Vector2(objs[i].transform.Find("line").transform.localPosition.x, -70 - (j1 + 1) * 80 - 20);
            // The next row starts the divider's depth plus 50 further down; with j1 = 1 that adds
            // 300.
            height += Mathf.Abs((int)objs[i].transform.Find("line").transform.localPosition.y) + 50;
        }
        // Height is the summed offset plus 100; the container's width is kept.
        classProjectEditModel.list.GetComponent<RectTransform>().sizeDelta = new Vector2(classProjectEditModel.list.GetComponent<RectTransform>().sizeDelta.x, height + 100);
    }

    void OnDestroy()
    {
        classProjectEditModel.rowUnitPlanChange -= RowUnitPlanChange;
    }
}
