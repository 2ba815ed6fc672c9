/*
 * Drives the organization detail panel: SetUI stores the organization id from the first open
 * parameter, and OnLoadData fetches that organization and pushes each field into FirmDetailModel,
 * whose setters refresh the widgets. The two switch buttons flip a 0/1 flag on the model and post
 * both flags together with the id. If the reply code is not 200, the changed flag is flipped back.
 * A loading overlay opens before each request and is closed first thing in each callback.
 */
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using UnityEngine;

public class FirmDetailController : BaseUI<UIType> {
    private int organizationId;

    private FirmDetailModel firmDetailModel;

    public override UIType GetUIType() {
        return UIType.Firm_FirmDetail;
    }

    public override void Receipt(string eventName, params object[] data) {
    }

    public override void OnClick(GameObject _btn) {
        base.OnClick(Music.click);
        if (_btn.name == "returnBtn") {
            Singleton<UIManager>.Instance.CloseUI(GetUIType(), 0);
        }
        else if (_btn.name == "LimitComment") {
            // The flip happens before the request and is undone when the server rejects it.
            if (firmDetailModel.commentState == 0) {
                // Only 0 turns into 1; any other value is treated as on and becomes 0.
                firmDetailModel.commentState = 1;
            }
            else {
                firmDetailModel.commentState = 0;
            }

            Singleton<UIManager>.Instance.OpenUI(UIType.Loading);

            LitJson.JsonData body = new LitJson.JsonData();

            // Both flags go into every request, so the unchanged report flag is sent as it stands
            // next to the flipped comment flag, and the server gets the full pair each time.
            body["checkStatus"] = firmDetailModel.reportState;
            body["commentStatus"] = firmDetailModel.commentState;
            body["organizationId"] = organizationId;

            Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(GetUIType(), NetWork.UpdateOrganizationStatus, body, (json) => {
                Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
                if (json.code == 200) {
                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "修改成功");
                }
                else {
                    // Undoes the earlier flip: 0 goes back to 1 and anything else goes to 0. A
                    // state of 1 that was flipped to 0 returns to 1, and the switch graphic
                    // follows through the model setter.
                    firmDetailModel.commentState = firmDetailModel.commentState == 0 ? 1 : 0;
                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                }
            });
        }
        else if (_btn.name == "LimitReport") {
            // Same flip-then-post sequence as the comment switch, acting on the report flag; the
            // callback's rollback mirrors it.
            if (firmDetailModel.reportState == 0) {
                firmDetailModel.reportState = 1;
            }
            else {
                firmDetailModel.reportState = 0;
            }

            Singleton<UIManager>.Instance.OpenUI(UIType.Loading);

            LitJson.JsonData body = new LitJson.JsonData();

            body["checkStatus"] = firmDetailModel.reportState;
            body["commentStatus"] = firmDetailModel.commentState;
            body["organizationId"] = organizationId;

            Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(GetUIType(), NetWork.UpdateOrganizationStatus, body, (json) => {
                Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
                if (json.code == 200) {
                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "修改成功");
                }
                else {
                    firmDetailModel.reportState = firmDetailModel.reportState == 0 ? 1 : 0;
                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                }
            });
        }
    }

    protected override void SetUI(params object[] _uiParams) {
        // The parameter is read through ToString, so an int or a numeric string both work;
        // non-numeric text makes int.Parse throw FormatException, and an empty parameter array
        // throws on the index.
        organizationId = int.Parse(_uiParams[0].ToString());
    }

    protected override void OnAwake() {
        // The model must sit on the same GameObject, because the handlers below use this reference
        // without null checks.
        firmDetailModel = GetComponent<FirmDetailModel>();
    }

    protected override void OnLoadData() {
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        // The query uses whatever organizationId holds at this point, which is 0 if SetUI has not
        // stored one yet.
        Singleton<WWWJson>.Instance.WWWGetJson<FirmDetailData>(GetUIType(), NetWork.QueryOrganizationById, "organizationId=" + organizationId, (json) => {
            Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
            // On any other code the overlay still closes, but the model keeps its old values and
            // no message is shown.
            if (json.code == 200) {
                // Assigning the image address raises the model's change event, which
                // FirmDetailView handles by loading the picture.
                firmDetailModel.firmImgUrl = json.data.organizationImg;
                firmDetailModel.firmNameStr = json.data.organizationName;
                firmDetailModel.firmUserStr = json.data.organizationLinkman;
                firmDetailModel.firmPhoneStr = json.data.organizationTelephone;
                // These are the flags that the switch handlers later flip and send back.
                firmDetailModel.commentState = json.data.commentStatus;
                firmDetailModel.reportState = json.data.checkStatus;
                firmDetailModel.teacherNumStr = json.data.teacherCount;
                firmDetailModel.studentNumStr = json.data.studentCount;
            }
        });
    }
}
