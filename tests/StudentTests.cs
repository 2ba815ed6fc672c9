// Students as organisation admin: the list, the detail, remark, level unlock, refund request, binding by phone.
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test logs in as an organisation admin, opens the student list and finds students
    /// through the search box. Rows and levels are addressed by paths built on the two constants.
    /// </summary>
    public class StudentTests
    {
        /// <summary>
        /// Rows are children named by their index, so Rows + "0" is the first row.
        /// </summary>
        const string Rows = "StudentsTool/List/Viewport/Content/";
        /// <summary>
        /// Unlocked levels are listed here; StudentOpenLevelList[1] is the second entry with that
        /// name.
        /// </summary>
        const string Levels = "StudentsDetail/List/Viewport/Content/unlocked/";

        [Fact]
        public void List_shows_students_pages_on_drag_reloads_on_pull_and_searches()
        {
            App.Run(() =>
            {
                OpenList("orgadmin");
                Assert.Equal("星光英语(总部)>学生列表>全部", UI.Text("StudentsTool/icon/Text"));
                // The first page makes the content 1560 high. An upward drag of 700 loads another
                // page and grows it to at least 2310. A downward pull of 900 reloads only the
                // first page, so the height returns to 1560.
                Assert.Equal(1560, ListHeight());
                UI.Drag("StudentsTool/List", 0, 700);
                Assert.True(ListHeight() >= 2310);
                UI.Drag("StudentsTool/List", 0, -900);
                Assert.Equal(1560, ListHeight());
                Search("小明");
                // A name search returns the matching student with gender, age and status. The
                // missing second row shows there is only one match.
                Assert.Equal("明明", UI.Text(Rows + "0/User/Name"));
                Assert.Equal("性别：男 年龄：8岁", UI.Text(Rows + "0/User/Message"));
                Assert.Equal("状态：上课中", UI.Text(Rows + "0/User/Type"));
                UI.WaitFor("<s1.png 96x96>");
                Assert.False(UI.Has(Rows + "1"));
                // Searching by phone also works; a free student's status carries a green colour
                // tag.
                Search("13800000007");
                Assert.Equal("小强", UI.Text(Rows + "0/User/Name"));
                Assert.Equal("<color='#70CD58'>状态：空闲</color>", UI.Text(Rows + "0/User/Type"));
            });
        }

        [Fact]
        public void Detail_shows_profile_classes_and_levels_and_a_posted_remark_shows_in_detail_and_list()
        {
            App.Run(() =>
            {
                OpenList("orgadmin");
                OpenStudent("13800000001");
                Assert.Equal("13800000001", UI.Text("StudentsDetail/Phone"));
                UI.WaitFor("UserImg <s1.png 96x96>");
                const string Now = "StudentsDetail/List/Viewport/Content/classBegins/StudentClassTypeList/";
                // The row path without its trailing slash reads the row's own text, which is the
                // class name.
                Assert.Equal("启航一班", UI.Text(Now.TrimEnd('/')));
                Assert.Equal("张老师", UI.Text(Now + "Teacher"));
                Assert.Equal("33%", UI.Text(Now + "jd/Text"));
                // The progress bar is 3.64 wide per percent, so 33% gives 3.64 × 33 = 120.12,
                // compared to two decimals.
                Assert.Equal(3.64f * 33, EngineHost.Find(Now + "jd/jd/jd").GetComponent<RectTransform>().sizeDelta.x, 2);
                // Finished classes have their own section, with a grey state text.
                Assert.Equal("<color='#959595'>已结课</color>", UI.Text("StudentsDetail/List/Viewport/Content/classEnd/StudentClassTypeList/type/Text"));
                Assert.Equal("结业四班", UI.Text("StudentsDetail/List/Viewport/Content/classEnd/StudentClassTypeList"));
                Assert.Equal("Lv.1", UI.Text(Levels + "StudentOpenLevelList"));
                UI.Click("StudentsDetail/returnBtn");

                OpenStudent("13800000005");
                // The edit is done on a second student, and the name field opens filled with the
                // current name.
                UI.Click("StudentsDetail/Edit");
                Assert.Equal("小华", UI.Text("StudentsDetail/EditName/NameInput"));
                UI.Type("StudentsDetail/EditName/NameInput", "华仔");
                UI.Click("StudentsDetail/EditName/Post");
                Assert.False(UI.Has("StudentsDetail/EditName"));
                Assert.Equal("华仔", UI.Text("StudentsDetail/Name"));
                // After posting, the new name shows in the detail and also in the first list row,
                // with no new search.
                Assert.Equal("华仔", UI.Text(Rows + "0/User/Name"));
            });
        }

        [Fact]
        public void Unlock_offers_the_open_levels_not_yet_unlocked_and_the_picked_one_leaves_the_offer()
        {
            App.Run(() =>
            {
                OpenList("orgadmin");
                OpenStudent("13800000006");
                UI.Click("StudentsDetail/openLevel/openLevelBtn");
                // Offered reads the active entries of the level popup. This student gets 2 and 3,
                // the open levels not yet unlocked.
                Assert.Equal(new[] { "2", "3" }, Offered());
                // Marking level 2 and confirming unlocks it, closes the popup and adds Lv.2 as the
                // second unlocked entry.
                UI.Click("PopupChooseLevel/Popup/list/2");
                UI.Click("PopupChooseLevel/Popup/trueBtn");
                Assert.Equal("解锁成功", UI.Text("HintInfoPopUp/Panel/Text"));
                Assert.False(UI.Has("PopupChooseLevel"));
                Assert.Equal("Lv.2", UI.Text(Levels + "StudentOpenLevelList[1]"));
                UI.Click("StudentsDetail/openLevel/openLevelBtn");
                // On the next open the level just unlocked is no longer offered.
                Assert.Equal(new[] { "3" }, Offered());
            });
        }

        [Fact]
        public void Refund_asks_then_marks_the_level_pending_and_reaches_the_refund_list()
        {
            App.Run(() =>
            {
                OpenList("orgadmin");
                OpenStudent("13800000007");
                UI.Click(Levels + "StudentOpenLevelList[1]/btn");
                Assert.Equal("是否请求退单", UI.Text("PopupChoose/Panel/Text"));
                UI.Click("PopupChoose/Panel/trueBtn");
                Assert.Equal("<color='#959595'>退单中</color>", UI.Text(Levels + "StudentOpenLevelList[1]/btn/Text"));
                // Once the refund is pending, the button's image is disabled as well as its text
                // turning grey.
                Assert.False(EngineHost.Find(Levels + "StudentOpenLevelList[1]/btn").GetComponent<UnityEngine.UI.Image>().enabled);
                ChargebackData got = null;
                // The refund list is read straight from the backend through the WWWJson singleton.
                // The callback fills got, and the test waits until it is set.
                Singleton<WWWJson>.Instance.WWWGetJson<ChargebackData>(UIType.StudentData_Detail, NetWork.QueryOrganizationOrderApply, "organizationId=&status=0&pageNum=1&pageSize=100", j => got = j);
                EngineHost.WaitUntil(() => got != null);
                // The new request must be in the pending list for organisation 1, with its
                // applicant and the level in the shop name.
                Assert.Contains(got.rows, r => r.applicantId == 3000000007 && r.shopName == "阶段：2申请退单" && r.organizationId == 1);
            });
        }

        [Fact]
        public void Bind_shows_the_organisation_and_binds_the_user_with_that_phone()
        {
            App.Run(() =>
            {
                OpenList("orgadmin");
                UI.Click("StudentsTool/title/AddStudentBtn");
                // The bind form is filled from the current organisation: its name, contact, phone
                // and picture.
                Assert.Equal("星光英语(总部)", UI.Text("FirmStudentsAdd/FirmName"));
                Assert.Equal("联系人：<color='#959595'>王校长</color>", UI.Text("FirmStudentsAdd/Linkman"));
                Assert.Equal("联系电话：<color='#959595'>021-55550001</color>", UI.Text("FirmStudentsAdd/Phone"));
                UI.WaitFor("FirmImg <org_1.png 96x96>");
                UI.Type("FirmStudentsAdd/PhoneInput", "13600000001");
                UI.Click("FirmStudentsAdd/AddStudentBtn");
                // Before anything is sent, the confirm text repeats the typed phone in red.
                Assert.Equal("是否绑定 手机号:<color='#ff0000'>13600000001</color>的用户", UI.Text("PopupChoose/Panel/Text"));
                UI.Click("PopupChoose/Panel/trueBtn");
                Assert.False(UI.Has("FirmStudentsAdd"));
                Assert.Equal("李小龙", UI.Text(Rows + "0/User/Name"));
            });
        }

        [Fact]
        public void Bind_refuses_a_wrong_length_an_unknown_phone_and_a_bound_student_and_cancel_sends_nothing()
        {
            App.Run(() =>
            {
                OpenList("orgadmin");
                UI.Click("StudentsTool/title/AddStudentBtn");
                // A ten-digit number is refused before any confirmation popup opens.
                UI.Type("FirmStudentsAdd/PhoneInput", "1360000000");
                UI.Click("FirmStudentsAdd/AddStudentBtn");
                Assert.Equal("请输入学生手机号", UI.Text("HintInfoPopUp/Panel/Text"));
                Assert.False(UI.Has("PopupChoose"));
                // An unregistered phone and an already bound student each get their own server
                // message, and the form stays open.
                Bind("13700000000");
                Assert.Equal("该手机号未注册", UI.Text("HintInfoPopUp/Panel/Text"));
                Bind("13800000002");
                Assert.Equal("该学生已绑定本机构", UI.Text("HintInfoPopUp/Panel/Text"));
                Assert.True(UI.Has("FirmStudentsAdd"));
                UI.Type("FirmStudentsAdd/PhoneInput", "13600000003");
                UI.Click("FirmStudentsAdd/AddStudentBtn");
                // Cancelling the confirmation sends nothing, so the later search for that phone
                // finds no row.
                UI.Click("PopupChoose/Panel/falseBtn");
                UI.Click("FirmStudentsAdd/returnBtn");
                Search("13600000003");
                Assert.False(UI.Has(Rows + "0"));
                // The search text becomes the last part of the breadcrumb even when nothing is
                // found.
                Assert.Equal("星光英语(总部)>学生列表>13600000003", UI.Text("StudentsTool/icon/Text"));
            });
        }

        [Fact]
        public void Refund_is_refused_for_a_level_with_a_class_and_a_pending_level_asks_nothing()
        {
            App.Run(() =>
            {
                OpenList("orgadmin");
                OpenStudent("13800000001");
                // This student's first unlocked level already has a class, so the refund is
                // refused without asking.
                UI.Click(Levels + "StudentOpenLevelList/btn");
                Assert.Equal("用户已加入当前阶段的班级，无法申请退单", UI.Text("HintInfoPopUp/Panel/Text"));
                Assert.False(UI.Has("PopupChoose"));
                UI.Click("StudentsDetail/returnBtn");
                // The refusal hint must be gone before the later check that no hint appears.
                UI.WaitGone("HintInfoPopUp");
                OpenStudent("13800000009");
                // A student with a pending refund has no unlock button. Clicking the pending level
                // opens neither a popup nor a hint.
                Assert.False(UI.Has("StudentsDetail/openLevel"));
                Assert.Equal("<color='#959595'>退单中</color>", UI.Text(Levels + "StudentOpenLevelList[2]/btn/Text"));
                UI.Click(Levels + "StudentOpenLevelList[2]/btn");
                Assert.False(UI.Has("PopupChoose") || UI.Has("HintInfoPopUp"));
            });
        }

        [Fact]
        public void With_no_unlock_every_open_level_is_offered_and_cancel_or_an_unmarked_confirm_unlocks_nothing()
        {
            App.Run(() =>
            {
                OpenList("orgadmin2");
                OpenStudent("13800000001");
                Assert.Equal("小明", UI.Text("StudentsDetail/Name"));
                Assert.False(UI.Has(Levels + "StudentOpenLevelList"));
                UI.Click("StudentsDetail/openLevel/openLevelBtn");
                Assert.Equal(new[] { "1", "2", "3" }, Offered());
                // Confirming with nothing marked just closes the popup and shows no hint.
                UI.Click("PopupChooseLevel/Popup/trueBtn");
                Assert.False(UI.Has("PopupChooseLevel") || UI.Has("HintInfoPopUp"));
                UI.Click("StudentsDetail/openLevel/openLevelBtn");
                UI.Click("PopupChooseLevel/Popup/list/1");
                // Marking a level and then cancelling unlocks nothing, and neither does tapping
                // the backdrop.
                UI.Click("PopupChooseLevel/Popup/falseBtn");
                UI.Click("StudentsDetail/openLevel/openLevelBtn");
                UI.Click("PopupChooseLevel/bg");
                Assert.False(UI.Has("PopupChooseLevel") || UI.Has(Levels + "StudentOpenLevelList"));
            });
        }

        /// <summary>
        /// Signs in, opens the student list and waits, with a limit of 15, for the first row. On
        /// timeout the exception carries the screen dump, showing where the app stopped.
        /// </summary>
        static void OpenList(string user)
        {
            UI.Login(user, "123456");
            UI.Click("Main/Adminteacher/StudensToolBtn");
            if (!EngineHost.WaitUntil(() => UI.Has(Rows + "0"), 15)) throw new System.Exception("no student list:\n" + UI.Screen);
        }

        static void Search(string text)
        {
            UI.Type("StudentsTool/SearchInput", text);
            UI.Click("StudentsTool/searchBtn");
        }

        /// <summary>
        /// Relies on the phone search putting the wanted student in the first row. Waiting for that
        /// Phone text makes sure this student's detail is shown, not an earlier one.
        /// </summary>
        static void OpenStudent(string phone)
        {
            Search(phone);
            UI.Click(Rows + "0");
            UI.WaitFor("Phone \"" + phone + "\"");
        }

        /// <summary>
        /// Waits for any earlier hint to close, so the next read of the hint text sees the answer
        /// to this bind. It then confirms without checking the prompt.
        /// </summary>
        static void Bind(string phone)
        {
            UI.WaitGone("HintInfoPopUp");
            UI.Type("FirmStudentsAdd/PhoneInput", phone);
            UI.Click("FirmStudentsAdd/AddStudentBtn");
            UI.Click("PopupChoose/Panel/trueBtn");
        }

        /// <summary>
        /// The content height of the list, which grows as pages load.
        /// </summary>
        static float ListHeight() { return EngineHost.Find("StudentsTool/List/Viewport/Content").GetComponent<RectTransform>().sizeDelta.y; }

        /// <summary>
        /// Collects only the names of active children; inactive ones are levels that are not on
        /// offer.
        /// </summary>
        static string[] Offered()
        {
            var list = EngineHost.Find("PopupChooseLevel/Popup/list").transform;
            var names = new System.Collections.Generic.List<string>();
            for (int i = 0; i < list.childCount; i++) if (list.GetChild(i).gameObject.activeSelf) names.Add(list.GetChild(i).name);
            return names.ToArray();
        }
    }
}
