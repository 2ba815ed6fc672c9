/*
 * Controls the main screen. It loads firm and course data behind a loading screen, fills the
 * MainModel whose setters drive the view, and routes button clicks by name. Events that arrive
 * through Receipt refresh the model's identity, firm or avatar from the user data singleton. The
 * exit, identity and user buttons work for every role. Any other button opens a screen only when
 * the current identity and the button name match a case; any other pair does nothing.
 */
using System;
using AssemblyCSharp.Assets.MVC;
using UnityEngine;

public class MainController : BaseUI<UIType>
{
    MainModel mainModel;
    /// <summary>
    /// Tells the UI manager that this component is the Main screen.
    /// </summary>
    public override UIType GetUIType()
    {
        return UIType.Main;
    }
    /// <summary>
    /// Handles named events. "IdentityChange" re-reads both identity and firm, because the firm
    /// depends on the chosen organisation id. Any other event name is ignored.
    /// </summary>
    public override void Receipt(string eventName, params object[] data)
    {
        switch (eventName)
        {
            case "IdentityChange":
                mainModel.identity = UserData.Instance.thisIdentity;
                mainModel.firm = UserData.Instance.GetFirm(UserData.Instance.thisFirmId);
                break;
            case "UpDataUserImg":
                mainModel.userHeadUrl = UserData.Instance.user.avatar;
                break;
        }
    }

    protected override void OnAwake()
    {
        // MainModel must be on the same GameObject, because Receipt and the load callback use it
        // without a null check.
        mainModel = GetComponent<MainModel>();
    }

    protected override void OnLoadData()
    {
        // The loading screen stays open until both nested updates have called back, the firm
        // update first and then the course update.
        UIManager.Instance.OpenUI(UIType.Loading);

        UserData.Instance.UpDateFirm(() =>
        {
            UserData.Instance.UpDateCourse(() =>
            {
                UIManager.Instance.CloseUI(UIType.Loading);
                // Each model assignment raises its change event, so the view redraws at this
                // point.
                mainModel.userHeadUrl = UserData.Instance.user.avatar;
                mainModel.userId = UserData.Instance.user.userId.ToString();
                // On first entry no role is chosen, so the first role and its first organisation
                // become the default, when that role has an organisation.
                if (UserData.Instance.thisIdentity == Identity.none && UserData.Instance.user.roles.Count > 0 && UserData.Instance.user.roles[0].organizationIdList.Count > 0)
                {
                    UserData.Instance.thisIdentity = UserData.Instance.user.roles[0].identity;
                    print(UserData.Instance.user.roles[0].organizationIdList[0]);
                    UserData.Instance.thisFirmId = UserData.Instance.user.roles[0].organizationIdList[0];
                }
                // Assigned after the default choice, so the view shows the chosen role's panel.
                // With no roles the identity stays none, and if the firm is null the view's
                // FirmChange returns early.
                mainModel.identity = UserData.Instance.thisIdentity;
                mainModel.firm = UserData.Instance.GetFirm(UserData.Instance.thisFirmId);
                // The identity switcher is shown by default and hidden only when there is nothing
                // to switch to: no roles, or one role with at most one organisation. For example,
                // one role with two organisations keeps it visible.
                transform.Find("identityBtn").gameObject.SetActive(true);
                if (UserData.Instance.user.roles.Count > 0)
                {
                    if (UserData.Instance.user.roles.Count == 1)
                    {
                        if (UserData.Instance.user.roles[0].organizationIdList.Count <= 1)
                        {
                            transform.Find("identityBtn").gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    transform.Find("identityBtn").gameObject.SetActive(false);
                }
            });
        });
    }

    public override void OnClick(GameObject _btn)
    {
        // Plays the click sound through the base before any button handling.
        base.OnClick(Music.click);
        if (_btn.name == "ExitBtn")
        {
            // Logging out clears the stored token, user and password and the global token. It then
            // removes the UserData component from the persistent coroutine object and opens the
            // login screen alone.
            PlayerPrefs.SetString("token", "");
            PlayerPrefs.SetString("user", "");
            PlayerPrefs.SetString("passWord", "");
            Global.token = "";
            Destroy(DDOLSingleton<CoroutineController>.Instance.GetComponent<UserData>());
            UIManager.Instance.OpenUICloseOther(UIType.Login);
        }
        else if (_btn.name == "identityBtn")
        {
            UIManager.Instance.OpenUI(UIType.Identity);
        }
        else if (_btn.name == "user")
        {
            UIManager.Instance.OpenUI(UIType.TeacherData_Edit, new TeacherDataInfoAndLimit.DataInfo
            {
                userId = UserData.Instance.user.userId,
                nickName = UserData.Instance.user.nickName,
                sex = UserData.Instance.user.sex,
                phonenumber = UserData.Instance.user.phonenumber,
                userName = UserData.Instance.user.userName,
                avatar = UserData.Instance.user.avatar,
            });
        }
        else
        {
            // The remaining buttons depend on the role. The same name can serve several roles:
            // "TeacherToolBtn" opens the teacher tool for both admin and adminteacher.
            switch (mainModel.identity)
            {
                case Identity.admin:
                    //算是总管理员
                    if (_btn.name == "OrderToolBtn")
                    {
                        UIManager.Instance.OpenUICloseOther(UIType.Admin_Chargeback);
                    }
                    else if (_btn.name == "FirmToolBtn")
                    {
                        UIManager.Instance.OpenUICloseOther(UIType.Firm_FirmTool);
                    }
                    else if (_btn.name == "TeacherToolBtn")
                    {
                        UIManager.Instance.OpenUICloseOther(UIType.TeacherData_Tool);
                    }
                    else if (_btn.name == "WorkToolBtn")
                    {
                        UIManager.Instance.OpenUICloseOther(UIType.Admin_WorkTool);
                    }

                    break;
                case Identity.adminteacher:
                    //机构老师
                    if (_btn.name == "StudensToolBtn")
                    {
                        UIManager.Instance.OpenUICloseOther(UIType.StudentData_Tool);
                    }
                    else if (_btn.name == "TeacherToolBtn")
                    {
                        UIManager.Instance.OpenUICloseOther(UIType.TeacherData_Tool);
                    }
                    else if (_btn.name == "ClassToolBtn")
                    {
                        UIManager.Instance.OpenUICloseOther(UIType.ClassData_Tool);
                    }

                    break;
                case Identity.layoutteacher:
                    //排课老师
                    if (_btn.name == "InItClassBtn")
                    {
                        // The extra strings go to the ClassData_Tool screen as opening data; these
                        // four buttons differ only in the values they pass.
                        UIManager.Instance.OpenUICloseOther(UIType.ClassData_Tool, "0");
                    }
                    else if (_btn.name == "StartClassBtn")
                    {
                        UIManager.Instance.OpenUICloseOther(UIType.ClassData_Tool, "1");
                    }
                    else if (_btn.name == "ReadyEndClassBtn")
                    {
                        UIManager.Instance.OpenUICloseOther(UIType.ClassData_Tool, "1", "ReadyEnd");
                    }
                    else if (_btn.name == "EndClassBtn")
                    {
                        UIManager.Instance.OpenUICloseOther(UIType.ClassData_Tool, "2");
                    }
                    break;
                case Identity.teacher:
                    //老师
                    if (_btn.name == "ClassToolBtn")
                    {
                        UIManager.Instance.OpenUICloseOther(UIType.ClassData_Tool, "", "Init1");
                    }
                    else if (_btn.name == "ClassWorkBtn")
                    {
                    }
                    else if (_btn.name == "CommentBtn")
                    {
                        UIManager.Instance.OpenUICloseOther(UIType.Teacher_CommentWorks);
                    }
                    else if (_btn.name == "ReportBtn")
                    {
                        UIManager.Instance.OpenUICloseOther(UIType.Teacher_ReportWorks);
                    }
                    break;
            }
        }
    }
}
