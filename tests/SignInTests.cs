// Sign-in against the backend replacement: captcha, login, the main screen, saved token, version
// check, role switch, exit and the answers that send the user back or offer a retry.
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test starts the app with App.Run against the backend and drives it through UI paths.
    /// Runs that pass the same data folder share saved preferences and files, so a later run sees
    /// what an earlier one stored.
    /// </summary>
    public class SignInTests
    {
        [Fact]
        public void Login_screen_shows_a_captcha_and_GetCodeBtn_loads_a_new_one()
        {
            App.Run(() =>
            {
                // The captcha is drawn on the GetCodeBtn image. Its sprite is 276 pixels wide
                // before and after the reload, so a new captcha keeps the button's size.
                Assert.Equal(276, EngineHost.Find("Login/GetCodeBtn").GetComponent<Image>().sprite.texture.width);
                string first = UI.CaptchaUuid();
                UI.Click("Login/GetCodeBtn");
                // Clicking the button must replace the captcha id, not only redraw the same
                // captcha.
                Assert.NotEqual(first, UI.CaptchaUuid());
                Assert.NotNull(UI.Captcha());
                Assert.Equal(276, EngineHost.Find("Login/GetCodeBtn").GetComponent<Image>().sprite.texture.width);
            });
        }

        [Fact]
        public void Teacher_reaches_main_with_cached_avatar_id_organisation_and_menu()
        {
            App.Run(() =>
            {
                UI.Login("teacher", "123456");
                // Waits until the main avatar shows t4.png at 96x96 before checking the texts.
                UI.WaitFor("user <t4.png 96x96>");
                Assert.Equal("员工Id：4", UI.Text("Main/UserId"));
                Assert.Equal("星光英语(总部)", UI.Text("Main/firm"));
                UI.WaitFor("Image <org_1.png 96x96>");
                Assert.True(UI.Has("Main/Teacher/CommentBtn") && UI.Has("Main/Teacher/ReportBtn"));
                // A plain teacher gets only the teacher menu. There is no admin block and no
                // identity button; the multi-role login further down does get that button.
                Assert.False(UI.Has("Main/Admin") || UI.Has("Main/identityBtn"));
                var cached = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Data", "UserImg", "t4.png"));
                // The cached avatar must not start with 0x89, the first byte of the PNG signature,
                // so the file on disk is not kept as the plain downloaded picture.
                Assert.NotEqual(0x89, cached[0]);
                Assert.Equal("teacher", PlayerPrefs.GetString("user"));
                // The login name is remembered, but the password preference is left empty.
                Assert.Equal("", PlayerPrefs.GetString("passWord"));
            });
        }

        [Fact]
        public void Wrong_password_or_captcha_shows_the_server_message_and_a_new_captcha()
        {
            App.Run(() =>
            {
                string first = UI.CaptchaUuid();
                // SignIn only submits the form. The failed attempt must both show the server
                // message and fetch a new captcha id.
                UI.SignIn("teacher", "654321");
                Assert.Equal("用户不存在/密码错误", UI.Text("HintInfoPopUp/Panel/Text"));
                Assert.NotEqual(first, UI.CaptchaUuid());
                UI.Type("Login/PassWordInput", "123456");
                // The password is now right, but one extra character spoils the captcha, so only
                // the captcha error is tested.
                UI.Type("Login/CodeInput", UI.Captcha() + "1");
                UI.Click("Login/btn");
                Assert.Equal("验证码错误", UI.Text("HintInfoPopUp/Panel/Text"));
                Assert.False(UI.Has("Main"));
            });
        }

        [Fact]
        public void A_saved_token_opens_main_without_the_login_screen()
        {
            // Both runs share this folder, so the token saved by the first login is there at the
            // second start.
            string data = App.NewDataFolder();
            App.Run(() => UI.Login("teacher", "123456"), data: data);
            App.Run(() =>
            {
                Assert.Equal("员工Id：4", UI.Text("Main/UserId"));
                Assert.False(UI.Has("Login"));
            }, data: data);
        }

        [Fact]
        public void A_newer_patch_offers_the_update_with_a_close_button()
        {
            App.Run(() =>
            {
                // With version 1.0.1 the update view opens on start and can be closed, and the
                // login button stays usable.
                Assert.True(UI.Has("UpDataView/Panel/CloseBtn"));
                UI.Click("UpDataView/Panel/CloseBtn");
                Assert.False(UI.Has("UpDataView"));
                Assert.True(UI.Has("Login/btn"));
            }, version: "1.0.1");
        }

        [Fact]
        public void A_new_major_version_keeps_a_saved_login_out_and_sends_the_user_to_the_store()
        {
            string data = App.NewDataFolder();
            App.Run(() => UI.Login("teacher", "123456"), data: data);
            App.Run(() =>
            {
                // For 2.0.0 the token saved in the first run is ignored. Login is shown under the
                // update view, and the view has no close button.
                Assert.True(UI.Has("UpDataView/Panel/GotoStoreBtn") && UI.Has("Login/btn"));
                Assert.False(UI.Has("UpDataView/Panel/CloseBtn") || UI.Has("Main"));
                UI.Click("UpDataView/Panel/GotoStoreBtn");
                // The store button is checked through the device log, which must record an
                // activity start with a store details link.
                Assert.Contains(EngineHost.DeviceLog, l => l.Contains("startActivity") && l.Contains("market://details?id="));
            }, version: "2.0.0", data: data);
            // A one-part version string gets the same store-only prompt, here with a fresh data
            // folder.
            App.Run(() => Assert.True(UI.Has("UpDataView/Panel/GotoStoreBtn") && !UI.Has("UpDataView/Panel/CloseBtn")), version: "1");
        }

        [Fact]
        public void Identity_switches_role_and_organisation_on_main()
        {
            App.Run(() =>
            {
                UI.Login("multi", "123456");
                // The multi user lands first on the organisation-admin menu.
                Assert.True(UI.Has("Main/Adminteacher/StudensToolBtn"));
                UI.Click("Main/identityBtn");
                // Roles are picked by index, and the third entry is the teacher role. Picking it
                // moves on to the step that chooses an organisation.
                Assert.Equal("授课老师", UI.Text("Identity/Identitys/Content/IdentityUserBtn[2]/Text"));
                UI.Click("Identity/Identitys/Content/IdentityUserBtn[2]");
                Assert.Equal("2.选择机构", UI.Text("Identity/Text"));
                Assert.Equal("彩虹阅读中心", UI.Text("Identity/firms/Content/IdentityUserBtn[1]/Text"));
                UI.Click("Identity/firms/Content/IdentityUserBtn[1]");
                Assert.False(UI.Has("Identity"));
                Assert.Equal("彩虹阅读中心", UI.Text("Main/firm"));
                // After the switch, the teacher menu shows the comment button but not the report
                // button, and the organisation-admin menu is gone.
                Assert.True(UI.Has("Main/Teacher/CommentBtn") && !UI.Has("Main/Teacher/ReportBtn") && !UI.Has("Main/Adminteacher"));
                UI.Click("Main/identityBtn");
                // Returning from the identity view without choosing anything closes it.
                UI.Click("Identity/returnBtn");
                Assert.False(UI.Has("Identity"));
            });
        }

        [Fact]
        public void Exit_returns_to_login_and_the_next_start_asks_for_it()
        {
            string data = App.NewDataFolder();
            App.Run(() =>
            {
                UI.Login("teacher", "123456");
                // Exit must also clear the saved login, because the next run with the same folder
                // starts on the login screen.
                UI.Click("Main/ExitBtn");
                Assert.True(UI.Has("Login/btn"));
                Assert.False(UI.Has("Main"));
            }, data: data);
            App.Run(() => Assert.True(UI.Has("Login/btn") && !UI.Has("Main")), data: data);
        }

        [Fact]
        public void An_expired_token_sends_the_user_back_to_login()
        {
            string data = App.NewDataFolder();
            // The first run only stores a token named expired; the second start must drop it
            // quietly and show no network error popup.
            App.Run(() => PlayerPrefs.SetString("token", "expired"), data: data);
            App.Run(() => Assert.True(UI.Has("Login/btn") && !UI.Has("Main") && !UI.Has("NetWorkError")), data: data);
        }

        [Fact]
        public void A_refused_request_shows_its_message_and_the_retry_popup()
        {
            App.Run(() =>
            {
                UI.SignIn("frozen", "123456");
                Assert.Equal("该机构已停用，请联系管理员", UI.Text("HintInfoPopUp/Panel/Text"));
                // The popup is kept from before the retry so the test can tell it was destroyed;
                // Unity's overloaded == makes a destroyed object compare equal to null.
                var popup = EngineHost.Find("NetWorkError");
                UI.Click("NetWorkError/Panel/btn");
                // The retry resends the refused request, which fails again and opens a fresh
                // popup.
                UI.WaitFor("网络连接失败");
                Assert.True(popup == null && UI.Has("NetWorkError/Panel/btn"));
            });
        }
    }
}
