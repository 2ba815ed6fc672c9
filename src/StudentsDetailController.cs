/*
 * Drives the student detail screen: it loads one student's record, offers to unlock course levels,
 * edits the remark name and asks for refunds of unlocked levels. SetUI stores the student id, and
 * OnLoadData fetches the record and assigns it to the model, whose setter raises the event the
 * view redraws from. The same callback also works out which open levels are still locked. Every
 * request shows the Loading UI and closes it in its callback, and each successful change calls
 * OnLoadData again so the screen and the lock list are refreshed.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using static AssemblyCSharp.Assets.MVC.ParameterModel;

public class StudentsDetailController : BaseUI<UIType>
{
    private StudentsDetailModel studentsDetailModel;
    private long studentId;
    /// <summary>
    /// Holds the levels that are open but not yet unlocked for this student; OnLoadData rebuilds it
    /// and it is handed to the level picker.
    /// </summary>
    private List<int> unLevels;
    public override UIType GetUIType()
    {
        return UIType.StudentData_Detail;
    }

    public override void Receipt(string eventName, params object[] data)
    {
    }

    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if (_btn.name == "returnBtn")
        {
            Singleton<UIManager>.Instance.CloseUI(GetUIType(), 0);
        }
        else if (_btn.name == "openLevelBtn")
        {
            // Handed to the level picker as its result callback. It receives the chosen level and
            // sends the unlock request, then reloads the detail on code 200 or shows the server
            // message otherwise.
            Action<int> resultHandle = (_level) =>
            {
                Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
                Singleton<WWWJson>.Instance.WWWGetJson<BaseData>(GetUIType(), NetWork.UnlockStudentCourse, "organizationId=" + DDOLSingleton<UserData>.Instance.thisFirmId + "&unlockLevel=" + _level + "&userId=" + studentId, (json) => {
                    Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
                    if (json.code == 200)
                    {
                        Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "解锁成功");
                        OnLoadData();
                    }
                    else
                    {
                        Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                    }
                });
            };
            Singleton<UIManager>.Instance.OpenUI(UIType.PopupChooseLevel, unLevels, resultHandle);
        }else if(_btn.name == "Edit")
        {
            // Opens the rename panel filled with the current remark name; Post below sends
            // whatever the field holds at that time.
            studentsDetailModel.EditName.gameObject.SetActive(true);
            studentsDetailModel.NameInputField.text = studentsDetailModel.studentData.remarkName;
        }else if(_btn.name == "Post")
        {
            studentsDetailModel.EditName.gameObject.SetActive(false);
            Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
            JsonData data = new JsonData();
            data["organizationId"] = DDOLSingleton<UserData>.Instance.thisFirmId;
            data["studentId"] = studentId;
            data["remark"] = studentsDetailModel.NameInputField.text;
            Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(GetUIType(), NetWork.UpdateStudentRemark, data, (json)=> {
                Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
                if(json.code == 200)
                {
                    OnLoadData();
                    // Tells the student list screen to reset its paging and reload, so the changed
                    // remark name shows there too.
                    Send(UIType.StudentData_Tool, "UpData", true);
                }
                else
                {
                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                }
            });
        }

    }
    protected override void OnAwake()
    {
        studentsDetailModel = GetComponent<StudentsDetailModel>();
    }

    protected override void SetUI(params object[] _uiParams)
    {
        // The first parameter is parsed through its string form, so the id can be passed as a
        // number or as a string; anything non-numeric throws FormatException.
        studentId = long.Parse(_uiParams[0].ToString());
    }
    protected override void OnLoadData()
    {
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        // The list is reset before the request is sent, so levels from an earlier load never
        // remain in it.
        unLevels = new List<int>();
        Singleton<WWWJson>.Instance.WWWGetJson<StudentFirmData>(GetUIType(), NetWork.SelectStudentDetailInfo, "organizationId=" + DDOLSingleton<UserData>.Instance.thisFirmId + "&studentId=" + studentId, (json) => {
            Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
            if (json.code == 200)
            {
                // Assigning the record raises the model's studentDataChange event, which redraws
                // the view.
                studentsDetailModel.studentData = json.data;
                if (studentsDetailModel.studentData.unlockCourseList != null && studentsDetailModel.studentData.unlockCourseList.Count > 0)
                {
                    // For each course, the inner loop scans the unlock list. A match breaks out;
                    // reaching the last entry with no match adds the level if it is open
                    // (levelOpen == 1). Example: open courses at levels 1, 2 and 3 with only level
                    // 2 unlocked give unLevels = [1, 3].
                    for (int i = 0; i < DDOLSingleton<UserData>.Instance.courseData.Count; i++)
                    {
                        for (int j = 0; j < studentsDetailModel.studentData.unlockCourseList.Count; j++)
                        {
                            if (DDOLSingleton<UserData>.Instance.courseData[i].readLevel == studentsDetailModel.studentData.unlockCourseList[j].unlockLevel)
                            {
                                break;
                            }
                            else
                            {
                                if (j == studentsDetailModel.studentData.unlockCourseList.Count - 1)
                                {
                                    if (DDOLSingleton<UserData>.Instance.courseData[i].levelOpen == 1)
                                    {
                                        unLevels.Add(DDOLSingleton<UserData>.Instance.courseData[i].readLevel);
                                        // The unlock button is turned on here once at least one
                                        // locked open level is found; this method never hides it.
                                        transform.Find("openLevel").gameObject.SetActive(true);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // No or an empty unlock list means nothing is unlocked yet, so every open level
                    // is offered and the unlock button is always shown.
                    for (int i = 0; i < DDOLSingleton<UserData>.Instance.courseData.Count; i++)
                    {
                        if (DDOLSingleton<UserData>.Instance.courseData[i].levelOpen == 1)
                        {
                            unLevels.Add(DDOLSingleton<UserData>.Instance.courseData[i].readLevel);
                        }
                    }
                    transform.Find("openLevel").gameObject.SetActive(true);
                }
            }
        });

    }

    /// <summary>
    /// Called by the view's refund confirmation with one unlocked level entry. It posts a refund
    /// application built from that entry and reloads the detail on code 200; any other code just
    /// closes Loading with no message.
    /// </summary>
    public void ReturnOrganizationOrderApply(StudentFirmData.unlockCourseListData _data)
    {
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        JsonData data = new JsonData();
        data["applicantId"] = _data.userId;
        data["organizationId"] = _data.organizationId;
        data["orderNumber"] = _data.orderNumber;
        data["chargeBackCause"] = "用户Id：" + DDOLSingleton<UserData>.Instance.user.userId + "发起的申请";
        data["shopName"] = "阶段：" + _data.unlockLevel + "申请退单";
        print(data.ToJson());
        Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(GetUIType(), NetWork.AddOrganizationOrderApply, data, (json) =>
        {
            Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
            if (json.code == 200)
            {
                OnLoadData();
            }
        });
    }
}
