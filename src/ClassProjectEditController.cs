/*
 * Controller for the class plan editing UI. SetUI loads the plan units and class info into
 * ClassProjectEditModel. OnLoadData fills the level, unit count and content labels from the course
 * data whose read level matches the class. AddProject and RemoveProject send changes to the
 * server. After either succeeds, the controller queries the class's whole plan again, stores the
 * rows in the model so the view redraws, and tells the class detail UI to refresh.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using DG.Tweening;

public class ClassProjectEditController : BaseUI<UIType>
{
    private ClassProjectEditModel classProjectEditModel;

    public override UIType GetUIType()
    {
        return UIType.ClassData_projectEdit;
    }

    public override void Receipt(string eventName, params object[] data)
    {
        if (eventName == "UpData")
        {
            // Replacing the rows raises the model event, so the edit view redraws. A payload that
            // is not a plan list sets null.
            classProjectEditModel.rowUnitPlan = data[0] as List<ClassPlanData.ClassPlanUnit>;
        }
    }

    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if (_btn.name == "returnBtn")
        {
            Singleton<UIManager>.Instance.CloseUI(GetUIType());
        }
    }

    protected override void OnAwake()
    {
        classProjectEditModel = GetComponent<ClassProjectEditModel>();
    }

    protected override void SetUI(params object[] _uiParams)
    {
        classProjectEditModel.rowUnitPlan = _uiParams[0] as List<ClassPlanData.ClassPlanUnit>;
        classProjectEditModel.classInfo = _uiParams[1] as ClassDataInfo.DataInfo;
    }

    protected override void OnLoadData()
    {
        // Reads classInfo, so SetUI must have run before OnLoadData. Example: classReadLevel 3
        // gives Lv.3.
        classProjectEditModel.levelStr = "Lv." + classProjectEditModel.classInfo.classReadLevel;
        List<string> _courseList = new List<string>();
        // Uses only the first course entry whose readLevel equals the class level, because the
        // break after it ends the search. If none match, unitNumStr is left unset and no content
        // names are collected.
        for (int i1 = 0; i1 < DDOLSingleton<UserData>.Instance.courseData.Count; i1++)
        {
            if (DDOLSingleton<UserData>.Instance.courseData[i1].readLevel == classProjectEditModel.classInfo.classReadLevel)
            {
                classProjectEditModel.unitNumStr = DDOLSingleton<UserData>.Instance.courseData[i1].unitList.Count + "节";
                for (int i2 = 0; i2 < DDOLSingleton<UserData>.Instance.courseData[i1].unitList.Count; i2++)
                {
                    for (int i3 = 0; i3 < DDOLSingleton<UserData>.Instance.courseData[i1].unitList[i2].readInfoList.Count; i3++)
                    {
                        // Collects readSystemName across all units of that course with no
                        // duplicates, in first-seen order. The inner loop breaks on a match and
                        // appends only when it reaches the last index without one. Example: names
                        // A, B, A give [A, B].
                        if (_courseList.Count > 0)
                        {
                            for (int i4 = 0; i4 < _courseList.Count; i4++)
                            {
                                if (_courseList[i4] == DDOLSingleton<UserData>.Instance.courseData[i1].unitList[i2].readInfoList[i3].readSystemName)
                                {
                                    break;
                                }
                                if (i4 == _courseList.Count - 1)
                                {
                                    _courseList.Add(DDOLSingleton<UserData>.Instance.courseData[i1].unitList[i2].readInfoList[i3].readSystemName);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            _courseList.Add(DDOLSingleton<UserData>.Instance.courseData[i1].unitList[i2].readInfoList[i3].readSystemName);
                        }
                    }
                }
                break;
            }
        }

        // Appends to the current contentStr. A null start counts as empty in C# string
        // concatenation, so names A_1 and B end as A,B.
        for (int i = 0; i < _courseList.Count; i++)
        {
            // Keeps the part before the first "_" and adds a comma after each name. The Substring
            // below then removes the final comma, when there is a name.
            classProjectEditModel.contentStr += System.Text.RegularExpressions.Regex.Split(_courseList[i], "_",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase)[0] + ",";
        }
        if (_courseList.Count > 0)
            classProjectEditModel.contentStr = classProjectEditModel.contentStr.Substring(0, classProjectEditModel.contentStr.Length - 1);
    }

    public void AddProject(bool _isLock,
        string _planText,
        string _planType,
        int _planUnit,
        string _readNumber)
    {
        // The plan fields go in a JSON body: the class id, lock flag, text, type, unit number and
        // the taskReadNumber that the views resolve to a course.
        JsonData data = new JsonData();
        data["classId"] = classProjectEditModel.classInfo.id;
        data["isLock"] = _isLock;
        data["planText"] = _planText;
        data["planType"] = _planType;
        data["planUnit"] = _planUnit;
        data["taskReadNumber"] = _readNumber;

        // The Loading UI opens before the request and closes first in the callback, whether the
        // code is 200 or not.
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(GetUIType(), NetWork.AddStudyPlan, data,
            json =>
            {
                Singleton<UIManager>.Instance.CloseUI(UIType.Loading);
                if (json.code == 200)
                {
                    // Reloads every plan of the class at its read level as one page of up to 999
                    // rows. It then shows a hint, notifies the detail UI and stores the rows,
                    // which redraws the edit view.
                    Singleton<WWWJson>.Instance.WWWGetJson<ClassPlanData>(GetUIType(), NetWork.QueryStudyPlanByClassId,
                        "classId=" + classProjectEditModel.classInfo.id + "&" +
                        "readLevel=" + classProjectEditModel.classInfo.classReadLevel + "&" +
                        "pageNum=" + 1 + "&" +
                        "pageSize=" + 999, jsonPlan =>
                        {
                            Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "添加成功");
                            Send(UIType.ClassData_Detail, "UpData",true);
                            classProjectEditModel.rowUnitPlan = jsonPlan.rows;
                        });
                }
                else
                {
                    // On any other code the server's msg is shown and the plan is not reloaded.
                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                }
            });
    }

    public void RemoveProject(int _id)
    {
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        // Deletes by plan id in the query string; the reload that follows is the same as in
        // AddProject.
        Singleton<WWWJson>.Instance.WWWGetJson<BaseData>(GetUIType(), NetWork.DeleteStudyPlan, "planId=" + _id, json =>
        {
            Singleton<UIManager>.Instance.CloseUI(UIType.Loading);
            if (json.code == 200)
            {
                Singleton<WWWJson>.Instance.WWWGetJson<ClassPlanData>(GetUIType(), NetWork.QueryStudyPlanByClassId,
                    "classId=" + classProjectEditModel.classInfo.id + "&" +
                    "readLevel=" + classProjectEditModel.classInfo.classReadLevel + "&" +
                    "pageNum=" + 1 + "&" +
                    "pageSize=" + 999, jsonPlan =>
                    {
                        Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "删除成功");
                        Send(UIType.ClassData_Detail, "UpData",true);
                        classProjectEditModel.rowUnitPlan = jsonPlan.rows;
                    });
            }
            else
            {
                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
            }
        });
    }
}
