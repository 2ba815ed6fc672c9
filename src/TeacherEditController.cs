/*
 * Drives the teacher edit popup: it creates a teacher when opened without a record and updates the
 * given record otherwise. SetUI stores the record passed in, OnAwake finds TeacherEditModel, and
 * OnLoadData fills the model and toggles the password and ID fields to match the mode. OnClick
 * dispatches on the pressed button's name. The save button validates the form, uploads a newly
 * chosen head image first if there is one, and then posts the JSON. On code 200 it refreshes the
 * logged-in user if that user was edited, and tells the detail or tool screen to reload.
 */
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using UnityEngine;

public class TeacherEditController : BaseUI<UIType>
{
    TeacherEditModel teacherEditModel;
    /// <summary>
    /// Record being edited; null means the screen creates a new teacher.
    /// </summary>
    TeacherDataInfoAndLimit.DataInfo user;
    public override UIType GetUIType()
    {
        return UIType.TeacherData_Edit;
    }

    public override void Receipt(string eventName, params object[] data)
    {
    }

    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        // Buttons are told apart only by their GameObject name, so a renamed button matches no
        // branch and does nothing beyond the click sound.
        if (_btn.name == "returnBtn")
        {
            Singleton<UIManager>.Instance.CloseUI(GetUIType());
        }
        else if (_btn.name == "user")
        {
            DDOLSingleton<WeChatComponent>.Instance.DoChangeHeadImage();
        }
        else if (_btn.name == "girl")
        {
            // 1 shows the girl marker and 0 the boy marker; the same number is sent as sex when
            // saving.
            teacherEditModel.sex = 1;
        }
        else if (_btn.name == "boy")
        {
            teacherEditModel.sex = 0;
        }
        else if (_btn.name == "InputBtn")
        {
            // Update path: unlike the create path below, it does not require name, phone or
            // account to be filled.
            if (user != null)
            {
                var jsonData = new LitJson.JsonData();
                jsonData["userId"] = user.userId;
                jsonData["nickName"] = teacherEditModel.name.text;
                jsonData["phoneNumber"] = teacherEditModel.phone.text;
                jsonData["sex"] = teacherEditModel.sex;
                jsonData["userName"] = teacherEditModel.user.text;
                // The password block runs if any of the three fields has text: new and repeat must
                // match and be at least 6 characters. With old empty and both new fields 'abc123',
                // both keys are sent and userPassword is an empty string; with all three empty,
                // neither key is sent.
                if (!string.IsNullOrEmpty(teacherEditModel.userPassword.text) || !string.IsNullOrEmpty(teacherEditModel.xPassword.text)|| !string.IsNullOrEmpty(teacherEditModel.x1Password.text))
                {

                    if (teacherEditModel.xPassword.text == teacherEditModel.x1Password.text)
                    {
                        if (teacherEditModel.xPassword.text.Length >= 6)
                        {
                            jsonData["userPassword"] = teacherEditModel.userPassword.text;
                            jsonData["password"] = teacherEditModel.xPassword.text;
                        }
                        else
                        {
                            Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "密码不能少于6位");
                            return;
                        }
                    }
                    else
                    {
                        Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "两次密码不一致");
                        return;
                    }
                }
                // A newly chosen head image is uploaded before the JSON is posted, because the
                // post needs the name the upload returns as avatar.
                if (!string.IsNullOrEmpty(teacherEditModel.SetHeadUrl))
                {
                    Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
                    Singleton<UpLoad>.Instance.UpLoadFils<string>(NetWork.UpdateTeacherHeadImg, teacherEditModel.SetHeadUrl, null,
                        (str) =>
                        {
                            // An empty result means the upload failed: nothing is saved.
                            if (string.IsNullOrEmpty(str))
                            {
                                Singleton<UIManager>.Instance.CloseUI(UIType.Loading);
                                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "上传失败");
                                return;
                            }
                            jsonData["avatar"] = str;
                            // The local image is copied into the download cache under the returned
                            // name, so code that checks that cache for the avatar finds it without
                            // downloading.
                            SystemIO.FileCoppy(teacherEditModel.SetHeadUrl, ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + str);
                            Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(GetUIType(), NetWork.UpdateTeacherBasicById, jsonData, (BaseData json) =>
                            {
                                Singleton<UIManager>.Instance.CloseUI(UIType.Loading);
                                // On success the current user is refreshed before this screen
                                // closes, and TeacherData_Detail is sent upData to reload.
                                if (json.code == 200)
                                {
                                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "修改成功");
                                    UpdateUser();
                                    Singleton<UIManager>.Instance.CloseUI(GetUIType());
                                    Send(UIType.TeacherData_Detail, "upData", true);
                                }
                                else
                                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                            });
                        });
                }
                else
                {
                    Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
                    // Same post as in the upload branch, but with no avatar key.
                    Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(GetUIType(), NetWork.UpdateTeacherBasicById, jsonData, (BaseData json) =>
                    {
                        Singleton<UIManager>.Instance.CloseUI(UIType.Loading);
                        if (json.code == 200)
                        {
                            Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "修改成功");
                            UpdateUser();
                            Singleton<UIManager>.Instance.CloseUI(GetUIType());
                            Send(UIType.TeacherData_Detail, "upData", true);
                        }
                        else
                            Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                    });
                }
            }
            else
            {
                // Create path requires name, phone and account to be filled; no password field is
                // read here.
                if (!string.IsNullOrEmpty(teacherEditModel.name.text) && !string.IsNullOrEmpty(teacherEditModel.phone.text) && !string.IsNullOrEmpty(teacherEditModel.user.text))
                {
                    Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
                    var jsonData = new LitJson.JsonData();
                    // The new teacher is attached to the organization currently selected in
                    // UserData.
                    jsonData["organizationId"] = DDOLSingleton<UserData>.Instance.thisFirmId;
                    jsonData["nickName"] = teacherEditModel.name.text;
                    jsonData["phoneNumber"] = teacherEditModel.phone.text;
                    jsonData["sex"] = teacherEditModel.sex;
                    jsonData["userName"] = teacherEditModel.user.text; 
                    if (!string.IsNullOrEmpty(teacherEditModel.SetHeadUrl))
                    {
                        Singleton<UpLoad>.Instance.UpLoadFils<string>(NetWork.UpdateTeacherHeadImg, teacherEditModel.SetHeadUrl, null,
                            (str) =>
                            {
                                if (string.IsNullOrEmpty(str))
                                {
                                    Singleton<UIManager>.Instance.CloseUI(UIType.Loading);
                                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "上传失败");
                                    return;
                                }
                                jsonData["avatar"] = str;
                                SystemIO.FileCoppy(teacherEditModel.SetHeadUrl, ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + str);
                                Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(GetUIType(), NetWork.CreateTeacherByOrganization, jsonData, (BaseData json) =>
                                {
                                    Singleton<UIManager>.Instance.CloseUI(UIType.Loading);
                                    if (json.code == 200)
                                    {
                                        Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "创建成功");
                                        UpdateUser();
                                        Singleton<UIManager>.Instance.CloseUI(GetUIType());
                                        // After creation, TeacherData_Tool is sent upData instead
                                        // of TeacherData_Detail.
                                        Send(UIType.TeacherData_Tool, "upData", true);
                                    }
                                    else
                                        Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                                });
                            });
                    }
                    else
                    {
                        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
                        Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(GetUIType(), NetWork.CreateTeacherByOrganization, jsonData, (BaseData json) =>
                        {
                            Singleton<UIManager>.Instance.CloseUI(UIType.Loading);
                            if (json.code == 200)
                            {
                                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "创建成功");
                                UpdateUser();
                                Singleton<UIManager>.Instance.CloseUI(GetUIType());
                                Send(UIType.TeacherData_Tool, "upData", true);
                            }
                            else
                                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                        });
                    }



                }
                else
                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "用户信息不全");
            }
        }
    }

    /// <summary>
    /// Runs only when the edited record is the logged-in user. It fetches that user's info again,
    /// replaces it in UserData and tells Main to refresh its head image. In create mode user is
    /// null and nothing is requested; a non-200 reply leaves UserData unchanged.
    /// </summary>
    private void UpdateUser()
    {
        if (user != null && user.userId == DDOLSingleton<UserData>.Instance.user.userId)
        {
            Singleton<WWWJson>.Instance.WWWGetJson<GetInfoData>(GetUIType(), NetWork.GetInfo, "", (jsonData) =>
            {
                if (jsonData.code == 200)
                {
                    DDOLSingleton<UserData>.Instance.user = jsonData.user;
                    Send(UIType.Main, "UpDataUserImg", true);
                }
            });
        }
    }

    /// <summary>
    /// A first parameter that is not a DataInfo becomes null through 'as', which puts the screen in
    /// create mode; with no parameters, user keeps its previous value.
    /// </summary>
    protected override void SetUI(params object[] _uiParams)
    {
        if (_uiParams.Length != 0)
        {
            user = _uiParams[0] as TeacherDataInfoAndLimit.DataInfo;
        }
        }

    protected override void OnAwake()
    {
        teacherEditModel = transform.GetComponent<TeacherEditModel>();
    }
    protected override void OnLoadData()
    {
        if (user != null)
        {
            teacherEditModel.nameStr = user.nickName;
            // int.Parse throws FormatException when the record's sex is not an integer string such
            // as '0' or '1'.
            teacherEditModel.sex = int.Parse(user.sex);
            teacherEditModel.phoneStr = user.phonenumber;
            teacherEditModel.userStr = user.userName;
            // Assigning userImg raises the model's userImgChange event with the avatar name.
            teacherEditModel.userImg = user.avatar;

            // Edit mode shows InputPassWord and IDNumber and hides passWord and IDNumberInput;
            // create mode below does the reverse.
            transform.Find("Data/InputPassWord").gameObject.SetActive(true);
            transform.Find("Data/passWord").gameObject.SetActive(false);
            transform.Find("Data/IDNumberInput").gameObject.SetActive(false);
            transform.Find("Data/IDNumber").gameObject.SetActive(true);
        }
        else
        {
            // Create mode starts with sex 0, so the boy marker is shown by default.
            teacherEditModel.sex = 0;
            transform.Find("Data/InputPassWord").gameObject.SetActive(false);
            transform.Find("Data/passWord").gameObject.SetActive(true);
            transform.Find("Data/IDNumberInput").gameObject.SetActive(true);
            transform.Find("Data/IDNumber").gameObject.SetActive(false);
        }
    }
} 
