// Admin: the organisation list, detail and switches, and the refund applications (list, approve, reject).
using System.IO;
using System.Net;
using System.Text;
using LitJson;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FirmRefundTests
    {
        /// <summary>
        /// Organisation rows, indexed with [n].
        /// </summary>
        const string Firms = "FirmTool/List/Viewport/Content/FirmToolList";

        /// <summary>
        /// The two switches in an organisation's detail decide whether that organisation's teachers
        /// see the comment and report buttons on their main screen. The test checks the teacher's
        /// main screen before and after the admin turns both on.
        /// </summary>
        [Fact]
        public void Organisation_list_opens_a_detail_whose_switches_reach_a_teachers_main()
        {
            App.Run(() =>
            {
                UI.Login("teacher3", "123456");
                Assert.False(UI.Has("Main/Teacher/CommentBtn") || UI.Has("Main/Teacher/ReportBtn"));
                UI.Click("Main/ExitBtn");
                UI.Login("admin", "123456");
                UI.Click("Main/Admin/FirmToolBtn");
                Assert.Equal("星光英语(总部)", UI.Text(Firms + "[0]/icon/Text"));
                Assert.Equal("晨曦外语学堂", UI.Text(Firms + "[2]/icon/Text"));
                UI.WaitFor("icon <org_3.png 96x96>");
                UI.Click(Firms + "[2]");
                Assert.Equal("晨曦外语学堂", UI.Text("FirmDetail/Name"));
                Assert.Contains("020-55550003", UI.Text("FirmDetail/Phone"));
                Assert.Contains("黄老师", UI.Text("FirmDetail/User"));
                Assert.Equal("教师：1人", UI.Text("FirmDetail/TeacherNum"));
                Assert.Equal("学生：2人", UI.Text("FirmDetail/StudentNum"));
                UI.WaitFor("FirmImg <org_3.png 96x96>");
                // Both switches start off.
                Assert.True(UI.Has("FirmDetail/LimitComment/btn/off") && UI.Has("FirmDetail/LimitReport/btn/off"));
                UI.Click("FirmDetail/LimitComment");
                // Each switch saves on click and confirms with "修改成功".
                Assert.Equal("修改成功", UI.Text("HintInfoPopUp/Panel/Text"));
                UI.Click("FirmDetail/LimitReport");
                Assert.True(UI.Has("FirmDetail/LimitComment/btn/on") && UI.Has("FirmDetail/LimitReport/btn/on"));
                UI.Click("FirmDetail/returnBtn");
                UI.Click("FirmTool/returnBtn");
                UI.Click("Main/ExitBtn");
                UI.Login("teacher3", "123456");
                // After logging out and back in, the teacher's main screen has both buttons.
                Assert.True(UI.Has("Main/Teacher/CommentBtn") && UI.Has("Main/Teacher/ReportBtn"));
            });
        }

        [Fact]
        public void Refunds_are_approved_or_rejected_after_the_confirm_popup_and_leave_the_list()
        {
            App.Run(() =>
            {
                OpenRefunds();
                // Rows are found through the model by student phone and stage text, so each later
                // lookup resolves to the current index.
                string row = Row("13800000016", "阶段：3申请退单");
                Assert.Equal("彩虹阅读中心", UI.Text(row + "/icon/Text"));
                Assert.Equal("小静(13800000016)", UI.Text(row + "/user/Name"));
                UI.WaitFor("icon <org_2.png 96x96>");
                // The downloaded icon is also written under Data/FirmImg in the persistent data
                // path.
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Data", "FirmImg", "org_2.png")));
                UI.Click(row + "/trueBtn");
                Assert.Equal("是否同意退款", UI.Text("PopupChoose/Panel/Text"));
                UI.Click("PopupChoose/Panel/falseBtn");
                Assert.False(UI.Has("PopupChoose"));
                // Cancelling the popup leaves the same row at the same index.
                Assert.Equal(row, Row("13800000016", "阶段：3申请退单"));
                // Before approval the server holds unlock status 2 for that level.
                Assert.Equal(2, Unlock(3000000016, 2, 3));
                UI.Click(row + "/trueBtn");
                UI.Click("PopupChoose/Panel/trueBtn");
                Assert.Equal("订单已同意退款", UI.Text("HintInfoPopUp/Panel/Text"));
                Assert.Null(Row("13800000016", "阶段：3申请退单"));
                // Approving removes the unlock, so Unlock falls back to 0.
                Assert.Equal(0, Unlock(3000000016, 2, 3));

                row = Row("13800000016", "阶段：2申请退单");
                UI.Click(row + "/falseBtn");
                Assert.Equal("是否驳回此订单", UI.Text("PopupChoose/Panel/Text"));
                // Clicking the popup background dismisses it like cancelling, and the row stays.
                UI.Click("PopupChoose/bg");
                Assert.Equal(row, Row("13800000016", "阶段：2申请退单"));
                UI.Click(row + "/falseBtn");
                UI.Click("PopupChoose/Panel/trueBtn");
                Assert.Equal("订单已拒绝退款", UI.Text("HintInfoPopUp/Panel/Text"));
                Assert.Null(Row("13800000016", "阶段：2申请退单"));
                // Rejecting leaves the unlock for level 2 at status 1.
                Assert.Equal(1, Unlock(3000000016, 2, 2));
            });
        }

        [Fact]
        public void Return_buttons_go_from_detail_to_list_and_from_the_lists_to_main()
        {
            App.Run(() =>
            {
                UI.Login("admin", "123456");
                UI.Click("Main/Admin/FirmToolBtn");
                // Opening the organisation list hides the main screen.
                Assert.False(UI.Has("Main"));
                UI.Click(Firms + "[0]");
                UI.Click("FirmDetail/returnBtn");
                // Returning from a detail keeps the list, with its fifth row still present.
                Assert.True(!UI.Has("FirmDetail") && UI.Has(Firms + "[4]"));
                UI.Click("FirmTool/returnBtn");
                Assert.True(!UI.Has("FirmTool") && UI.Has("Main/Admin/OrderToolBtn"));
                UI.Click("Main/Admin/OrderToolBtn");
                UI.Click("Chargeback/returnBtn");
                Assert.True(!UI.Has("Chargeback") && UI.Has("Main/Admin/FirmToolBtn"));
            });
        }

        [Fact]
        public void Refunds_come_ten_a_page_more_past_the_end_until_a_short_page_and_reload_on_pull_down()
        {
            App.Run(() =>
            {
                OpenRefunds();
                var model = EngineHost.Find("Chargeback").GetComponent<ChargebackModel>();
                var content = EngineHost.Find("Chargeback/List/Viewport/Content").GetComponent<RectTransform>();
                Assert.Equal(10, model.rows.Count);
                // Each refund row is 380 tall plus 60, so ten rows give 3860.
                Assert.Equal(10 * 380 + 60, content.sizeDelta.y);
                UI.Drag("Chargeback/List", 0, 3000);
                int all = model.rows.Count;
                // A drag past the end adds a second page. A count from 11 to 19 means that page
                // was short.
                Assert.InRange(all, 11, 19);
                Assert.Equal(all * 380 + 60, content.sizeDelta.y);
                Assert.True(UI.Has("Chargeback/List/Viewport/Content/10/trueBtn"));
                UI.Drag("Chargeback/List", 0, 3000);
                // After a short page, dragging past the end again loads nothing more.
                Assert.Equal(all, model.rows.Count);
                // content.localPosition.y is how far the list is scrolled. Dragging by its
                // negative minus 200 pulls 200 past the top, which reloads the first ten rows.
                UI.Drag("Chargeback/List", 0, -content.localPosition.y - 200);
                Assert.Equal(10, model.rows.Count);
                Assert.True(UI.Has("Chargeback/List/Viewport/Content/0/trueBtn"));
            });
        }

        [Fact]
        public void Handling_a_refund_another_admin_handled_shows_the_refusal_and_keeps_that_outcome()
        {
            App.Run(() =>
            {
                OpenRefunds();
                string row = Row("13800000015", "阶段：3申请退单");
                // Updates application 13 directly on the server, standing for another admin
                // handling it first.
                Api("base/organizationorder/updateOrderApplyStatus", "{\"id\":13,\"status\":2}");
                UI.Click(row + "/trueBtn");
                UI.Click("PopupChoose/Panel/trueBtn");
                // Approving in the app is refused with "该申请已处理".
                Assert.Equal("该申请已处理", UI.Text("HintInfoPopUp/Panel/Text"));
                // The unlock stays at status 1, the same value a rejection gave in the earlier
                // test, so the app's approval did not override it.
                Assert.Equal(1, Unlock(3000000015, 2, 3));
            });
        }

        static void OpenRefunds()
        {
            UI.Login("admin", "123456");
            UI.Click("Main/Admin/OrderToolBtn");
        }

        /// <summary>The shown row of the pending application of that student and stage, or null.</summary>
        static string Row(string phone, string stage)
        {
            // The index comes from the model's rows and doubles as the child name in the list.
            // shopName holds the stage text here.
            int i = EngineHost.Find("Chargeback").GetComponent<ChargebackModel>().rows.FindIndex(r => r.studentBasic.userPhone == phone && r.shopName == stage);
            return i < 0 ? null : "Chargeback/List/Viewport/Content/" + i;
        }

        /// <summary>The status of the student's unlock of that level in the organisation (0: none), as the server keeps it.</summary>
        static int Unlock(long student, int org, int level)
        {
            var data = JsonMapper.ToObject<StudentFirmData>(Api("base/user/selectStudentDetailInfo?organizationId=" + org + "&studentId=" + student)).data;
            // A missing unlock list or level gives 0.
            var unlock = data.unlockCourseList?.Find(u => u.unlockLevel == level);
            return unlock == null ? 0 : unlock.status;
        }

        static string Api(string path, string json = null)
        {
            // Sends a raw request with the app's current token, bypassing the app's screens.
            var web = new WebClient { Encoding = Encoding.UTF8 };
            web.Headers["Authorization"] = Global.token;
            string url = "http://api.example:8091/prod-api/" + path;
            // Without a body this is a GET. With a body, UploadString sends a POST with a JSON
            // content type.
            if (json == null) return web.DownloadString(url);
            web.Headers["Content-Type"] = "application/json";
            return web.UploadString(url, json);
        }
    }
}
