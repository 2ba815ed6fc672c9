/*
 * Runs the add-student panel for the current organization. OnLoadData fills FirmStudentsAddModel
 * from the cached record of UserData.thisFirmId. The add button checks the phone field, asks for
 * confirmation, and then binds that phone to the organization. A successful bind closes the panel
 * and sends an UpData message to the student data tool.
 */
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using UnityEngine;

public class FirmStudentsAddController : BaseUI<UIType> {
    private FirmStudentsAddModel firmStudentsAddModel;

    public override UIType GetUIType() {
        return UIType.Firm_FirmStudentsAdd;
    }

    public override void Receipt(string eventName, params object[] data) {
    }

    public override void OnClick(GameObject _btn) {
        base.OnClick(Music.click);
        if (_btn.name == "returnBtn") {
            Singleton<UIManager>.Instance.CloseUI(GetUIType(), 0);
        }
        else if (_btn.name == "AddStudentBtn") {
            // Only the length is checked: exactly 11 characters passes, while 10 or 12 characters
            // show the prompt instead.
            if (firmStudentsAddModel.studentPhone.text.Length == 11) {
                // The request is wrapped in an action handed to the choose popup rather than sent
                // at once. It reads the phone field when it runs, not when the popup opens.
                System.Action _event = () => {
                    Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
                    Singleton<WWWJson>.Instance.WWWGetJson<StudentData>(GetUIType(), NetWork.BindingStudentListByPhoneNumber, "organizationId=" + DDOLSingleton<UserData>.Instance.thisFirmId + "&userPhone=" + firmStudentsAddModel.studentPhone.text, (json) => {
                        Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
                        if (json.code == 200) {
                            Singleton<UIManager>.Instance.CloseUI(GetUIType(), 0);
                            Send(UIType.StudentData_Tool, "UpData", true);
                        }
                        else {
                            Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                        }
                    });
                };
                Singleton<UIManager>.Instance.OpenUI(UIType.PopupChoose, "是否绑定 手机号:<color='#ff0000'>" + firmStudentsAddModel.studentPhone.text + "</color>的用户", _event);
            }
            else {
                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "请输入学生手机号");
            }
        }
    }

    protected override void OnAwake() {
        firmStudentsAddModel = GetComponent<FirmStudentsAddModel>();
    }

    protected override void OnLoadData() {
        // Each line looks the firm up again by thisFirmId. No network request is made, so the
        // values are the ones UserData already holds.
        firmStudentsAddModel.nameStr = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationName;
        firmStudentsAddModel.firmUserNameStr = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationLinkman;
        firmStudentsAddModel.firmUserPhoneStr = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationTelephone;
        // Raises the model's image event, which FirmStudentsAddView handles by loading the
        // picture.
        firmStudentsAddModel.firmImgUrl = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg;
    }
}
