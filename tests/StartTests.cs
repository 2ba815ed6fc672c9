// The start with no backend: the login screen, the retry popup, the agreement pages and the form checks.
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// These runs use backend: false, so the first request at start fails and the retry popup is
    /// open before anything else.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void Start_shows_login_and_the_retry_popup_resends_the_failed_request()
        {
            App.Run(() =>
            {
                Assert.True(UI.Has("Login/btn"));
                // Kept so it can be compared with the popup that the retried request opens.
                var popup = EngineHost.Find("NetWorkError");
                UI.Click("NetWorkError/Panel/btn");
                UI.WaitFor("网络连接失败");
                Assert.True(popup == null);
                // The failed retry opens a new popup object rather than reusing the old one.
                Assert.NotSame(popup, EngineHost.Find("NetWorkError"));
                UI.Click("NetWorkError/Panel/CloseBtn");
                Assert.False(UI.Has("NetWorkError"));
            }, backend: false);
        }

        [Fact]
        public void Agreement_links_open_the_two_documents_and_return_closes_them()
        {
            App.Run(() =>
            {
                // The start-up popup covers the login screen, so each test that uses the form
                // closes it first.
                UI.Click("NetWorkError/Panel/CloseBtn");
                UI.Click("Login/btn1");
                Assert.Equal("用户协议", UI.Text("AboutUs/Title/Text"));
                // Each link shows only its own list: List1 for the first document and List2 for
                // the second.
                Assert.True(UI.Has("AboutUs/List1") && !UI.Has("AboutUs/List2"));
                UI.Click("AboutUs/returnBtn");
                Assert.False(UI.Has("AboutUs"));
                UI.Click("Login/btn2");
                Assert.Equal("隐私政策", UI.Text("AboutUs/Title/Text"));
                Assert.True(UI.Has("AboutUs/List2") && !UI.Has("AboutUs/List1"));
            }, backend: false);
        }

        [Fact]
        public void Login_with_an_empty_field_says_so_and_the_hint_closes_itself()
        {
            App.Run(() =>
            {
                UI.Click("NetWorkError/Panel/CloseBtn");
                // The agreement is ticked and only the user name is filled, so the empty-field
                // check is the one that fires.
                UI.Click("Login/AgreeToggle");
                UI.Type("Login/UserInput", "teacher");
                UI.Click("Login/btn");
                Assert.Equal("账号、密码、验证码不能为空", UI.Text("HintInfoPopUp/Panel/Text"));
                // The hint must close itself within 1.3 seconds.
                UI.Wait(1.3f);
                Assert.False(UI.Has("HintInfoPopUp"));
            }, backend: false);
        }

        [Fact]
        public void Login_without_the_agreement_ticked_asks_for_it()
        {
            App.Run(() =>
            {
                UI.Click("NetWorkError/Panel/CloseBtn");
                UI.Type("Login/UserInput", "teacher");
                UI.Type("Login/PassWordInput", "123456");
                // Every field is filled but the agreement is not ticked, so the agreement refusal
                // is the only one left.
                UI.Type("Login/CodeInput", "1234");
                UI.Click("Login/btn");
                Assert.Equal("请勾选用户协议", UI.Text("HintInfoPopUp/Panel/Text"));
            }, backend: false);
        }
    }
}
