/*
 * Drives the screen that either creates a class or edits an existing one, chosen by whether SetUI
 * received a ClassDataInfo.DataInfo. OnLoadData fills the shared ClassDetailEditModel from the
 * open course levels or from the passed class. The model's setters push those values into the UI
 * and raise list events that ClassDetailEditView redraws on. OnClick opens the teacher and student
 * pickers, whose callbacks append people to the model lists without duplicates, and the date
 * pickers. Submitting posts the form as JSON, and after a create a second request adds one study
 * plan per reading item of the level at LevelChangeId.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 班级详情编辑
/// </summary>
public class ClassDetailEditController : BaseUI<UIType>
{
    /// <summary>
    /// 班级详情让数据模型
    /// </summary>
    private ClassDetailEditModel classDetailEditModel;


    /// <summary>
    /// 班级数据传值  如果为null 则为创建班级
    /// </summary>
    private ClassDataInfo.DataInfo classInfo;

    /// <summary>
    /// 这个班级的解锁程序 id
    /// </summary>
    private string unlockLevel;

    /// <summary>
    /// 进度条创建时所需进度的储存
    /// </summary>
    private int LevelChangeId;


    /// <summary>
    /// 返回UI类型
    /// </summary>
    /// <returns></returns>
    public override UIType GetUIType()
    {
        return UIType.ClassData_DetailEdit;
    }

    /// <summary>
    /// 消息接受
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="data"></param>
    public override void Receipt(string eventName, params object[] data)
    {
    }

    /// <summary>
    /// 打开UI时先获取组件
    /// </summary>
    protected override void OnAwake()
    {
        // The model is looked up on this same GameObject; OnLoadData, OnClick and every callback
        // below dereference it without a null check.
        classDetailEditModel = this.GetComponent<ClassDetailEditModel>();
    }

    /// <summary>
    /// 加载数据
    /// </summary>
    protected override void OnLoadData()
    {
        // Create mode: the dropdown lists only levels with levelOpen == 1, each labelled "Lv."
        // plus readLevel plus stageText, so readLevel 3 with stageText "A" gives "Lv.3 A".
        if (classInfo == null)
        {
            List<string> levelList = new List<string>();

            for (int i = 0; i < DDOLSingleton<UserData>.Instance.courseData.Count; i++)
            {
                if (DDOLSingleton<UserData>.Instance.courseData[i].levelOpen == 1)
                {
                    levelList.Add("Lv." + DDOLSingleton<UserData>.Instance.courseData[i].readLevel + " " + DDOLSingleton<UserData>.Instance.courseData[i].stageText);
                }
            }

            // LevelChangeId is still 0 here unless LevelChange ran earlier, so unlockLevel starts
            // from courseData[0] and courseData must hold at least one entry.
            unlockLevel = DDOLSingleton<UserData>.Instance.courseData[LevelChangeId].readLevel.ToString();
            classDetailEditModel.classLevelDropDown.AddOptions(levelList);
            // Both dates default to today in yyyy-MM-dd, the shape that the start and end buttons
            // later split on '-'.
            classDetailEditModel.classStartTimeStr = DateTime.Now.ToString("yyyy-MM-dd");
            classDetailEditModel.classEndTimeStr = DateTime.Now.ToString("yyyy-MM-dd");
        }
        else
        {
            // Edit mode: takes the first courseData index whose readLevel equals the class's
            // level; if none matches, LevelChangeId keeps its previous value.
            for (int i = 0; i < DDOLSingleton<UserData>.Instance.courseData.Count; i++)
            {
                if (DDOLSingleton<UserData>.Instance.courseData[i].readLevel == classInfo.classReadLevel)
                {
                    LevelChangeId = i;
                    break;
                }
            }
            unlockLevel = classInfo.classReadLevel.ToString();
            classDetailEditModel.classNameStr = classInfo.className;
            // The level dropdown is hidden when editing, and the update request built in OnClick
            // sends no classReadLevel.
            classDetailEditModel.classLevelDropDown.gameObject.SetActive(false);
            // Keeps the text before the first 'T', so a timestamp shaped yyyy-MM-ddTHH:mm:ss
            // becomes just its yyyy-MM-dd part.
            classDetailEditModel.classStartTimeStr = Regex.Split(classInfo.classStartsTime, @"T", RegexOptions.IgnoreCase)[0];
            classDetailEditModel.classEndTimeStr = Regex.Split(classInfo.classEndingTime, @"T", RegexOptions.IgnoreCase)[0];
            // Assigning through the model setters raises the list events so the view draws the
            // existing members; the model now holds the same list objects as classInfo, so later
            // adds and removes change those lists too.
            classDetailEditModel.rowsStudents = classInfo.studentBasicsList;
            classDetailEditModel.rowsTeacher = classInfo.teacherBasicList;

            for (int i = 0; i < classDetailEditModel.rowsStudents.Count; i++)
            {
                // Students loaded from the class carry their identity in id, while duplicate
                // checks, removal and submission all compare or join userId, so it is copied
                // across.
                classDetailEditModel.rowsStudents[i].userId = classDetailEditModel.rowsStudents[i].id;
            }
        }
    }

    protected override void SetUI(params object[] _uiParams)
    {
        // With no parameters classInfo keeps whatever it held; a first parameter of another type
        // becomes null through as, which selects create mode.
        if (_uiParams.Length <= 0)
            return;
        classInfo = _uiParams[0] as ClassDataInfo.DataInfo;
    }


    /// <summary>
    /// 设置解锁程序id
    /// </summary>
    /// <param name="_level"></param>
    public void LevelChange(int _level)
    {
        // _level is used directly as a courseData index; the stored value also picks the course
        // whose reading items become the new class's study plans.
        LevelChangeId = _level;
        // Students are cleared only when the chosen level actually differs, because the student
        // picker is opened with unlockLevel and earlier picks came from the old level.
        if (DDOLSingleton<UserData>.Instance.courseData[_level].readLevel.ToString() != unlockLevel)
        {
            unlockLevel = DDOLSingleton<UserData>.Instance.courseData[_level].readLevel.ToString();
            if (classDetailEditModel.rowsStudents != null) classDetailEditModel.rowsStudents.Clear();
            // Reassigning the same list fires rowsStudentsChange so the view removes the student
            // rows.
            classDetailEditModel.rowsStudents = classDetailEditModel.rowsStudents;
        }
    }

    /// <summary>
    /// 点击事件
    /// </summary>
    /// <param name="_btn"></param>
    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        // Button handling is chosen by GameObject name; each matched branch returns so at most one
        // runs.
        if (_btn.name == "returnBtn")
        {
            UIManager.Instance.CloseUI(GetUIType());
            return;
        }
        if (_btn.name == "AddTeacherBtn")
        {
                // Receives the teacher picked in the picker and appends it unless a teacher with
                // the same userId is already listed.
                Action<TeacherData.TeacherInfo> action = delegate (TeacherData.TeacherInfo data)
                {
                    if (classDetailEditModel.rowsTeacher == null)
                    {
                        classDetailEditModel.rowsTeacher = new List<TeacherData.TeacherInfo>();
                    }

                    // Duplicate check trace: with [A, B] and C chosen, i = 0 and i = 1 both miss,
                    // i = 1 is the last index so C is added; choosing B instead matches at i = 1,
                    // shows a hint and returns without a refresh.
                    if (classDetailEditModel.rowsTeacher.Count > 0)
                    {
                        for (int i = 0; i < classDetailEditModel.rowsTeacher.Count; i++)
                        {
                            print(classDetailEditModel.rowsTeacher[i].userId + ":" + data.userId);
                            if (classDetailEditModel.rowsTeacher[i].userId == data.userId)
                            {
                                UIManager.Instance.OpenUI(UIType.HintInfoPopUp, "已添加此老师");
                                return;
                            }
                            else
                            {
                                if (i == classDetailEditModel.rowsTeacher.Count - 1)
                                {
                                    classDetailEditModel.rowsTeacher.Add(data);
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        classDetailEditModel.rowsTeacher.Add(data);
                    }
                     // 刷新老师列表
                     classDetailEditModel.rowsTeacher = classDetailEditModel.rowsTeacher;
                };

                // The picker receives action and is expected to call it with the chosen teacher.
                UIManager.Instance.OpenUI(UIType.TeacherData_Tool, true, 4, action);
            return;
        }
        if (_btn.name == "AddStudentBtn")
        {
            // Same append-unless-duplicate rule as the teacher callback, keyed on userId.
            Action<StudentData.StudentInfo> action = delegate (StudentData.StudentInfo data)
            {
                if (classDetailEditModel.rowsStudents == null)
                {
                    classDetailEditModel.rowsStudents = new List<StudentData.StudentInfo>();
                }

                if (classDetailEditModel.rowsStudents.Count > 0)
                {
                    for (int i = 0; i < classDetailEditModel.rowsStudents.Count; i++)
                    {

                        print(classDetailEditModel.rowsStudents[i].userId + ":" + data.userId);
                        if (classDetailEditModel.rowsStudents[i].userId == data.userId)
                        {
                            UIManager.Instance.OpenUI(UIType.HintInfoPopUp, "已添加此学生");
                            return;
                        }
                        else
                        {
                            if (i == classDetailEditModel.rowsStudents.Count - 1)
                            {
                                classDetailEditModel.rowsStudents.Add(data);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    classDetailEditModel.rowsStudents.Add(data);
                }
                 // Reassigning the list fires rowsStudentsChange so the view redraws the student
                 // rows.
                 classDetailEditModel.rowsStudents = classDetailEditModel.rowsStudents;
            };
            // unlockLevel is passed so the student picker is tied to the class's current level.
            UIManager.Instance.OpenUI(UIType.StudentData_Tool, unlockLevel, true, 4, action);
            return;
            
        }
        if (_btn.name == "startBtn")
        {
            string[] times;
            // The picker opens on the shown start date, or today if the label is empty; int.Parse
            // below needs exactly yyyy-MM-dd with three numeric parts, otherwise it throws.
            if (!string.IsNullOrEmpty(classDetailEditModel.classStartTime.text))
            {
                times = classDetailEditModel.classStartTime.text.Split('-');
            }
            else
            {
                times = DateTime.Now.ToString("yyyy-MM-dd").Split('-');
            }
            classDetailEditModel.timeTool.gameObject.SetActive(true);
            // ReturnStartTime receives the picked date string and writes it back through the model
            // setter to the label.
            classDetailEditModel.timeTool.show(int.Parse(times[0]), int.Parse(times[1]), int.Parse(times[2]), ReturnStartTime);
            return;
        }
        if (_btn.name == "endBtn")
        {
            string[] times;
            if (!string.IsNullOrEmpty(classDetailEditModel.classEndTime.text))
            {
                times = classDetailEditModel.classEndTime.text.Split('-');
            }
            else
            {
                times = DateTime.Now.ToString("yyyy-MM-dd").Split('-');
            }
            classDetailEditModel.timeTool.gameObject.SetActive(true);
            // Same as the start date, but the result goes to ReturnEndTime and the end label.
            classDetailEditModel.timeTool.show(int.Parse(times[0]), int.Parse(times[1]), int.Parse(times[2]), ReturnEndTime);
            return;
        }
        if (_btn.name == "InputBtn")
        {

            // Runs only after the confirm popup accepts; the check further down ensures both lists
            // were non-empty when the popup opened.
            Action action = delegate ()
            {
                if (classInfo == null)
                {
                    // The Loading popup is closed in each response path of the create requests.
                    UIManager.Instance.OpenUI(UIType.Loading);
                    JsonData jd = new JsonData();
                    jd["className"] = classDetailEditModel.className.text;
                    jd["classReadLevel"] = unlockLevel;
                    // The labels hold only a date, so midnight is appended to send a full date and
                    // time.
                    jd["classStartsTime"] = classDetailEditModel.classStartTime.text + " 00:00:00";
                    jd["classEndingTime"] = classDetailEditModel.classEndTime.text + " 00:00:00";
                    jd["organizationId"] = DDOLSingleton<UserData>.Instance.thisFirmId;
                    string teachers = "";
                    // Joins teacher userIds with commas and no trailing separator, e.g. userIds 5
                    // and 8 give "5,8" and a single teacher gives "5".
                    for (int i = 0; i < classDetailEditModel.rowsTeacher.Count; i++)
                    {
                        if (i < classDetailEditModel.rowsTeacher.Count - 1)
                        {
                            teachers += classDetailEditModel.rowsTeacher[i].userId + ",";
                        }
                        else
                        {
                            teachers += classDetailEditModel.rowsTeacher[i].userId;
                        }
                    }
                    jd["classTeacherIds"] = teachers;

                    string students = "";
                    for (int i = 0; i < classDetailEditModel.rowsStudents.Count; i++)
                    {
                        if (i < classDetailEditModel.rowsStudents.Count - 1)
                        {
                            students += classDetailEditModel.rowsStudents[i].userId + ",";
                        }
                        else
                        {
                            students += classDetailEditModel.rowsStudents[i].userId;
                        }
                    }
                    jd["classStudentIds"] = students;

                    // Create request; the returned data is the new class id, which the study plan
                    // request needs, so the second post happens only inside a 200 response.
                    WWWJson.Instance.WWWPostJson<AddClassReturn>(GetUIType(), NetWork.CreateClassInfo, jd, delegate (AddClassReturn json)
                    {
                        if (json.code == 200)
                        {
                            JsonData jd1 = new JsonData();
                            jd1["classId"] = json.data;
                            // Builds a JSON array as text, one "work" plan per readInfoList entry
                            // across all units of the chosen course, each followed by a comma.
                            string planList = "[";
                            for (int i = 0; i < DDOLSingleton<UserData>.Instance.courseData[LevelChangeId].unitList.Count; i++)
                            {
                                for (int j = 0; j < DDOLSingleton<UserData>.Instance.courseData[LevelChangeId].unitList[i].readInfoList.Count; j++)
                                {
                                    JsonData json1 = new JsonData();
                                    json1["planText"] = "作业";
                                    json1["planType"] = "work";
                                    json1["planUnit"] = DDOLSingleton<UserData>.Instance.courseData[LevelChangeId].unitList[i].readInfoList[j].readUnit;
                                    json1["taskReadNumber"] = DDOLSingleton<UserData>.Instance.courseData[LevelChangeId].unitList[i].readInfoList[j].readNumber;
                                    planList += json1.ToJson() + ",";
                                }
                            }
                            // Drops the last comma and closes the array, so two plans give
                            // "[{...},{...}]"; classPlanList is sent as a string holding that
                            // JSON, not as a nested array.
                            planList = planList.Substring(0, planList.Length - 1) + "]";
                            jd1["classPlanList"] = planList;

                            // On success the editor closes and the class list screen gets "UpData"
                            // to refresh; otherwise the server message is shown.
                            WWWJson.Instance.WWWPostJson<BaseData>(GetUIType(), NetWork.BatchAddStudyPlan, jd1,delegate(BaseData projectJson){
                                UIManager.Instance.CloseUI(UIType.Loading);
                                if (projectJson.code == 200)
                                {
                                    UIManager.Instance.OpenUI(UIType.HintInfoPopUp, "创建成功");
                                    UIManager.Instance.CloseUI(GetUIType());
                                    this.Send(UIType.ClassData_Tool, "UpData", true);
                                }
                                else
                                {
                                    UIManager.Instance.OpenUI(UIType.HintInfoPopUp, projectJson.msg);
                                }
                            });
                        }
                        else
                        {
                            UIManager.Instance.CloseUI(UIType.Loading);
                            UIManager.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                        }
                    });
                }
                else
                {
                    // Update path: same fields plus classId, without classReadLevel and without a
                    // Loading popup.
                    JsonData jd = new JsonData();
                    jd["className"] = classDetailEditModel.className.text;
                    jd["classId"] = classInfo.id;
                    jd["classStartsTime"] = classDetailEditModel.classStartTime.text + " 00:00:00";
                    jd["classEndingTime"] = classDetailEditModel.classEndTime.text + " 00:00:00";
                    jd["organizationId"] = DDOLSingleton<UserData>.Instance.thisFirmId;

                    string teachers = "";
                    for (int i = 0; i < classDetailEditModel.rowsTeacher.Count; i++)
                    {
                        if (i < classDetailEditModel.rowsTeacher.Count - 1)
                        {
                            teachers += classDetailEditModel.rowsTeacher[i].userId + ",";
                        }
                        else
                        {
                            teachers += classDetailEditModel.rowsTeacher[i].userId;
                        }
                    }
                    jd["classTeacherIds"] = teachers;

                    string students = "";
                    for (int i = 0; i < classDetailEditModel.rowsStudents.Count; i++)
                    {
                        if (i < classDetailEditModel.rowsStudents.Count - 1)
                        {
                            students += classDetailEditModel.rowsStudents[i].userId + ",";
                        }
                        else
                        {
                            students += classDetailEditModel.rowsStudents[i].userId;
                        }
                    }
                    jd["classStudentIds"] = students;

                    WWWJson.Instance.WWWPostJson<BaseData>(GetUIType(), NetWork.UpdateClassInfoById, jd, delegate (BaseData json)
                    {
                        // Only a 200 response acts here: it closes the editor and sends "UpData"
                        // to both the class list and class detail screens.
                        if (json.code == 200)
                        {
                            UIManager.Instance.OpenUI(UIType.HintInfoPopUp, "创建成功");
                            UIManager.Instance.CloseUI(GetUIType());
                            this.Send(UIType.ClassData_Tool, "UpData", true);
                            this.Send(UIType.ClassData_Detail, "UpData", true);
                        }
                    });
                }
            };

            // Submission needs a class name and at least one teacher and one student; the prompt
            // text then differs for create and edit.
            if (!string.IsNullOrEmpty(classDetailEditModel.className.text) && classDetailEditModel.rowsStudents.Count > 0 && classDetailEditModel.rowsTeacher.Count > 0)
            {

                if (classInfo == null)
                {
                    UIManager.Instance.OpenUI(UIType.PopupChoose, "是否创建班级", action);
                }
                else
                {
                    UIManager.Instance.OpenUI(UIType.PopupChoose, "是否修改班级信息", action);
                }
            }
            else
            {
                UIManager.Instance.OpenUI(UIType.HintInfoPopUp, "信息填写不全");
            }
        }
    }

    /// <summary>
    /// Writing through the setter updates the start label, whose text is what the submit reads.
    /// </summary>
    private void ReturnStartTime(string _time)
    {
        classDetailEditModel.classStartTimeStr = _time;
    }

    /// <summary>
    /// Writing through the setter updates the end label read on submit.
    /// </summary>
    private void ReturnEndTime(string _time)
    {
        classDetailEditModel.classEndTimeStr = _time;
    }
}
