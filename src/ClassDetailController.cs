/*
 * Drives the class detail screen. It takes a class id when opened, then fetches the class record
 * and, in nested callbacks, the study plan, the homework list and the notice list, pushing each
 * result into ClassDetailModel, whose setters update the widgets. Button clicks are dispatched by
 * GameObject name: some open other screens, others post class actions (start, end, unlock a unit,
 * save a notice), and each successful action calls OnLoadData again. The fields hold what the last
 * load found, which later clicks hand to other screens. SetUI must run before OnLoadData, since
 * every request uses classId.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.Tool;
using MVC = AssemblyCSharp.Assets.MVC;

/// <summary>
/// Screen registered under UIType.ClassData_Detail; every request and close call below passes
/// GetUIType() so it is tied to this screen.
/// </summary>
public class ClassDetailController : MVC.BaseUI<UIType>
{
    /// <summary>
    /// Component on the same GameObject, fetched in OnAwake; every displayed value goes through its
    /// setters.
    /// </summary>
    private ClassDetailModel classDetailModel;
    /// <summary>
    /// Parsed from the first open parameter in SetUI and sent with every request.
    /// </summary>
    private int classId;
    /// <summary>
    /// First plan unit with isLock set in the last plan response. It is null when no unit is locked
    /// or before the plan arrives, and then the unlock click does nothing.
    /// </summary>
    private ClassPlanData.ClassPlanUnit waitUnLockPlanUnit;
    /// <summary>
    /// Homework list from the last load, after each entry is padded with the class teachers and any
    /// missing students; handed to the homework screen.
    /// </summary>
    private List<ClassWorkList.WorkListData> classWorkListData;
    /// <summary>
    /// Content of the first notice row from the last successful notice query. It is not cleared on
    /// reload, so an empty notice list keeps the previous text.
    /// </summary>
    private string classNoticeMes;
    #region 跨UI传值

    public override UIType GetUIType()
    {
        return UIType.ClassData_Detail;
    }

    /// <summary>
    /// Any screen that sends "UpData" here makes this screen re-query everything; other event names
    /// are ignored.
    /// </summary>
    public override void Receipt(string eventName, params object[] data)
    {
        if (eventName == "UpData")
        {
            OnLoadData();
        }
    }

    #endregion

    #region 点击事件

    /// <summary>
    /// Branches on the clicked GameObject's name, so renaming a button in the scene disables its
    /// branch. Requests open the Loading screen and close it in the callback; on a non-200 code
    /// only the notice save shows the server message.
    /// </summary>
    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if (_btn.name == "returnBtn")
        {//返回
            MVC.Singleton<MVC.UIManager>.Instance.CloseUI(GetUIType());
        }
        else if (_btn.name == "SetProjectBtn")
        {//打开添加项目
            // Hands over the plan rows and class record kept by the last OnLoadData, so it relies
            // on a load having completed.
            MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.ClassData_projectEdit,classDetailModel.classPlan.rows, classDetailModel.classInfo);
        }
        else if (_btn.name == "unLockProjectNextBtn")
        {//解锁小课
            // Null until a plan response contains a locked unit, and reset at the start of each
            // reload, so clicks in that window do nothing.
            if (waitUnLockPlanUnit != null)
            {
                MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.Loading);
                // Sends isLock=False for the stored unit. On success the reload stores the next
                // locked unit, if any, for the button.
                MVC.Singleton<WWWJson>.Instance.WWWGetJson<BaseData>(
                    GetUIType(),
                    NetWork.UnLockUnitStudyPlan,
                    "classId=" + classId + "&isLock=False&planUnit=" + waitUnLockPlanUnit.planUnit,
                    (BaseData json) =>
                    {
                        MVC.Singleton<MVC.UIManager>.Instance.CloseUI(UIType.Loading);
                        if (json.code == 200)
                        {
                            // A failed unlock only closes the Loading screen; the hint and reload
                            // happen on code 200.
                            MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "解锁成功");
                            OnLoadData();
                        }
                    });
            }
        }
        else if (_btn.name == "ProjectList")
        {//打开项目列表
            MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.ClassData_project, classDetailModel.classPlan.rows, classDetailModel.classInfo);
        }
        else if (_btn.name == "startClassBtn")
        {//开始上课
            // Posts the class id as a form field. On success the screen reloads to pick up the new
            // status, and ClassData_Tool receives "UpData" with true.
            MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.Loading);
            WWWForm form = new WWWForm();
            form.AddField("classId", classId); //班级Id
            MVC.Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(
                GetUIType(),
                NetWork.BeginClass,
                form,
                (BaseData json) =>
                {
                    MVC.Singleton<MVC.UIManager>.Instance.CloseUI(UIType.Loading);
                    if (json.code == 200)
                    {
                        OnLoadData();
                        Send(UIType.ClassData_Tool, "UpData", true);

                    }
                });
        }
        else if (_btn.name == "endClassBtn")
        {//结课
            // Same flow as starting the class but against EndingClass. The model's classState
            // setter turns this button on only for state 1 with a schedule of 100.
            MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.Loading);
            WWWForm form = new WWWForm();
            form.AddField("classId", classId); //班级Id
            MVC.Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(
                GetUIType(),
                NetWork.EndingClass,
                form,
                (BaseData json) =>
                {
                    MVC.Singleton<MVC.UIManager>.Instance.CloseUI(UIType.Loading);
                    if (json.code == 200)
                    {
                        OnLoadData();
                        Send(UIType.ClassData_Tool, "UpData", true);

                    }
                });
        }
        else if (_btn.name == "EditBtn")
        {//编辑班级
            MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.ClassData_DetailEdit, classDetailModel.classInfo);
        }
        else if (_btn.name == "WorkBtn")
        {//作业
            // Passes the padded list from the last load; it is null until a homework response with
            // code 200 has arrived.
            MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.ClassData_Work, classWorkListData);
        }
        else if (_btn.name == "classMessageBtn")
        {//班级通知
            // Callback handed to the notice popup. It posts the given text as a JSON body with
            // classId and noticeContent.
            Action<string> noticeAction = (string str) =>
            {
                MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.Loading);
                JsonData noticeJson = new JsonData();
                noticeJson["classId"] = classId;
                noticeJson["noticeContent"] = str;
                MVC.Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(
                    GetUIType(),
                    NetWork.UpdateClassNotice,
                    noticeJson,
                    (BaseData json) =>
                    {
                        MVC.Singleton<MVC.UIManager>.Instance.CloseUI(UIType.Loading);
                        if (json.code == 200)
                        {
                            // The reload re-reads the notice list and takes its first row into
                            // classNoticeMes.
                            OnLoadData();
                        }
                        else
                        {
                            MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                        }
                    });
            };

            // Passes the last loaded notice text along with the callback.
            MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.PopupClassMesage, classNoticeMes, noticeAction);
        }
    }

    #endregion

    #region 渲染数据

    /// <summary>
    /// Starts with the edit button hidden; OnLoadData only ever sets isEditInfo to true, and only
    /// for the layoutteacher identity.
    /// </summary>
    protected override void OnAwake()
    {
        classDetailModel = transform.GetComponent<ClassDetailModel>();
        classDetailModel.isEditInfo = false;
    }

    /// <summary>
    /// The first parameter may be any object whose ToString is an integer. int.Parse throws on
    /// anything else, and a missing parameter throws on indexing.
    /// </summary>
    protected override void SetUI(params object[] _uiParams)
    {
        classId = int.Parse(_uiParams[0].ToString());
    }

    /// <summary>
    /// Loads in a fixed chain: class detail, then study plan, then homework, then notices, each
    /// request issued from the previous callback. A failed plan or homework step shows its message
    /// but the next request still runs; a failed detail request stops the chain.
    /// </summary>
    protected override void OnLoadData()
    {
        // The unlock target is cleared and the unlock and notice buttons are hidden up front, so
        // they reappear only if this load finds a locked unit or gets a notice response.
        waitUnLockPlanUnit = null;
        classDetailModel.project.transform.Find("unLockProjectNextBtn").gameObject.SetActive(false);
        classDetailModel.classMessageBtn.gameObject.SetActive(false);
        // The Loading screen is closed in the first callback, so the later three requests run
        // without it.
        MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.Loading);
        MVC.Singleton<WWWJson>.Instance.WWWGetJson<ClassDataInfo>(
            GetUIType(),
            NetWork.GetClassDetailByClassId,
            "classId=" + classId,
            (ClassDataInfo json) =>
            {
                MVC.Singleton<MVC.UIManager>.Instance.CloseUI(UIType.Loading);
                if (json.code == 200)
                {
                    MVC.Singleton<WWWJson>.Instance.WWWGetJson<ClassPlanData>(
                        GetUIType(),
                        NetWork.QueryStudyPlanByClassId,
                        "classId=" + classId + "&readLevel=" + json.data.classReadLevel + "&pageNum=1&pageSize=999",
                        (ClassPlanData jsonPlan) =>
                        {
                            if (jsonPlan.code == 200)
                            {
                                // The plan buttons are shown on any successful plan response, even
                                // one with no rows.
                                classDetailModel.project.transform.Find("SetProjectBtn").gameObject.SetActive(true);
                                classDetailModel.project.transform.Find("ProjectList").gameObject.SetActive(true);
                                classDetailModel.classPlan = jsonPlan;
                                // Scans rows in response order and stops at the first locked one.
                                // For example, rows for units 1, 2 and 3 with units 2 and 3 locked
                                // label the button "Unit2" and store unit 2.
                                for (int i = 0; i < jsonPlan.rows.Count; i++)
                                {
                                    if (jsonPlan.rows[i].isLock)
                                    {
                                        classDetailModel.project.transform.Find("unLockProjectNextBtn/Text").GetComponent<Text>().text = "解锁单元 Unit" + jsonPlan.rows[i].planUnit;
                                        classDetailModel.project.transform.Find("unLockProjectNextBtn").gameObject.SetActive(true);
                                        waitUnLockPlanUnit = jsonPlan.rows[i];
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, jsonPlan.msg);
                            }
                            MVC.Singleton<WWWJson>.Instance.WWWGetJson<ClassWorkList>(
                                GetUIType(),
                                NetWork.ClassDetail,
                                "classId=" + classId,
                                (ClassWorkList jsonWork) =>
                                {
                                    if (jsonWork.code == 200)
                                    {
                                        classWorkListData = jsonWork.data;
                                        // Shows the homework button when the logged-in user's id
                                        // is among the class teachers. Nothing in this class hides
                                        // it again, so it stays visible across reloads.
                                        for (int i = 0; i < json.data.teacherBasicList.Count; i++)
                                        {
                                            if (json.data.teacherBasicList[i].userId == MVC.DDOLSingleton<UserData>.Instance.user.userId)
                                            {//老师
                                                classDetailModel.workBtn.SetActive(true);
                                                break;
                                            }
                                        }
                                        // Pads each homework entry: all class teachers are
                                        // appended to teacherIdList, and every class student
                                        // without a task row gets one with commentStatus -1.
                                        for (int i = 0; i < jsonWork.data.Count; i++)
                                        {
                                            if (jsonWork.data[i].teacherIdList == null)
                                            {
                                                jsonWork.data[i].teacherIdList = new List<int>();
                                            }
                                            for (int k = 0; k < json.data.teacherBasicList.Count; k++)
                                            {
                                                jsonWork.data[i].teacherIdList.Add(json.data.teacherBasicList[k].userId);
                                            }
                                            for (int j = 0; j < json.data.studentBasicsList.Count; j++)
                                            {
                                                if (jsonWork.data[i].studentTaskDetailList.Count > 0)
                                                {
                                                    // Looks for the student among the task rows. When
                                                    // the last row is reached without a match, a row is
                                                    // appended; the list has grown, so the next pass
                                                    // lands on that new row, whose id matches, and
                                                    // breaks.
                                                    for (int l = 0; l < jsonWork.data[i].studentTaskDetailList.Count; l++)
                                                    {
                                                        if (jsonWork.data[i].studentTaskDetailList[l].studentUserId == json.data.studentBasicsList[j].id)
                                                        {
                                                            break;
                                                        }
                                                        if (l == jsonWork.data[i].studentTaskDetailList.Count - 1)
                                                        {
                                                            jsonWork.data[i].studentTaskDetailList.Add(new ClassWorkList.WorkListData.ClassWorkStudentData()
                                                            {
                                                                studentUserId = json.data.studentBasicsList[j].id,
                                                                userName = json.data.studentBasicsList[j].userName,
                                                                userHeadImg = json.data.studentBasicsList[j].userHeadImg,
                                                                userSex = json.data.studentBasicsList[j].userSex,
                                                                userAge = json.data.studentBasicsList[j].userAge,
                                                                remark = json.data.studentBasicsList[j].remark,
                                                                userPhone = json.data.studentBasicsList[j].userPhone,
                                                                commentStatus = -1
                                                            });
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // An entry with no task rows gets one row per class
                                                    // student directly.
                                                    jsonWork.data[i].studentTaskDetailList.Add(new ClassWorkList.WorkListData.ClassWorkStudentData()
                                                    {
                                                        studentUserId = json.data.studentBasicsList[j].id,
                                                        userName = json.data.studentBasicsList[j].userName,
                                                        userHeadImg = json.data.studentBasicsList[j].userHeadImg,
                                                        userSex = json.data.studentBasicsList[j].userSex,
                                                        userAge = json.data.studentBasicsList[j].userAge,
                                                        remark = json.data.studentBasicsList[j].remark,
                                                        userPhone = json.data.studentBasicsList[j].userPhone,
                                                        commentStatus = -1
                                                    });
                                                }
                                            }
                                        }
                                        // Counts task rows with commentStatus 0; padded rows carry
                                        // -1 and are never counted. For example, two entries with
                                        // statuses 0,1 and 0,-1 give 2.
                                        int workNum = 0;
                                        for (int i = 0; i < jsonWork.data.Count; i++)
                                        {
                                            for (int k = 0; k < jsonWork.data[i].studentTaskDetailList.Count; k++)
                                            {
                                                if (jsonWork.data[i].studentTaskDetailList[k].commentStatus == 0)
                                                {
                                                    workNum++;
                                                }
                                            }
                                        }
                                        // The count goes inside a rich-text color tag so only the
                                        // number is tinted.
                                        classDetailModel.workNum.text = "待点评数量：<color='#FE9C21'>" + workNum + "</color>";
                                        // Both homework screens receive the same padded list under
                                        // the "UpData" event.
                                        Send(UIType.ClassData_StudentsWorkTool, "UpData", jsonWork.data);
                                        Send(UIType.ClassData_Work, "UpData", jsonWork.data);
                                    }
                                    else
                                    {
                                        MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, jsonWork.msg);
                                    }
                                    MVC.Singleton<WWWJson>.Instance.WWWGetJson<ClassNoticeData>(
                                        GetUIType(),
                                        NetWork.ClassNoticeList,
                                        "classId=" + classId + "&pageNum=1&pageSize=999",
                                        (ClassNoticeData jsonNotice) =>
                                        {
                                            if (jsonNotice.code == 200)
                                            {
                                                // The notice button appears on any 200 response,
                                                // even with no rows; only a non-empty list updates
                                                // classNoticeMes.
                                                classDetailModel.classMessageBtn.gameObject.SetActive(true);
                                                if (jsonNotice.rows.Count > 0)
                                                {
                                                    classNoticeMes = jsonNotice.rows[0].noticeContent;
                                                }
                                            }
                                            else
                                            {
                                                MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, jsonNotice.msg);
                                            }
                                        });
                                });
                        });
                    // The rest of this callback reads only the detail response.
                    if (MVC.DDOLSingleton<UserData>.Instance.thisIdentity == Identity.layoutteacher)
                    {
                        classDetailModel.isEditInfo = true;
                    }

                    // Teachers and layoutteacher may edit the plan. Any other identity hides the
                    // project panel, and the model moves the teacher and homework blocks up to
                    // fill the gap.
                    switch (MVC.DDOLSingleton<UserData>.Instance.thisIdentity)
                    {
                        case Identity.teacher:
                            //老师
                            classDetailModel.isEditProject = true;
                            break;
                        case Identity.layoutteacher:
                            //课代表
                            classDetailModel.isEditProject = true;
                            break;
                        default:
                            classDetailModel.isEditProject = false;
                            break;
                    }

                    // classInfo is assigned before classState because the classState setter reads
                    // classInfo.classSchedule for state 1.
                    classDetailModel.classInfo = json.data;
                    classDetailModel.classNameStr = json.data.className;
                    classDetailModel.classLevelStr = json.data.classReadLevel.ToString();
                    // Keeps the part before the first T (case-insensitive), so a value shaped like
                    // yyyy-MM-ddTHH:mm:ss becomes yyyy-MM-dd; a string with no T is kept whole.
                    classDetailModel.classCreateTimeStr = Regex.Split(json.data.createTime, "T", RegexOptions.IgnoreCase)[0];
                    // The schedule goes through ToString and int.Parse, so it must print as an
                    // integer; the model draws it as a percentage bar.
                    classDetailModel.classJd = int.Parse(json.data.classSchedule.ToString());
                    classDetailModel.classTimeStr = Regex.Split(json.data.classStartsTime, "T", RegexOptions.IgnoreCase)[0] + " 至 " + Regex.Split(json.data.classEndingTime, "T", RegexOptions.IgnoreCase)[0];
                    classDetailModel.classState = json.data.classStartsStatus;
                    // Empty lists replace null ones before the setters fire, since the view
                    // iterates them and reads their Count.
                    if (json.data.teacherBasicList == null)
                    {
                        json.data.teacherBasicList = new List<TeacherData.TeacherInfo>();
                    }
                    if (json.data.studentBasicsList == null)
                    {
                        json.data.studentBasicsList = new List<StudentData.StudentInfo>();
                    }
                    // Teachers are set before students, because the student block is placed below
                    // the teacher rows using rowsTeacher.Count and the Teachers position set by
                    // isEditProject above.
                    classDetailModel.rowsTeacher = json.data.teacherBasicList;
                    classDetailModel.rowsStudents = json.data.studentBasicsList;
                }
                else
                {
                    MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                }
            });
    }
    #endregion
}
