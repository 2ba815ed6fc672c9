// Reported works: the teacher's review list and screen (clear, block with a reason), the admin's
// sealed records and the account block. Reports 1-3 serve the review jobs, 23 the account block.
using System.IO;
using AssemblyCSharp.Assets.Tool;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test signs in as teacher or admin, opens the report list, and drives the review screen
    /// by its paths.
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// List is the scrolling content of reported works; Reasons prefixes the reason popup's
        /// controls.
        /// </summary>
        const string List = "ReportWorks/List/Viewport/Content", Reasons = "ReportDetail/ReportTypeList/Image/";

        [Fact]
        public void Teacher_lists_reports_ten_a_page_and_one_shows_its_sentences_recordings_and_author()
        {
            App.Run(() =>
            {
                SignInTo("teacher", "Main/Teacher/ReportBtn");
                // Worked number: ten rows of 150 plus 60 gives 1560, the height of a single loaded
                // page.
                Assert.Equal(10 * 150 + 60, Height(List));
                // Rows are found by their shown id text rather than by index, so list order does
                // not matter.
                UI.Click(Row(List, "id/Text", "NO:204"));
                Assert.Equal("审核中-NO:204", UI.Text("ReportDetail/Title/Text"));
                UI.WaitFor("Bear, bear, where are you?");
                Assert.False(UI.Has("ReportDetail/conductUser"));
                Assert.Equal("小梅", UI.Text("ReportDetail/Message/UserName"));
                Assert.Equal("9岁", UI.Text("ReportDetail/Message/UserAge"));
                UI.WaitFor("UserImg <s12.png 96x96>");
                string card = "ReportDetail/List/Viewport/Content/CommentDetailListBtn[1]";
                Assert.True(UI.Has("ReportDetail/List/Viewport/Content/CommentDetailListBtn[2]"));
                Assert.Contains("熊, 熊, 你在哪里？", UI.Text(card + "/content/user/text/Text"));
                Assert.Contains("Bear, bear, where are you?", UI.Text(card + "/content/user/text/Text"));
                Assert.Equal("00分01秒", UI.Text(card + "/content/user/sound/time"));
                // The cached recording must not begin with 'R'. A plain WAV file starts with RIFF,
                // so this shows the copy on disk is not stored as plain WAV.
                Assert.NotEqual((byte)'R', File.ReadAllBytes(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserWorksAudio()) + "w204_2.wav")[0]);
                string first = "ReportDetail/List/Viewport/Content/CommentDetailListBtn[0]/content/user/sound";
                var sound = EngineHost.Find(card + "/content/user/sound").GetComponent<AudioSource>();
                var other = EngineHost.Find(first).GetComponent<AudioSource>();
                // Playing the first card and then the second, with one frame in between, leaves
                // only the second playing, and its time label restarts at zero.
                EngineHost.Click(first + "/soundPlayBtn");
                EngineHost.Click(card + "/content/user/sound/soundPlayBtn");
                EngineHost.Frame();
                Assert.True(sound.isPlaying && !other.isPlaying);
                Assert.Equal("00分00秒", UI.Text(card + "/content/user/sound/time"));
                // The short recording must finish playing within 3 seconds.
                Assert.True(EngineHost.WaitUntil(() => !sound.isPlaying, 3));
                // Two clicks on the same button start and then stop playback.
                EngineHost.Click(first + "/soundPlayBtn");
                EngineHost.Click(first + "/soundPlayBtn");
                Assert.False(other.isPlaying);
                UI.Click("ReportDetail/returnBtn");
                // Dragging up by 800 loads more rows, so the height grows past one page and row 10
                // exists. Dragging down by 1000 brings the list back to one page.
                UI.Drag("ReportWorks/List", 0, 800);
                Assert.True(Height(List) > 10 * 150 + 60 && UI.Has(List + "/10"));
                UI.Drag("ReportWorks/List", 0, -1000);
                Assert.Equal(10 * 150 + 60, Height(List));
            });
        }

        [Fact]
        public void Teacher_clears_one_work_and_blocks_another_with_a_reason_and_both_leave_the_list()
        {
            App.Run(() =>
            {
                // Clearing NO:201 and blocking NO:202 with reason Tog1 each close the detail and
                // drop that row, while NO:204 stays listed.
                SignInTo("teacher", "Main/Teacher/ReportBtn");
                UI.Click(Row(List, "id/Text", "NO:201"));
                ClickSees("ReportDetail/trueBtn", "操作成功");
                Assert.False(UI.Has("ReportDetail") || UI.Screen.Contains("NO:201"));
                UI.Click(Row(List, "id/Text", "NO:202"));
                UI.Click("ReportDetail/falseBtn");
                UI.Click(Reasons + "Tog1");
                ClickSees(Reasons + "falsePostBtn", "操作成功");
                Assert.False(UI.Has("ReportDetail") || UI.Screen.Contains("NO:202"));
                Assert.True(UI.Screen.Contains("NO:204"));
            });
        }

        [Fact]
        public void Blocking_without_a_reason_or_with_an_empty_typed_one_is_refused_and_the_list_closes()
        {
            App.Run(() =>
            {
                // Posting with no reason, or with Tog3 chosen and its input empty, is refused and
                // leaves the reason popup open. Its close button or its background hides the popup
                // but keeps the detail.
                SignInTo("teacher", "Main/Teacher/ReportBtn");
                UI.Click(List + "/0");
                UI.Click("ReportDetail/falseBtn");
                ClickSees(Reasons + "falsePostBtn", "请填写查封原因");
                UI.Click(Reasons + "Tog3");
                ClickSees(Reasons + "falsePostBtn", "请填写查封原因");
                Assert.True(UI.Has(Reasons + "Tog3"));
                UI.Click(Reasons + "closeReportTypeBtn");
                Assert.False(UI.Has("ReportDetail/ReportTypeList"));
                UI.Click("ReportDetail/falseBtn");
                UI.Click("ReportDetail/ReportTypeList/bg");
                Assert.False(UI.Has("ReportDetail/ReportTypeList"));
                Assert.True(UI.Has("ReportDetail/trueBtn"));
            });
        }

        [Fact]
        public void A_typed_reason_counts_to_fifty_and_is_the_message_the_admin_sees()
        {
            App.Run(() =>
            {
                // Tog3 after Tog0 leaves only Tog3 on. Typing 60 characters is cut to 50, so the
                // counter reads 50/50; the 9-character reason reads 9/50.
                SignInTo("teacher", "Main/Teacher/ReportBtn");
                UI.Click(Row(List, "id/Text", "NO:203"));
                UI.Click("ReportDetail/falseBtn");
                UI.Click(Reasons + "Tog0");
                UI.Click(Reasons + "Tog3");
                Assert.False(EngineHost.Find(Reasons + "Tog0").GetComponent<Toggle>().isOn);
                UI.Type(Reasons + "ReasonInput", new string('长', 60));
                Assert.Equal("50/50", UI.Text(Reasons + "TextNum"));
                UI.Type(Reasons + "ReasonInput", "朗读里有不文明用语");
                Assert.Equal("9/50", UI.Text(Reasons + "TextNum"));
                ClickSees(Reasons + "falsePostBtn", "操作成功");
                Assert.False(UI.Screen.Contains("NO:203"));
                UI.Click("ReportWorks/returnBtn");
                UI.Click("Main/ExitBtn");
                // After signing out, the admin's records show the typed reason as the record's
                // message, beside the author's name.
                SignInTo("admin", "Main/Admin/WorkToolBtn");
                Assert.Equal("小东", UI.Text(Row("WorkTool/List/Viewport/Content", "Message", "朗读里有不文明用语") + "/User/Name"));
            });
        }

        [Fact]
        public void Admin_records_open_the_review_with_the_account_block_which_asks_first()
        {
            App.Run(() =>
            {
                // Worked number: ten rows of 320 plus 60 gives 3260, the height of one page of
                // records.
                SignInTo("admin", "Main/Admin/WorkToolBtn");
                const string records = "WorkTool/List/Viewport/Content";
                Assert.Equal(10 * 320 + 60, Height(records));
                string row = Row(records, "User/Name", "违规小号");
                Assert.Equal("性别：男 年龄：12岁", UI.Text(row + "/User/Message"));
                Assert.Equal("含有广告", UI.Text(row + "/Message"));
                UI.Click(row);
                Assert.Equal("审核中-NO:231", UI.Text("ReportDetail/Title/Text"));
                // Blocking the account asks first. falseBtn closes the question and keeps the
                // button; trueBtn blocks the account, closes the detail and drops that row, while
                // other records remain.
                UI.Click("ReportDetail/conductUser/conductUserBtn");
                Assert.Equal("是否查封账号", UI.Text("PopupChoose/Panel/Text"));
                UI.Click("PopupChoose/Panel/falseBtn");
                Assert.False(UI.Has("PopupChoose"));
                Assert.True(UI.Has("ReportDetail/conductUser/conductUserBtn"));
                UI.Click("ReportDetail/conductUser/conductUserBtn");
                ClickSees("PopupChoose/Panel/trueBtn", "操作成功");
                Assert.False(UI.Has("ReportDetail") || UI.Screen.Contains("违规小号"));
                Assert.True(UI.Has(records + "/0"));
            });
        }

        [Fact]
        public void OnOrOffBtn_folds_every_card_and_a_title_opens_one_again()
        {
            App.Run(() =>
            {
                // The header button folds every card and relabels itself. A card's title then
                // opens only that card, and the header button opens them all again.
                SignInTo("teacher", "Main/Teacher/ReportBtn");
                UI.Click(List + "/0");
                UI.WaitFor("CommentDetailListBtn[2]");
                const string cards = "ReportDetail/List/Viewport/Content/CommentDetailListBtn";
                UI.Click("ReportDetail/Message/OnOrOffBtn");
                Assert.Equal("展开全部", UI.Text("ReportDetail/Message/OnOrOffBtn/Text"));
                Assert.False(UI.Has(cards + "[0]/content") || UI.Has(cards + "[2]/content"));
                Assert.Equal("展开", UI.Text(cards + "[1]/title/OnOrOffBtn/Text"));
                UI.Click(cards + "[1]/title");
                Assert.True(UI.Has(cards + "[1]/content/user/sound/soundPlayBtn") && !UI.Has(cards + "[0]/content"));
                Assert.Equal("收起", UI.Text(cards + "[1]/title/OnOrOffBtn/Text"));
                UI.Click("ReportDetail/Message/OnOrOffBtn");
                Assert.True(UI.Has(cards + "[0]/content") && UI.Has(cards + "[2]/content"));
            });
        }

        static void SignInTo(string user, string button)
        {
            // Every seeded account shares this password.
            UI.Login(user, "123456");
            UI.Click(button);
        }

        /// <summary>
        /// sizeDelta.y equals the height only when the anchors do not stretch vertically.
        /// </summary>
        static float Height(string path) { return EngineHost.Find(path).GetComponent<RectTransform>().sizeDelta.y; }

        /// <summary>The path of the shown row of the list whose child text is that text.</summary>
        static string Row(string list, string child, string text)
        {
            var t = EngineHost.Find(list).transform;
            for (int i = 0; i < t.childCount; i++)
            {
                var row = t.GetChild(i);
                // Inactive rows are skipped; the path uses the row's object name. A row without
                // that child makes Find return null, which throws.
                if (row.gameObject.activeSelf && row.Find(child).GetComponent<Text>().text == text) return list + "/" + row.name;
            }
            throw new System.Exception("no row showing " + text + ":\n" + UI.Screen);
        }

        /// <summary>Clicks and waits for a hint that closes itself after a second.</summary>
        static void ClickSees(string path, string text)
        {
            // Uses EngineHost.Click without the settle that UI.Click adds, so WaitFor starts
            // looking right after the click; the Settle afterwards lets the hint close.
            EngineHost.Click(path);
            UI.WaitFor(text);
            EngineHost.Settle();
        }
    }
}
