// Study plans: the unit lock list, unlocking the next unit from the class detail, the plan editor with its
// add popup and the delete confirmation. Classes 6, 901, 902 and 903 serve these tests (SEED.md).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test boots a fresh app, signs in as scheduler and finds a class through the search box.
    /// It then drives that class's plan in the class detail, the unit list or the plan editor.
    /// </summary>
    public class PlanTests
    {
        /// <summary>
        /// Path prefixes for the class detail's list and for the add popup; both end with a slash
        /// so child names can be appended.
        /// </summary>
        const string Detail = "ClassDetail/List/list/", Popup = "PopupClassAddProject/Popup/";

        [Fact]
        public void Project_list_shows_each_unit_with_its_readings_and_a_switch_flips_its_lock_and_the_progress()
        {
            // Progress counts open units out of three. Switching unit2 on gives 2 of 3, 67%, and
            // switching unit1 off leaves 1 of 3, 33%. Each time the unlock button names the first
            // unit still locked: Unit3, then Unit1.
            App.Run(() =>
            {
                OpenDetail("StartClassBtn", "计划六");
                UI.Click(Detail + "Project/ProjectList");
                Assert.Equal(new[] { "unit1 on Book21 Song21", "unit2 off Book22 Song22", "unit3 off Book23 Song23" }, Units("ClassProject"));
                UI.Click(Unit("ClassProject", 1) + "openBtn");
                Assert.Equal("unit2 on Book22 Song22", Units("ClassProject")[1]);
                Assert.Equal("进度：67%", UI.Text(Detail + "JdText"));
                Assert.Equal("解锁单元 Unit3", UI.Text(Detail + "Project/unLockProjectNextBtn/Text"));
                UI.Click(Unit("ClassProject", 0) + "openBtn");
                Assert.Equal("unit1 off Book21 Song21", Units("ClassProject")[0]);
                Assert.Equal("进度：33%", UI.Text(Detail + "JdText"));
                Assert.Equal("解锁单元 Unit1", UI.Text(Detail + "Project/unLockProjectNextBtn/Text"));
            });
        }

        [Fact]
        public void Unlock_next_opens_the_first_locked_unit_per_press_and_only_its_readings_become_homework()
        {
            // The first press unlocks Unit1, the first locked unit, which moves progress to 67%
            // and the label to Unit3. The second press reaches 100% and removes the button.
            // Homework gains only the unlocked unit's readings: R211 and R212, then R231.
            App.Run(() =>
            {
                OpenDetail("StartClassBtn", "连解");
                Assert.Equal("解锁单元 Unit1", UI.Text(Detail + "Project/unLockProjectNextBtn/Text"));
                Assert.Equal(new[] { "R221" }, Homework());
                UI.Click(Detail + "Project/unLockProjectNextBtn");
                Assert.Equal("解锁成功", UI.Text("HintInfoPopUp/Panel/Text"));
                Assert.Equal("进度：67%", UI.Text(Detail + "JdText"));
                Assert.Equal("解锁单元 Unit3", UI.Text(Detail + "Project/unLockProjectNextBtn/Text"));
                Assert.Equal(new[] { "R221", "R211", "R212" }, Homework());
                UI.Click(Detail + "Project/unLockProjectNextBtn");
                Assert.Equal("进度：100%", UI.Text(Detail + "JdText"));
                Assert.False(UI.Has(Detail + "Project/unLockProjectNextBtn"));
                Assert.Equal(new[] { "R221", "R211", "R212", "R231" }, Homework());
                UI.Click(Detail + "Project/ProjectList");
                // After both unlocks every unit shows on; the trailing * marks the text item added
                // to unit1.
                Assert.Equal(new[] { "unit1 on Book21 Song21 朗读课文三遍*", "unit2 on Book22", "unit3 on Book23" }, Units("ClassProject"));
            });
        }

        [Fact]
        public void Plan_editor_adds_a_reading_and_a_text_item_and_removes_an_item_only_after_confirming()
        {
            App.Run(() =>
            {
                OpenEditor();
                const string E = "ClassProjectEdit/List/Content/";
                // The editor header shows the level, the unit count and every course of the level,
                // joined with commas.
                Assert.Equal(new[] { "Lv.2", "3节", "Book21,Song21,Book22,Song22,Book23,Song23" }, new[] { UI.Text(E + "Level"), UI.Text(E + "UnitNum"), UI.Text(E + "Courses") });
                Assert.Equal("unit1 Book21", Units("ClassProjectEdit")[0]);
                UI.Click(Unit("ClassProjectEdit", 0) + "List/addBtn");
                // Unit1 already plans Book21, so the popup offers only Song21.
                Assert.Equal(new[] { "Song21" }, Options());
                UI.Click(Popup + "list/0");
                UI.Click(Popup + "trueBtn");
                Assert.Equal("添加成功", UI.Text("HintInfoPopUp/Panel/Text"));
                // Waiting for the hint to close keeps the next HintInfoPopUp read from seeing the
                // previous message.
                UI.WaitGone("HintInfoPopUp");
                UI.Click(Unit("ClassProjectEdit", 2) + "List/addBtn");
                // Picking the custom row and typing text adds a text item, which Units marks with
                // *.
                UI.Click(Popup + "list/ToggleInputField");
                UI.Type(Popup + "list/ToggleInputField/InputField", "背诵课文");
                UI.Click(Popup + "trueBtn");
                Assert.Equal("unit1 Book21 Song21", Units("ClassProjectEdit")[0]);
                Assert.EndsWith("背诵课文*", Units("ClassProjectEdit")[2]);
                Assert.Equal(new[] { "R211", "R212" }, Homework());
                UI.WaitGone("HintInfoPopUp");
                // The first remove only asks. falseBtn leaves the row unchanged; trueBtn removes
                // Book21, and homework drops to R212.
                UI.Click(Unit("ClassProjectEdit", 0) + "List/ProjectCourse[0]/removeBtn");
                Assert.Equal("是否删除当前课程计划", UI.Text("PopupChoose/Panel/Text"));
                UI.Click("PopupChoose/Panel/falseBtn");
                Assert.Equal("unit1 Book21 Song21", Units("ClassProjectEdit")[0]);
                UI.Click(Unit("ClassProjectEdit", 0) + "List/ProjectCourse[0]/removeBtn");
                UI.Click("PopupChoose/Panel/trueBtn");
                Assert.Equal("删除成功", UI.Text("HintInfoPopUp/Panel/Text"));
                Assert.Equal("unit1 Song21", Units("ClassProjectEdit")[0]);
                Assert.Equal(new[] { "R212" }, Homework());
            });
        }

        [Fact]
        public void Add_popup_offers_the_unit_readings_not_yet_planned_keeps_one_choice_and_adds_nothing_without_one()
        {
            // Unit2 already plans both its readings, so Options is empty. Confirming with the
            // custom row chosen but no text shows a hint and closes the popup.
            App.Run(() =>
            {
                OpenEditor();
                UI.Click(Unit("ClassProjectEdit", 1) + "List/addBtn");
                Assert.Empty(Options());
                UI.Click(Popup + "list/ToggleInputField");
                UI.Click(Popup + "trueBtn");
                Assert.Equal("请填写自定义内容", UI.Text("HintInfoPopUp/Panel/Text"));
                Assert.False(UI.Has("PopupClassAddProject"));
                UI.Click(Unit("ClassProjectEdit", 2) + "List/addBtn");
                // The popup keeps one choice: option 0 then custom leaves only custom, and option
                // 1 then leaves "1". Cancel, confirm with nothing chosen, and a click on the
                // background each close the popup without adding anything.
                Assert.Equal(new[] { "Book23", "Song23" }, Options());
                UI.Click(Popup + "list/0");
                UI.Click(Popup + "list/ToggleInputField");
                Assert.Equal("custom", Chosen());
                UI.Click(Popup + "list/1");
                Assert.Equal("1", Chosen());
                UI.Click(Popup + "falseBtn");
                UI.Click(Unit("ClassProjectEdit", 2) + "List/addBtn");
                UI.Click(Popup + "trueBtn");
                Assert.False(UI.Has("PopupClassAddProject"));
                UI.Click(Unit("ClassProjectEdit", 2) + "List/addBtn");
                UI.Click(Popup + "list/0");
                UI.Click("PopupClassAddProject/bg");
                Assert.False(UI.Has("PopupClassAddProject"));
                Assert.Equal("unit2 Book22 Song22", Units("ClassProjectEdit")[1]);
                Assert.DoesNotContain("Book23", Units("ClassProjectEdit")[2]);
            });
        }

        [Fact]
        public void Items_wrap_four_to_a_line_and_the_add_button_takes_the_next_free_slot()
        {
            App.Run(() =>
            {
                OpenDetail("InItClassBtn", "四格");
                UI.Click(Detail + "Project/ProjectList");
                string u = Unit("ClassProject", 0);
                Assert.Equal(new Vector3(450, 0, 0), Pos(u + "List/ProjectCourse[3]"));
                Assert.Equal(new Vector3(0, -60, 0), Pos(u + "List/ProjectCourse[4]"));
                Assert.Equal(-330, Pos(Unit("ClassProject", 1)).y);
                UI.Click("ClassProject/returnBtn");
                UI.Click(Detail + "Project/SetProjectBtn");
                u = Unit("ClassProjectEdit", 0);
                Assert.Equal(new Vector3(0, -80, 0), Pos(u + "List/ProjectCourse[4]"));
                Assert.Equal(new Vector3(218, -108, 0), Pos(u + "List/addBtn"));
                Assert.Equal(new Vector3(68, -108, 0), Pos(Unit("ClassProjectEdit", 1) + "List/addBtn"));
                Assert.Equal(-720, Pos(Unit("ClassProjectEdit", 1)).y);
            });
        }

        [Fact]
        public void Plan_editor_of_a_level_without_courses_opens_with_no_course_names()
        {
            // Level 5 has no courses, so the Courses text is the empty string.
            App.Run(() =>
            {
                OpenDetail("InItClassBtn", "五级");
                UI.Click(Detail + "Project/SetProjectBtn");
                Assert.Equal("Lv.5", UI.Text("ClassProjectEdit/List/Content/Level"));
                Assert.Equal("", UI.Text("ClassProjectEdit/List/Content/Courses"));
            });
        }

        /// <summary>
        /// stage chooses the scheduler's menu button; the search text narrows the list to one
        /// seeded class, and the first result row is opened.
        /// </summary>
        static void OpenDetail(string stage, string search)
        {
            UI.Login("scheduler", "123456");
            UI.Click("Main/Layoutteacher/" + stage);
            UI.Type("ClassTool/SearchInput", search);
            UI.Click("ClassTool/searchBtn");
            UI.Click("ClassTool/List/Content/0");
        }

        static void OpenEditor()
        {
            OpenDetail("StartClassBtn", "编排");
            UI.Click(Detail + "Project/SetProjectBtn");
        }

        /// <summary>
        /// The path ends with a slash so callers can append children; Pos trims it.
        /// </summary>
        static string Unit(string screen, int i) { return screen + "/List/Content/ProjectUnit[" + i + "]/"; }

        static Vector3 Pos(string path) { return EngineHost.Find(path.TrimEnd('/')).transform.localPosition; }

        /// <summary>
        /// Counts children that are active themselves (activeSelf, not activeInHierarchy), in
        /// sibling order; a null name accepts every child.
        /// </summary>
        static IEnumerable<Transform> Active(Transform t, string name)
        {
            return Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.gameObject.activeSelf && (name == null || c.name == name));
        }

        /// <summary>
        /// Transform.Find gives null for a missing child, so this throws rather than returning
        /// false.
        /// </summary>
        static bool On(Transform t, string path) { return t.Find(path).gameObject.activeSelf; }

        static string Label(Transform t) { return t.Find("Text").GetComponent<UnityEngine.UI.Text>().text; }

        /// <summary>Each unit row as "unitN [on|off] item item*" (* marks a text item; on/off only where the switch shows).</summary>
        static List<string> Units(string screen)
        {
            // Worked example for "unit2 off Book22 Song22": the unit label, then " on" or " off"
            // from the on child when openBtn is shown, then each active item's label with * when
            // its type child is active.
            return Active(EngineHost.Find(screen + "/List/Content").transform, "ProjectUnit").Select(u => string.Join(" ",
                new[] { Label(u) + (On(u, "openBtn") ? (On(u, "openBtn/on") ? " on" : " off") : "") }
                .Concat(Active(u.Find("List"), "ProjectCourse").Select(c => Label(c) + (On(c, "type") ? "*" : ""))))).ToList();
        }

        static List<string> Options()
        {
            // Labels of the popup's active option rows in order, excluding the custom row.
            return Active(EngineHost.Find(Popup + "list").transform, null).Where(t => t.name != "ToggleInputField")
                .Select(t => t.Find("Label").GetComponent<UnityEngine.UI.Text>().text).ToList();
        }

        /// <summary>The marked choice of the add popup: an option's name, "custom", or "" (several marks join with ",").</summary>
        static string Chosen()
        {
            // A row counts as marked when its type child is active. The custom row gives "custom"
            // and the others give their object name, such as "1"; with no mark the result is "".
            return string.Join(",", Active(EngineHost.Find(Popup + "list").transform, null).Where(t => On(t, "type"))
                .Select(t => t.name == "ToggleInputField" ? "custom" : t.name));
        }

        /// <summary>The class's homework (reading numbers) as the detail's last ClassDetail answer gave it.</summary>
        static string[] Homework()
        {
            // Reads the private field classWorkListData by reflection and keeps each entry's
            // taskReadNumber in list order.
            var field = typeof(ClassDetailController).GetField("classWorkListData", BindingFlags.NonPublic | BindingFlags.Instance);
            return ((List<ClassWorkList.WorkListData>)field.GetValue(EngineHost.Find("ClassDetail").GetComponent<ClassDetailController>())).Select(w => w.taskReadNumber).ToArray();
        }
    }
}
