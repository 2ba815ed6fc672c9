/*
 * Opens the identity panel by copying the current user's avatar address, then the current
 * identity, from UserData into IdentityModel, whose setters raise change events for listeners. The
 * return button closes the panel.
 */
using AssemblyCSharp.Assets.MVC;
using UnityEngine;

public class IdentityController : BaseUI<UIType> {
    private IdentityModel identityModel;

    public override UIType GetUIType() {
        return UIType.Identity;
    }

    public override void Receipt(string eventName, params object[] data) {
    }

    protected override void OnAwake() {
        identityModel = GetComponent<IdentityModel>();
    }

    protected override void OnLoadData() {
        identityModel.userHeadUrl = DDOLSingleton<UserData>.Instance.user.avatar;
        identityModel.identity = DDOLSingleton<UserData>.Instance.thisIdentity;
    }

    public override void OnClick(GameObject _btn) {
        base.OnClick(Music.click);
        if (_btn.name == "returnBtn") {
            Singleton<UIManager>.Instance.CloseUI(GetUIType(), 0);
        }
    }
}
