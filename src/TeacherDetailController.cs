/*
 * Loads one teacher's details for the TeacherData_Detail screen into TeacherDetailModel and posts
 * changes to role locks. SetUI reads the teacher's user id from the first UI parameter. OnLoadData
 * sends that id with a role id, plus the current organization id for adminteacher. An admin gets
 * the whole organization list. An adminteacher gets only the entry and role list of the
 * organization that matches thisFirmId. OpenRole posts the lock flag for one role and reloads the
 * details on success, as the "upData" event also does.
 */
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class TeacherDetailController : BaseUI<UIType>
{
    private NetWork _netWork;
    private string _netWorkStr;
    private int userId;
    private TeacherDetailModel teacherDetailModel;

    public override UIType GetUIType()
    {
        return UIType.TeacherData_Detail;
    }
    public override void Receipt(string eventName, params object[] data)
    {
        if (eventName == "upData")
            OnLoadData();
    }
    #region 点击事件
    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if (_btn.name == "returnBtn")
        {
            Singleton<UIManager>.Instance.CloseUI(GetUIType());
        }
        if (_btn.name == "EditBtn")
        {
            Singleton<UIManager>.Instance.OpenUI(UIType.TeacherData_Edit,teacherDetailModel.data);
        }
    }
    #endregion

    protected override void OnAwake()
    {
        teacherDetailModel = GetComponent<TeacherDetailModel>();
    }
    protected override void SetUI(params object[] _uiParams)
    {
        // Parsing via ToString accepts either an int or a numeric string; any other value throws.
        userId = int.Parse(_uiParams[0].ToString());
    }

    protected override void OnLoadData()
    {
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        // For any other identity the switch sets nothing, so the fields keep the values from an
        // earlier call.
        switch (DDOLSingleton<UserData>.Instance.thisIdentity)
        {
            case Identity.admin:
                _netWork = NetWork.GetTeacherDetailInfo;
                _netWorkStr = "roleId=" + (int)DDOLSingleton<UserData>.Instance.thisIdentity + "&userId=" + userId;
                break;
            case Identity.adminteacher:
                _netWork = NetWork.GetTeacherDetailInfo;
                _netWorkStr = "organizationId=" + DDOLSingleton<UserData>.Instance.thisFirmId + "&roleId=" + (int)DDOLSingleton<UserData>.Instance.thisIdentity + "&userId=" + userId;
                break;
        }
        Singleton<WWWJson>.Instance.WWWGetJson<TeacherDataInfoAndLimit>(GetUIType(), _netWork, _netWorkStr, (json) =>
        {
            Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
            if (json.code == 200)
            {
                teacherDetailModel.data = json.data;
                teacherDetailModel.userImgUrl = json.data.avatar;
                teacherDetailModel.userNameStr = json.data.nickName;
                // Each label is followed by its value in grey rich text.
                teacherDetailModel.userSexStr = "性别：<color='#959595'>" + json.data.userSex + "</color>";
                teacherDetailModel.userPhoneStr = "手机号：<color='#959595'>" + json.data.phonenumber + "</color>";
                teacherDetailModel.userWordStr = "登录账号：<color='#959595'>" + json.data.userName + "</color>";

                switch (DDOLSingleton<UserData>.Instance.thisIdentity)
                {
                    case Identity.admin:
                        teacherDetailModel.rowsFirm = json.data.organizationBasicList;
                        break;
                    case Identity.adminteacher:
                        // Only the first organization that matches the current firm is used. If
                        // none matches, rowsLimit and limitFirm keep their earlier values.
                        if (json.data.organizationBasicList != null)
                        {
                            for (int i = 0; i < json.data.organizationBasicList.Count; i++)
                            {
                                if(json.data.organizationBasicList[i].organizationId == DDOLSingleton<UserData>.Instance.thisFirmId)
                                {
                                    teacherDetailModel.rowsLimit = json.data.organizationBasicList[i].roleBasicList;
                                    teacherDetailModel.limitFirm = json.data.organizationBasicList[i];
                                    break;
                                }
                            }
                        }
                        break;
                }
            }
        });
    }

    public void OpenRole(TeacherDataInfoAndLimit.DataInfo.organizationBasic _firm, TeacherDataInfoAndLimit.DataInfo.roleBasic _data,bool _bool)
    {
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        // The body names the organization, the role key and the teacher, with the lock flag to
        // set.
        JsonData Json = new JsonData();
        Json["isLock"] = _bool;
        Json["organizationId"] = _firm.organizationId;
        Json["roleKey"] = _data.roleKey;
        Json["userId"] = teacherDetailModel.data.userId;
        print(Json.ToJson());
        Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(GetUIType(), NetWork.UpdateTeacherRole, Json, (json) =>
        {
            Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
            if (json.code == 200)
            {
                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "操作成功");
                // Reloading refreshes the model so the shown roles reflect the change.
                OnLoadData();
            }
            else
                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
        });
    }
}
