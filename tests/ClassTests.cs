// Classes: the lists by stage, the detail, start and end, the notice, creating and editing a class with
// the date picker and the teacher and student lists opened as pickers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test runs inside App.Run, logs in as orgadmin, scheduler or teacher and drives the
    /// screens by object path; the helpers below build those paths, with PathTo looking up at run
    /// time where a picker's search button and rows sit.
    /// </summary>
    public class ClassTests
    {
        /// <summary>
        /// Both prefixes end with a slash so a child name can be appended directly, e.g. Detail +
        /// "State".
        /// </summary>
        const string Detail = "ClassDetail/List/list/", Edit = "ClassDetailEdit/List/list/";

        [Fact]
        public void Org_admin_lists_classes_ten_a_page_loads_more_past_the_end_and_reloads_on_pull()
        {
            App.Run(() =>
            {
                Open("orgadmin", "Adminteacher/ClassToolBtn");
                Assert.Equal("星光英语(总部)>班级列表>全部", UI.Text("ClassTool/icon/Text"));
                Assert.Equal(3060, Height());
                // The first page fills the content to 3060; scrolling 2200 past it must grow the
                // height and bring an eleventh row, index 10, into the content.
                UI.Drag("ClassTool/List", 0, 2200);
                Assert.True(Height() > 3060 && UI.Has("ClassTool/List/Content/10"));
                // The amount is the negative of the content's current y less 200, so the list is
                // pulled 200 past its start; the height back at 3060 shows that the pull reloaded
                // just the first page.
                UI.Drag("ClassTool/List", 0, -EngineHost.Find("ClassTool/List/Content").transform.localPosition.y - 200);
                Assert.Equal(3060, Height());
                Search("示范");
                Assert.Equal("示范八〇一班 <color='#70CD58'>- 上课中</color>", UI.Text("ClassTool/List/Content/0/NameAndType"));
                Assert.Equal("老师名称：朱老师", UI.Text("ClassTool/List/Content/0/User/Name"));
                Assert.Equal("阶段: Lv2  学生:2人", UI.Text("ClassTool/List/Content/0/Message"));
                Assert.Equal("上课时间:\u00A02025-09-01 至 2025-12-31", UI.Text("ClassTool/List/Content/0/Time"));
                Assert.Equal("进度：33%", UI.Text("ClassTool/List/Content/0/jdText"));
                // The fill bar's width is expected at 3.64 per percent of progress, so 33% gives
                // 120.12, compared to two decimal places.
                Assert.Equal(3.64f * 33, EngineHost.Find("ClassTool/List/Content/0/jd/jd").GetComponent<RectTransform>().sizeDelta.x, 2);
            });
        }

        [Fact]
        public void A_status_choice_takes_the_typed_search_and_bg_closes_the_choices()
        {
            App.Run(() =>
            {
                Open("orgadmin", "Adminteacher/ClassToolBtn");
                // The text is typed but the search button is never clicked; the breadcrumb and the
                // single row below show that choosing a status (btn2, 已结课) still applies it.
                UI.Type("ClassTool/SearchInput", "十");
                UI.Click("ClassTool/title/TypeBtn");
                UI.Click("ClassTool/title/TypeList/btn2");
                Assert.Equal("星光英语(总部)>班级列表>已结课>十", UI.Text("ClassTool/icon/Text"));
                Assert.Equal(new[] { "结业十班 <color='#959595'>- 已结课</color>" }, Rows());
                Assert.False(UI.Has("ClassTool/title/TypeList"));
                UI.Click("ClassTool/title/TypeBtn");
                // Clicking the choice list's background closes it without changing the choice, as
                // the button text still reads 已结课.
                UI.Click("ClassTool/title/TypeList/bg");
                Assert.False(UI.Has("ClassTool/title/TypeList"));
                Assert.Equal("已结课", UI.Text("ClassTool/title/TypeBtn/Text"));
            });
        }

        [Fact]
        public void Scheduler_menu_opens_the_list_of_each_stage()
        {
            App.Run(() =>
            {
                UI.Login("scheduler", "123456");
                // Each tuple is a menu button, the stage named in the breadcrumb and the status
                // every row must show; the ready-to-end list shares 已开课 and 上课中 with the running
                // list, so only the rows checked below tell the two apart.
                var stages = new[] { ("InItClassBtn", "未开课", "- 未开课"), ("StartClassBtn", "已开课", "- 上课中"), ("ReadyEndClassBtn", "已开课", "- 上课中"), ("EndClassBtn", "已结课", "- 已结课") };
                foreach (var (button, crumb, status) in stages)
                {
                    UI.Click("Main/Layoutteacher/" + button);
                    Assert.Equal("星光英语(总部)>班级列表>" + crumb + ">全部", UI.Text("ClassTool/icon/Text"));
                    // Scheduler lists have no status switch, and of the four stages just the
                    // not-started list offers adding a class.
                    Assert.False(UI.Has("ClassTool/title/TypeBtn"));
                    Assert.Equal(button == "InItClassBtn", UI.Has("ClassTool/title/AddClassBtn"));
                    Assert.NotEmpty(Rows());
                    Assert.All(Rows(), r => Assert.Contains(status, r));
                    if (button == "ReadyEndClassBtn")
                    {
                        Assert.Contains("满分二班 <color='#70CD58'>- 上课中</color>", Rows());
                        Assert.DoesNotContain("示范八〇一班 <color='#70CD58'>- 上课中</color>", Rows());
                    }
                    UI.Click("ClassTool/returnBtn");
                }
            });
        }

        [Fact]
        public void Teacher_lists_only_own_running_classes()
        {
            App.Run(() =>
            {
                Open("teacher", "Teacher/ClassToolBtn");
                // A teacher's list starts on 已开课 with the status switch shown, and classes not run
                // by this teacher must not appear.
                Assert.Equal("已开课", UI.Text("ClassTool/title/TypeBtn/Text"));
                Assert.Contains("启航一班 <color='#70CD58'>- 上课中</color>", Rows());
                Assert.Contains("满分二班 <color='#70CD58'>- 上课中</color>", Rows());
                Assert.All(Rows(), r => Assert.Contains("- 上课中", r));
                Assert.DoesNotContain(Rows(), r => r.StartsWith("暑期十二班") || r.StartsWith("示范八〇一班"));
            });
        }

        [Fact]
        public void A_row_opens_the_class_detail()
        {
            App.Run(() =>
            {
                OpenDetail("orgadmin", "Adminteacher/ClassToolBtn", "示范");
                Assert.Equal("示范八〇一班", UI.Text(Detail + "ClassName"));
                Assert.Equal("<color='#70CD58'>上课中</color>", UI.Text(Detail + "State"));
                Assert.Equal("Lv.2", UI.Text(Detail + "Level"));
                Assert.Equal("上课时间: <color='#959595'>2025-09-01 至 2025-12-31</color>", UI.Text(Detail + "Time"));
                Assert.Equal("进度：33%", UI.Text(Detail + "JdText"));
                Assert.Equal("老师名称：朱老师", UI.Text(Detail + "Teachers/list/ClassDetailTeacherList[0]/Name"));
                Assert.Equal("老师名称：韩老师", UI.Text(Detail + "Teachers/list/ClassDetailTeacherList[1]/Name"));
                Assert.Equal("学生名称：小杰", UI.Text(Detail + "Students/list/ClassDetailStudentList[0]/Name"));
                Assert.Equal("性别：女  年龄：6岁", UI.Text(Detail + "Students/list/ClassDetailStudentList[1]/Message"));
                Assert.Equal("待点评数量：<color='#FE9C21'>1</color>", UI.Text(Detail + "WorkMessage/WorkNum"));
                Assert.True(UI.Has(Detail + "classMessageBtn"));
                // An org admin sees the detail read-only: no edit button, no study plan and
                // neither start nor end button.
                Assert.False(UI.Has("ClassDetail/EditBtn") || UI.Has(Detail + "Project") || UI.Has(Detail + "startClassBtn") || UI.Has(Detail + "endClassBtn"));
                UI.Click("ClassDetail/returnBtn");
                Assert.False(UI.Has("ClassDetail"));
            });
        }

        [Fact]
        public void Detail_offers_edit_plan_and_state_buttons_by_role_status_and_progress()
        {
            App.Run(() =>
            {
                OpenDetail("scheduler", "Layoutteacher/StartClassBtn", "示范");
                // For the scheduler a running class at 33% offers editing and the study plan, with
                // the next unit to unlock named on the button, but neither start nor end; the
                // ending test shows the end button on a class at 100%.
                Assert.True(UI.Has("ClassDetail/EditBtn") && UI.Has(Detail + "Project/SetProjectBtn") && UI.Has(Detail + "Project/ProjectList"));
                Assert.Equal("解锁单元 Unit2", UI.Text(Detail + "Project/unLockProjectNextBtn/Text"));
                Assert.False(UI.Has(Detail + "startClassBtn") || UI.Has(Detail + "endClassBtn"));
                UI.Click("ClassDetail/returnBtn");
                UI.Click("ClassTool/returnBtn");
                UI.Click("Main/Layoutteacher/EndClassBtn");
                Search("结业四");
                UI.Click("ClassTool/List/Content/0");
                // An ended class offers neither state button either.
                Assert.Equal("<color='#959595'>已结课</color>", UI.Text(Detail + "State"));
                Assert.False(UI.Has(Detail + "startClassBtn") || UI.Has(Detail + "endClassBtn"));
            });
        }

        [Fact]
        public void Starting_a_class_moves_it_from_the_not_started_to_the_running_list()
        {
            App.Run(() =>
            {
                OpenDetail("scheduler", "Layoutteacher/InItClassBtn", "新苗");
                Assert.Equal("<color='#F1551F'>未开课</color>", UI.Text(Detail + "State"));
                // Starting changes the state in place and hides the button; the not-started list
                // behind the detail, still filtered by 新苗, is then empty, so the list was
                // refreshed as well.
                UI.Click(Detail + "startClassBtn");
                Assert.Equal("<color='#70CD58'>上课中</color>", UI.Text(Detail + "State"));
                Assert.False(UI.Has(Detail + "startClassBtn"));
                Assert.Empty(Rows());
                UI.Click("ClassDetail/returnBtn");
                UI.Click("ClassTool/returnBtn");
                UI.Click("Main/Layoutteacher/StartClassBtn");
                Search("新苗");
                Assert.Equal(new[] { "新苗三班 <color='#70CD58'>- 上课中</color>" }, Rows());
            });
        }

        [Fact]
        public void Ending_a_class_at_full_progress_moves_it_to_the_ended_list()
        {
            App.Run(() =>
            {
                OpenDetail("scheduler", "Layoutteacher/ReadyEndClassBtn", "结课七");
                Assert.Equal("进度：100%", UI.Text(Detail + "JdText"));
                // Ending works like starting: the state turns to 已结课 in place and the ready-to-end
                // list behind the detail loses the class.
                UI.Click(Detail + "endClassBtn");
                Assert.Equal("<color='#959595'>已结课</color>", UI.Text(Detail + "State"));
                Assert.False(UI.Has(Detail + "endClassBtn"));
                Assert.Empty(Rows());
                UI.Click("ClassDetail/returnBtn");
                UI.Click("ClassTool/returnBtn");
                UI.Click("Main/Layoutteacher/EndClassBtn");
                Search("结课七");
                Assert.Equal(new[] { "结课七班 <color='#959595'>- 已结课</color>" }, Rows());
            });
        }

        [Fact]
        public void Class_notice_popup_shows_the_newest_notice_and_a_new_text_replaces_it()
        {
            App.Run(() =>
            {
                OpenDetail("scheduler", "Layoutteacher/StartClassBtn", "示范");
                UI.Click(Detail + "classMessageBtn");
                Assert.Equal("请带好课本和耳机。", UI.Text("PopupClassMesage/Panel/MesInput"));
                // A text typed and then cancelled with falseBtn is not kept, while trueBtn saves
                // it and closes the popup; saving an empty text shows a hint instead.
                UI.Type("PopupClassMesage/Panel/MesInput", "周六改到上午十点上课。");
                UI.Click("PopupClassMesage/Panel/falseBtn");
                UI.Click(Detail + "classMessageBtn");
                Assert.Equal("请带好课本和耳机。", UI.Text("PopupClassMesage/Panel/MesInput"));
                UI.Type("PopupClassMesage/Panel/MesInput", "周六改到上午十点上课。");
                UI.Click("PopupClassMesage/Panel/trueBtn");
                Assert.False(UI.Has("PopupClassMesage"));
                UI.Click(Detail + "classMessageBtn");
                Assert.Equal("周六改到上午十点上课。", UI.Text("PopupClassMesage/Panel/MesInput"));
                UI.Type("PopupClassMesage/Panel/MesInput", "");
                UI.Click("PopupClassMesage/Panel/trueBtn");
                Assert.Equal("通知内容不能为空", UI.Text("HintInfoPopUp/Panel/Text"));
            });
        }

        [Fact]
        public void Date_picker_selects_the_dragged_year_and_cancel_keeps_the_date()
        {
            App.Run(() =>
            {
                Open("scheduler", "Layoutteacher/InItClassBtn");
                UI.Click("ClassTool/title/AddClassBtn");
                // today is read once so every expected date in this test comes from the same
                // moment.
                var today = DateTime.Now;
                Assert.Equal(today.ToString("yyyy-MM-dd"), UI.Text(Edit + "startBtn/Text"));
                UI.Click(Edit + "startBtn");
                // A drag of 60 moves a wheel by one step: +60 on the year wheel is expected to
                // give one year later after ConfirmBtn.
                UI.Drag("ClassDetailEdit/TimeTool/Year", 0, 60);
                UI.Click("ClassDetailEdit/TimeTool/ConfirmBtn");
                Assert.Equal(today.AddYears(1).ToString("yyyy-MM-dd"), UI.Text(Edit + "startBtn/Text"));
                Assert.False(UI.Has("ClassDetailEdit/TimeTool"));
                UI.Click(Edit + "endBtn");
                // The day wheel is moved one step, but CancelBtn closes the picker, so the end
                // date stays today.
                UI.Drag("ClassDetailEdit/TimeTool/Day", 0, -60);
                UI.Click("ClassDetailEdit/TimeTool/CancelBtn");
                Assert.Equal(today.ToString("yyyy-MM-dd"), UI.Text(Edit + "endBtn/Text"));
            });
        }

        [Fact]
        public void Date_picker_moves_a_day_past_the_month_end_to_its_last_day()
        {
            App.Run(() =>
            {
                Open("scheduler", "Layoutteacher/InItClassBtn");
                UI.Click("ClassTool/title/AddClassBtn");
                UI.Click(Edit + "startBtn");
                // 2400 is 40 steps of 60, more than any month has days, so the day wheel ends on
                // the last day; the month drag then goes from the current month to February, e.g.
                // September gives (2 - 9) * 60 = -420, seven steps back.
                UI.Drag("ClassDetailEdit/TimeTool/Day", 0, 2400);
                UI.Drag("ClassDetailEdit/TimeTool/Month", 0, (2 - DateTime.Now.Month) * 60);
                UI.Click("ClassDetailEdit/TimeTool/ConfirmBtn");
                int year = DateTime.Now.Year;
                // The day is cut to February's last day of the current year, e.g. 29 in 2024 and
                // 28 in 2025.
                Assert.Equal(year + "-02-" + DateTime.DaysInMonth(year, 2), UI.Text(Edit + "startBtn/Text"));
            });
        }

        [Fact]
        public void Scheduler_creates_a_class_with_picked_teacher_and_student_and_its_study_plan()
        {
            App.Run(() =>
            {
                Open("scheduler", "Layoutteacher/InItClassBtn");
                UI.Click("ClassTool/title/AddClassBtn");
                UI.Type(Edit + "NameInput", "新建八〇三班");
                UI.Type(Edit + "LevelDropdown", "Lv.2 基础阶段");
                UI.Click(Edit + "endBtn");
                UI.Drag("ClassDetailEdit/TimeTool/Year", 0, 60);
                UI.Click("ClassDetailEdit/TimeTool/ConfirmBtn");
                // Picking the same teacher twice is refused with a hint; waiting for that hint to
                // go means the 已添加此学生 text read below can only come from the second student pick.
                Pick(true, "张老师");
                Pick(true, "张老师");
                Assert.Equal("已添加此老师", UI.Text("HintInfoPopUp/Panel/Text"));
                UI.WaitGone("HintInfoPopUp");
                Pick(false, "小东");
                Pick(false, "小东");
                Assert.Equal("已添加此学生", UI.Text("HintInfoPopUp/Panel/Text"));
                UI.WaitGone("HintInfoPopUp");
                Assert.Equal("老师名称：张老师", UI.Text(Edit + "Teachers/list/ClassDetailTeacherList/Name"));
                Assert.Equal("学生名称：小东", UI.Text(Edit + "Students/list/ClassDetailStudentList/Name"));
                UI.Click("ClassDetailEdit/InputBtn");
                Assert.Equal("是否创建班级", UI.Text("PopupChoose/Panel/Text"));
                // Confirming creates the class and closes the edit screen, leaving the not-started
                // list where the search finds the new row.
                UI.Click("PopupChoose/Panel/trueBtn");
                Assert.Equal("创建成功", UI.Text("HintInfoPopUp/Panel/Text"));
                Assert.False(UI.Has("ClassDetailEdit"));
                Search("新建八〇三");
                Assert.Equal(new[] { "新建八〇三班 <color='#F1551F'>- 未开课</color>" }, Rows());
                UI.Click("ClassTool/List/Content/0");
                Assert.Equal("Lv.2", UI.Text(Detail + "Level"));
                // The start date is today and the end date a year later, from the year drag on the
                // end picker above.
                Assert.Equal("上课时间: <color='#959595'>" + DateTime.Now.ToString("yyyy-MM-dd") + " 至 " + DateTime.Now.AddYears(1).ToString("yyyy-MM-dd") + "</color>", UI.Text(Detail + "Time"));
                // The new class's plan must hold exactly the read numbers of all units of level 2
                // in the course data, compared without regard to order; the class was given Lv.2
                // above.
                var plan = EngineHost.Find("ClassDetail").GetComponent<ClassDetailModel>().classPlan.rows.SelectMany(u => u.studyPlanList).Select(p => p.taskReadNumber);
                var level = UserData.Instance.courseData.First(l => l.readLevel == 2).unitList.SelectMany(u => u.readInfoList).Select(r => r.readNumber);
                Assert.Equal(level.OrderBy(n => n), plan.OrderBy(n => n));
            });
        }

        [Fact]
        public void Saving_without_name_teacher_or_student_says_the_form_is_incomplete()
        {
            App.Run(() =>
            {
                Open("scheduler", "Layoutteacher/InItClassBtn");
                UI.Click("ClassTool/title/AddClassBtn");
                UI.Type(Edit + "NameInput", "缺人班");
                Pick(true, "张老师");
                // A name and a teacher without a student is refused: the hint appears and the
                // confirm popup never opens.
                UI.Click("ClassDetailEdit/InputBtn");
                Assert.Equal("信息填写不全", UI.Text("HintInfoPopUp/Panel/Text"));
                Assert.False(UI.Has("PopupChoose"));
            });
        }

        [Fact]
        public void Another_level_drops_the_picked_students_and_the_picker_offers_that_level()
        {
            App.Run(() =>
            {
                Open("scheduler", "Layoutteacher/InItClassBtn");
                UI.Click("ClassTool/title/AddClassBtn");
                // 明明 is picked before any level is chosen; switching to Lv.2 empties the students,
                // and the picker then lists level 2 students such as 小东 but not 明明.
                Pick(false, "明明");
                Assert.True(UI.Has(Edit + "Students/list/ClassDetailStudentList"));
                UI.Type(Edit + "LevelDropdown", "Lv.2 基础阶段");
                Assert.False(UI.Has(Edit + "Students/list/ClassDetailStudentList"));
                UI.Click(Edit + "Students/AddStudentBtn");
                var names = PickerNames("StudentsTool");
                Assert.Contains("小东", names);
                Assert.DoesNotContain("明明", names);
            });
        }

        [Fact]
        public void Editing_a_class_changes_name_dates_teachers_and_students_in_the_detail()
        {
            App.Run(() =>
            {
                OpenDetail("scheduler", "Layoutteacher/InItClassBtn", "编辑五");
                UI.Click("ClassDetail/EditBtn");
                // Editing loads the stored dates and hides the level dropdown.
                Assert.Equal("2025-05-01", UI.Text(Edit + "startBtn/Text"));
                Assert.False(UI.Has(Edit + "LevelDropdown"));
                UI.Type(Edit + "NameInput", "编辑五班(改)");
                UI.Click(Edit + "startBtn");
                UI.Drag("ClassDetailEdit/TimeTool/Year", 0, 60);
                UI.Click("ClassDetailEdit/TimeTool/ConfirmBtn");
                Pick(true, "张老师");
                // Removing teacher row 0 after the pick leaves only 张老师, and removing student row
                // 1 before adding 小雪 leaves 小梅 then 小雪, so picks are added after the rows already
                // there.
                UI.Click(Edit + "Teachers/list/ClassDetailTeacherList[0]/removeBtn");
                UI.Click(Edit + "Students/list/ClassDetailStudentList[1]/removeBtn");
                Pick(false, "小雪");
                UI.Click("ClassDetailEdit/InputBtn");
                Assert.Equal("是否修改班级信息", UI.Text("PopupChoose/Panel/Text"));
                UI.Click("PopupChoose/Panel/trueBtn");
                Assert.False(UI.Has("ClassDetailEdit"));
                Assert.Equal("编辑五班(改)", UI.Text(Detail + "ClassName"));
                // The year drag changes only the start date: its year becomes the current one with
                // month and day kept, while the end date stays as stored.
                Assert.Equal("上课时间: <color='#959595'>" + DateTime.Now.Year + "-05-01 至 2025-08-31</color>", UI.Text(Detail + "Time"));
                Assert.Equal("老师名称：张老师", UI.Text(Detail + "Teachers/list/ClassDetailTeacherList/Name"));
                Assert.Equal("学生名称：小梅", UI.Text(Detail + "Students/list/ClassDetailStudentList[0]/Name"));
                Assert.Equal("学生名称：小雪", UI.Text(Detail + "Students/list/ClassDetailStudentList[1]/Name"));
            });
        }

        [Fact]
        public void Student_rows_drawn_again_while_their_avatars_download_keep_to_the_new_rows()
        {
            App.Run(() =>
            {
                Open("teacher", "Teacher/ClassToolBtn");
                Search("启航");
                // The detail is opened with EngineHost.Click, and the test waits, with 10 as the
                // WaitUntil limit, for the fourth student row, so all rows are drawn before the
                // model is cut down.
                EngineHost.Click("ClassTool/List/Content/0");
                Assert.True(EngineHost.WaitUntil(() => UI.Has(Detail + "Students/list/ClassDetailStudentList[3]"), 10));
                var model = EngineHost.Find("ClassDetail").GetComponent<ClassDetailModel>();
                // Cutting rowsStudents to its first entry and settling redraws the student rows:
                // row 1 must be gone, and the s1.png avatar is expected on the one row left rather
                // than on a dropped one.
                model.rowsStudents = model.rowsStudents.Take(1).ToList();
                EngineHost.Settle();
                Assert.False(UI.Has(Detail + "Students/list/ClassDetailStudentList[1]"));
                UI.WaitFor("ClassDetailStudentList <s1.png");
            });
        }

        static void Open(string user, string button)
        {
            // Every account in these tests logs in with 123456; button paths are given relative to
            // Main.
            UI.Login(user, "123456");
            UI.Click("Main/" + button);
        }

        static void OpenDetail(string user, string button, string search)
        {
            // Relies on the search leaving the wanted class as the first row.
            Open(user, button);
            Search(search);
            UI.Click("ClassTool/List/Content/0");
        }

        static void Search(string text)
        {
            // The click on searchBtn is what applies the typed text here; a status choice also
            // picks it up, as the status test shows.
            UI.Type("ClassTool/SearchInput", text);
            UI.Click("ClassTool/searchBtn");
        }

        /// <summary>Opens the teacher or student picker from the edit screen, searches the name and picks the first row.</summary>
        static void Pick(bool teacher, string name)
        {
            string tool = teacher ? "TeacherTool" : "StudentsTool";
            UI.Click(Edit + (teacher ? "Teachers/AddTeacherBtn" : "Students/AddStudentBtn"));
            Assert.Equal(4, EngineHost.Find(tool).GetComponent<Canvas>().sortingOrder);
            // The input is reached through the picker's model field and its path rebuilt by
            // PathOf, since UI.Type takes a path.
            var input = teacher ? EngineHost.Find(tool).GetComponent<TeacherToolModel>().searchInputField : EngineHost.Find(tool).GetComponent<StudentsToolModel>().searchInputField;
            UI.Type(PathOf(input.transform), name);
            UI.Click(PathTo(tool, "searchBtn"));
            // The search must put the named person first, as row 0 is the one picked; picking
            // closes the picker.
            Assert.Equal(name, UI.Text(PathTo(tool, "0") + "/User/Name"));
            UI.Click(PathTo(tool, "0"));
            Assert.False(UI.Has(tool));
        }

        static List<string> PickerNames(string tool)
        {
            // The parent of the first row is taken as the content, so every active sibling row is
            // read, in child order.
            var content = EngineHost.Find(PathTo(tool, "0")).transform.parent;
            return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i)).Where(t => t.gameObject.activeSelf)
                .Select(t => t.Find("User/Name").GetComponent<Text>().text).ToList();
        }

        /// <summary>
        /// Joins names from the root down, e.g. root A with child B gives "A/B"; siblings with the
        /// same name give the same path.
        /// </summary>
        static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

        /// <summary>The path of the first active object of that name under the open screen.</summary>
        static string PathTo(string root, string name)
        {
            var queue = new Queue<Transform>(new[] { EngineHost.Find(root).transform });
            while (queue.Count > 0)
            {
                var t = queue.Dequeue();
                if (t.name == name) return PathOf(t);
                for (int i = 0; i < t.childCount; i++)
                    if (t.GetChild(i).gameObject.activeSelf) queue.Enqueue(t.GetChild(i));
            }
            throw new Exception("no " + name + " in " + root + ":\n" + UI.Screen);
        }

        /// <summary>
        /// The list content's height, which grows as pages are added.
        /// </summary>
        static float Height() { return EngineHost.Find("ClassTool/List/Content").GetComponent<RectTransform>().sizeDelta.y; }

        /// <summary>
        /// Only active rows count, read in child order from each row's NameAndType text; an empty
        /// list gives an empty result.
        /// </summary>
        static List<string> Rows()
        {
            var content = EngineHost.Find("ClassTool/List/Content").transform;
            return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i)).Where(t => t.gameObject.activeSelf)
                .Select(t => t.Find("NameAndType").GetComponent<Text>().text).ToList();
        }
    }
}
