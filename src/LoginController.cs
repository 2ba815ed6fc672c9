/*
 * Drives the login screen. On load it shows the loading overlay while the app version is checked
 * against the server, refills the saved user name, and requests a captcha. The captcha image goes
 * into LoginModel.codeBase64img as base64, and its uuid is kept in a field to be posted with the
 * credentials. A successful login stores the token, then requests the user's info, and loads the
 * main scene only after that second call returns 200.
 */
using LitJson;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoginController : BaseUI<UIType>
{
    private LoginModel loginModel;
    private string uuid;

    public override UIType GetUIType()
    {
        return UIType.Login;
    }

    public override void Receipt(string eventName, params object[] data)
    {
    }

    protected override void OnAwake()
    {
        loginModel = GetComponent<LoginModel>();
    }

    protected override void OnLoadData()
    {
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        Singleton<WWWJson>.Instance.WWWGetJson<Version>(UIType.UpDataView, NetWork.GetAppVersion, "", (Version json) =>
        {
            // The overlay is closed in the callback, so it stays up until the version reply
            // arrives.
            Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);

            if (json.code == 200)
            {
                // This is a plain string comparison, so any difference opens the update view,
                // whether the server's number is older or newer.
                if (Application.version != json.data.androidVersionInfo.versionNumber)
                {
                    Singleton<UIManager>.Instance.OpenUI(UIType.UpDataView, json.data.androidVersionInfo.versionNumber, json.data.androidVersionInfo.downloadUrl);
                }
            }
        });
        loginModel.user.text = PlayerPrefs.GetString("user");
        loginModel.passWord.text = PlayerPrefs.GetString("passWord");
        UpDateCodeImg();

    }
    private void UpDateCodeImg()
    {
        // Clearing the sprite leaves the image empty until the new captcha arrives. The uuid field
        // is replaced on each fetch, so a login always posts the latest one.
        loginModel.codeImage.sprite = null;
        Singleton<WWWJson>.Instance.WWWGetJson<CaptchaImageData>(GetUIType(), NetWork.CaptchaImage, "", (CaptchaImageData json) =>
        {
            loginModel.codeBase64img = json.img;
            uuid = json.uuid;

        });
    }
    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if (_btn.name == "GetCodeBtn")
        {
            UpDateCodeImg();
        }
        else if (_btn.name == "btn1")
        {
            Singleton<UIManager>.Instance.OpenUI(UIType.AboutUs, true);

        }
        else if (_btn.name == "btn2")
        {
            Singleton<UIManager>.Instance.OpenUI(UIType.AboutUs, false);
        }
        else if (_btn.name == "btn")
        {
            // Saved credentials are wiped on every press of the login button. Only the user name
            // is written back, and only after a successful login.
            PlayerPrefs.SetString("user", "");
            PlayerPrefs.SetString("passWord", "");
            // The agreement toggle is checked before the fields, so with the box unticked only the
            // agreement hint appears. The hint asks the user to tick the user agreement.
            if (loginModel.userTog.isOn)
            {
                // All three fields must be non-empty, otherwise the hint says that account,
                // password and captcha cannot be empty.
                if (!string.IsNullOrEmpty(loginModel.user.text) && !string.IsNullOrEmpty(loginModel.passWord.text) && !string.IsNullOrEmpty(loginModel.code.text))
                {
                    JsonData _data = new JsonData();
                    _data["username"] = loginModel.user.text;
                    _data["password"] = loginModel.passWord.text;
                    _data["code"] = loginModel.code.text;
                    _data["uuid"] = uuid;
                    Singleton<WWWJson>.Instance.WWWPostJson<LoginData>(GetUIType(), NetWork.Login, _data, (LoginData json) =>
                    {
                        if (json.code == 200)
                        {
                            Global.token = json.token;
                            PlayerPrefs.SetString("token", Global.token);
                            PlayerPrefs.SetString("user", loginModel.user.text);
                            // User info is requested only after the token has been stored. If this
                            // call does not return 200, no message is shown and the scene stays on
                            // login.
                            Singleton<WWWJson>.Instance.WWWGetJson<GetInfoData>(GetUIType(), NetWork.GetInfo, "", (GetInfoData jsonData) =>
                            {
                                if (jsonData.code == 200)
                                {
                                    DDOLSingleton<UserData>.Instance.user = jsonData.user;
                                    SceneManager.LoadScene("main");
                                }
                            });
                        }
                        else
                        {
                            Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                            // After the server's message is shown, a new captcha and uuid are
                            // fetched for the next try.
                            UpDateCodeImg();
                        }
                    }
                    );
                }
                else
                {
                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "账号、密码、验证码不能为空");
                }
            }
            else
            {
                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "请勾选用户协议");
            }

        }

    }
}
