/*
 * Shows the list of organizations. OnLoadData opens the loading overlay and asks UserData to
 * refresh its organization list. In the callback it closes the overlay and hands UserData.firmData
 * to FirmToolModel, whose change event makes FirmToolView rebuild the rows. The return button goes
 * back to Main through OpenUICloseOther.
 */
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using UnityEngine;

public class FirmToolController : BaseUI<UIType> {
    private FirmToolModel firmToolModel;

    public override UIType GetUIType() {
        return UIType.Firm_FirmTool;
    }

    public override void Receipt(string eventName, params object[] data) {
    }

    public override void OnClick(GameObject _btn) {
        base.OnClick(Music.click);
        if (_btn.name == "returnBtn") {
            Singleton<UIManager>.Instance.OpenUICloseOther(UIType.Main);
        }
    }

    protected override void OnAwake() {
        firmToolModel = GetComponent<FirmToolModel>();
    }

    protected override void OnLoadData() {
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        DDOLSingleton<UserData>.Instance.UpDateFirm(() => {
            Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
            firmToolModel.rows = DDOLSingleton<UserData>.Instance.firmData;
        }, false);
    }
}
