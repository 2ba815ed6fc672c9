// Teachers: the paged list (admin: all organisations; organisation admin: its own), the detail with
// its role switches, edit and create, the password rules and one's own new photo.
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests run as the admin, an organisation admin or a teacher. Detail rows are addressed under
    /// Limits, and row counts come from the list model rather than from the screen.
    /// </summary>
    public class TeacherTests
    {
        const string Limits = "TeacherDetail/List/list/Limits/";

        [Fact]
        public void Admin_pages_all_teachers_by_drag_reloads_on_pull_searches_and_returns()
        {
            App.Run(() =>
            {
                UI.Login("admin", "123456");
                UI.Click("Main/Admin/TeacherToolBtn");
                // The admin's breadcrumb names no organisation, and the first page holds 10 rows.
                Assert.Equal("教师列表>全部", UI.Text("TeacherTool/icon/Text"));
                Assert.Equal(10, Rows());
                // Rows show their organisation's picture; the wait passes once any of these
                // pictures loads.
                UI.WaitFor("firm <org_");
                UI.Drag("TeacherTool/Scroll", 0, 600);
                Assert.True(Rows() > 10);
                // A drag of 600 loads more than 10 rows, and a pull of 2000 reloads back to the
                // first 10.
                UI.Drag("TeacherTool/Scroll", 0, -2000);
                Assert.Equal(10, Rows());
                Search("严老师");
                Assert.Equal(1, Rows());
                // A teacher of a disabled organisation shows it with a suffix and with its
                // picture.
                Assert.Equal("云端英语(已停用)", UI.Text("TeacherTool/Scroll/Content/0/User/firm/Text"));
                UI.WaitFor("firm <org_5.png");
                // The search matches the login, the name and the phone.
                Search("roleuser");
                Assert.Equal("周权限", UI.Text("TeacherTool/Scroll/Content/0/User/Name"));
                Search("15900000011");
                Assert.Equal("陈老师", UI.Text("TeacherTool/Scroll/Content/0/User/Name"));
                UI.Click("TeacherTool/returnBtn");
                Assert.True(UI.Has("Main/Admin/TeacherToolBtn") && !UI.Has("TeacherTool"));
            });
        }

        [Fact]
        public void A_role_switched_on_in_the_detail_is_in_the_teachers_next_login()
        {
            App.Run(() =>
            {
                UI.Login("admin", "123456");
                OpenDetail("Main/Admin/TeacherToolBtn", "roleuser");
                Assert.Equal("周权限", UI.Text("TeacherDetail/List/list/Name"));
                Assert.Contains("15900000007", UI.Text("TeacherDetail/List/list/Phone"));
                Assert.Contains("男", UI.Text("TeacherDetail/List/list/Sex"));
                UI.WaitFor("UserImg <t7.png");
                // The second switch row under the first organisation block is the role that gets
                // turned on.
                string row = Limits + "TeacherDetailFirmLimitList/TeacherDetailLimitList[1]/";
                Assert.Equal("星光英语(总部)", UI.Text(Limits + "TeacherDetailFirmLimitList/icon/Text"));
                Assert.Equal("排课老师", UI.Text(row + "Text"));
                // Clicking the off knob switches the role on. The server confirms with a hint, and
                // the knob flips.
                UI.Click(row + "btn/off");
                Assert.Equal("操作成功", Hint());
                Assert.True(UI.Has(row + "btn/on") && !UI.Has(row + "btn/off"));
            });
            App.Run(() =>
            {
                // A new run logs in as that teacher, who now gets that role's menu and the
                // identity button.
                UI.Login("roleuser", "123456");
                Assert.True(UI.Has("Main/Layoutteacher") && UI.Has("Main/identityBtn"));
            });
        }

        [Fact]
        public void The_organisation_admins_flat_switches_show_the_state_and_no_open_role_refuses_login()
        {
            App.Run(() =>
            {
                UI.Login("orgadmin", "123456");
                OpenDetail("Main/Adminteacher/TeacherToolBtn", "roleflat");
                // The organisation admin sees a flat list of switches with no organisation blocks,
                // and its first role is off.
                Assert.Equal("机构管理员", UI.Text(Limits + "TeacherDetailLimitList[0]/Text"));
                Assert.True(UI.Has(Limits + "TeacherDetailLimitList[0]/btn/off"));
                // Switching off entries 1 and 2 leaves this teacher with no role on.
                for (int i = 1; i <= 2; i++)
                {
                    UI.Click(Limits + "TeacherDetailLimitList[" + i + "]/btn/on");
                    Assert.Equal("操作成功", Hint());
                    Assert.True(UI.Has(Limits + "TeacherDetailLimitList[" + i + "]/btn/off"));
                }
            });
            App.Run(() =>
            {
                // SignIn is used rather than Login because this attempt must fail; the server
                // refuses an account with no usable role.
                UI.SignIn("roleflat", "123456");
                Assert.Equal("该账号没有可用的角色", Hint());
                Assert.False(UI.Has("Main"));
            });
        }

        [Fact]
        public void Editing_from_the_detail_changes_name_phone_sex_and_login()
        {
            App.Run(() =>
            {
                UI.Login("admin", "123456");
                OpenDetail("Main/Admin/TeacherToolBtn", "edituser");
                UI.Click("TeacherDetail/EditBtn");
                // The edit view opens with this teacher's picture and sex already set.
                Assert.Contains("HeadImg <t8.png", UI.Screen);
                Assert.True(UI.Has("TeacherEdit/Data/girl/on") && !UI.Has("TeacherEdit/Data/boy/on"));
                UI.Type("TeacherEdit/Data/NameInput", "吴编辑二");
                UI.Type("TeacherEdit/Data/PhoneInput", "15900000088");
                UI.Click("TeacherEdit/Data/boy");
                UI.Type("TeacherEdit/Data/UserInput", "edituser2");
                // Name, phone, sex and login all change in one save, and the detail then shows
                // each new value.
                UI.Click("TeacherEdit/InputBtn");
                UI.WaitFor("修改成功");
                Assert.False(UI.Has("TeacherEdit"));
                Assert.Equal("吴编辑二", UI.Text("TeacherDetail/List/list/Name"));
                Assert.Contains("男", UI.Text("TeacherDetail/List/list/Sex"));
                Assert.Contains("15900000088", UI.Text("TeacherDetail/List/list/Phone"));
                Assert.Contains("edituser2", UI.Text("TeacherDetail/List/list/Account"));
            });
        }

        [Fact]
        public void After_a_password_change_only_the_new_password_signs_in()
        {
            App.Run(() =>
            {
                UI.Login("admin", "123456");
                OpenDetail("Main/Admin/TeacherToolBtn", "pwduser");
                UI.Click("TeacherDetail/EditBtn");
                Passwords("123456", "654321a", "654321a");
                UI.WaitFor("修改成功");
            });
            App.Run(() =>
            {
                // The next run refuses the old password, and Login with the new one must reach
                // main.
                UI.SignIn("pwduser", "123456");
                Assert.Equal("用户不存在/密码错误", Hint());
                UI.Login("pwduser", "654321a");
            });
        }

        [Fact]
        public void Password_rules_mismatch_before_length_and_a_wrong_current_password_is_refused()
        {
            App.Run(() =>
            {
                // t16 opens its own edit view from the main avatar, filled with its name, picture
                // and id number.
                UI.Login("t16", "123456");
                UI.Click("Main/user");
                Assert.Equal("韩老师", UI.Text("TeacherEdit/Data/NameInput"));
                Assert.Contains("HeadImg <t16.png", UI.Screen);
                Assert.Contains("t16", UI.Text("TeacherEdit/Data/IDNumber"));
                // 123 and 1234 are both too short and also differ, yet the mismatch is the message
                // shown, so that check runs first.
                Passwords("123456", "123", "1234");
                Assert.Equal("两次密码不一致", Hint());
                // Each hint must be gone before the next attempt, so that Hint reads the new
                // answer.
                UI.WaitGone("两次密码不一致");
                Passwords("123456", "12345", "12345");
                Assert.Equal("密码不能少于6位", Hint());
                UI.WaitGone("密码不能少于6位");
                // With a valid length, a wrong current password is refused by the server, and the
                // form stays open.
                Passwords("000000", "1234567", "1234567");
                Assert.Equal("原密码错误", Hint());
                Assert.True(UI.Has("TeacherEdit/InputBtn"));
            });
        }

        [Fact]
        public void Organisation_admin_lists_its_own_teachers_and_adds_one_who_shows_first()
        {
            App.Run(() =>
            {
                UI.Login("orgadmin", "123456");
                UI.Click("Main/Adminteacher/TeacherToolBtn");
                Assert.Equal("星光英语(总部)>教师列表>全部", UI.Text("TeacherTool/icon/Text"));
                // Nothing on the organisation admin's screen is named firm, so its list shows no
                // organisation.
                Assert.DoesNotContain("firm", UI.Screen);
                UI.Click("TeacherTool/title/AddTeacherBtn");
                Create("新来的老师", "15911110000", "newteacher5");
                UI.WaitFor("创建成功");
                Assert.False(UI.Has("TeacherEdit"));
                // The created teacher appears as the first row.
                Assert.Equal("新来的老师", UI.Text("TeacherTool/Scroll/Content/0/User/Name"));
                Search("冯老师");
                // A search for this name finds no row in this organisation's list.
                Assert.Equal(0, Rows());
            });
        }

        [Fact]
        public void Creating_needs_name_phone_and_login_and_a_taken_login_is_refused()
        {
            App.Run(() =>
            {
                UI.Login("orgadmin", "123456");
                UI.Click("Main/Adminteacher/TeacherToolBtn");
                UI.Click("TeacherTool/title/AddTeacherBtn");
                // An empty phone is caught as incomplete data. A login that is already taken is
                // refused by the server.
                Create("缺信息", "", "incomplete5");
                Assert.Equal("用户信息不全", Hint());
                Create("缺信息", "15911110001", "teacher");
                Assert.Equal("登录账号已存在", Hint());
                Assert.True(UI.Has("TeacherEdit/InputBtn"));
            });
        }

        [Fact]
        public void A_picked_photo_uploads_and_becomes_the_avatar_on_main()
        {
            App.Run(() =>
            {
                UI.Login("photo", "123456");
                UI.Click("Main/user");
                // PickedFile is the file the picker returns on the next avatar click; a 64x48 PNG
                // is made for it.
                EngineHost.PickedFile = Png(64, 48);
                UI.Click("TeacherEdit/user");
                // The edit view's preview takes the picked picture's width before any upload.
                Assert.Equal(64, EngineHost.Find("TeacherEdit/user/HeadImg").GetComponent<Image>().sprite.texture.width);
                UI.Click("TeacherEdit/InputBtn");
                UI.WaitFor("修改成功");
                // After saving, the main avatar is the uploaded file, named head_9_ and sized
                // 64x48.
                UI.WaitFor("user <head_9_");
                Assert.Contains(".png 64x48>", UI.Screen);
            });
            App.Run(() =>
            {
                // A fresh run shows the same avatar, so it was kept on the backend.
                UI.Login("photo", "123456");
                UI.WaitFor("user <head_9_");
            });
            App.Run(() =>
            {
                UI.Login("photo", "123456");
                UI.Click("Main/user");
                EngineHost.PickedFile = Png(64, 48);
                UI.Click("TeacherEdit/user");
                // The backend is stopped after the pick, so the upload fails. A second save fails
                // the same way and leaves no Loading view.
                UI.backend.Stop();
                UI.Click("TeacherEdit/InputBtn");
                UI.WaitFor("上传失败");
                UI.WaitGone("上传失败");
                UI.Click("TeacherEdit/InputBtn");
                UI.WaitFor("上传失败");
                Assert.False(UI.Has("Loading"));
            });
        }

        [Fact]
        public void A_search_while_the_row_avatars_download_keeps_each_avatar_to_its_own_row()
        {
            App.Run(() =>
            {
                UI.Login("admin", "123456");
                // Raw EngineHost calls with a single Settle let the search start while the first
                // rows' avatars may still be downloading.
                EngineHost.Click("Main/Admin/TeacherToolBtn");
                Assert.True(EngineHost.WaitUntil(() => UI.Has("TeacherTool/Scroll/Content/5"), 10));
                EngineHost.Type("TeacherTool/SearchInput", "roleuser");
                EngineHost.Click("TeacherTool/searchBtn");
                EngineHost.Settle();
                Assert.Equal(1, Rows());
                // The one row left must show its own t7.png, not a picture meant for a row that
                // was there before.
                UI.WaitFor("User <t7.png");
            });
        }

        /// <summary>
        /// Counts the rows held by the list's model.
        /// </summary>
        static int Rows() { return EngineHost.Find("TeacherTool").GetComponent<TeacherToolModel>().rows.Count; }

        static string Hint() { return UI.Text("HintInfoPopUp/Panel/Text"); }

        static void Search(string text)
        {
            UI.Type("TeacherTool/SearchInput", text);
            UI.Click("TeacherTool/searchBtn");
        }

        /// <summary>
        /// Opens a teacher list from the given main button, searches for the login and opens the
        /// first row.
        /// </summary>
        static void OpenDetail(string toolBtn, string login)
        {
            UI.Click(toolBtn);
            Search(login);
            UI.Click("TeacherTool/Scroll/Content/0");
        }

        /// <summary>
        /// An empty argument is typed as it is, which the create checks use for a missing field.
        /// </summary>
        static void Create(string name, string phone, string login)
        {
            UI.Type("TeacherEdit/Data/NameInput", name);
            UI.Type("TeacherEdit/Data/PhoneInput", phone);
            UI.Type("TeacherEdit/Data/UserInput", login);
            UI.Click("TeacherEdit/InputBtn");
        }

        /// <summary>
        /// Fills the current, new and repeat password fields in that order, then saves.
        /// </summary>
        static void Passwords(string current, string pw, string again)
        {
            UI.Type("TeacherEdit/Data/InputPassWord/OldPwd", current);
            UI.Type("TeacherEdit/Data/InputPassWord/NewPwd", pw);
            UI.Type("TeacherEdit/Data/InputPassWord/NewPwd2", again);
            UI.Click("TeacherEdit/InputBtn");
        }

        /// <summary>A PNG header of that size (all the engine stand-in reads of a picture).</summary>
        static string Png(int w, int h)
        {
            // 33 bytes hold the 8-byte PNG signature and one IHDR chunk: 4 length bytes, 4 type
            // bytes, 13 data bytes and 4 check bytes.
            var b = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(b, 0);
            // Width and height are big-endian at offsets 16 and 20. Only their low two bytes are
            // set, so sizes up to 65535 fit; for 64x48, bytes 19 and 23 get 64 and 48. Byte 24 is
            // bit depth 8, and byte 25 is colour type 2, RGB.
            b[18] = (byte)(w >> 8); b[19] = (byte)w; b[22] = (byte)(h >> 8); b[23] = (byte)h; b[24] = 8; b[25] = 2;
            // The file name follows the size, so a second call with the same size writes over the
            // same temp file.
            string path = Path.Combine(Path.GetTempPath(), "pick" + w + "x" + h + ".png");
            File.WriteAllBytes(path, b);
            return path;
        }
    }
}
