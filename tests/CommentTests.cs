// Homework and comments (teacher): the paid comment orders (lock, countdown, timeout, reopening after a
// restart), the comment screen (sentences, recordings, text and voice comments, preview, submit) and the
// class homework lists. teacher4's orders 1001 (ttl 5 s) and 1002 serve the timeout and submit jobs;
// teacher2's 114 and 115 get locked by another teacher.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class CommentTests
    {
        /// <summary>
        /// Orders is the scroll content that holds the order rows, and Row turns an order number
        /// into a path under it. Card is a sentence card on the comment screen and takes an index
        /// such as [2]. Edit ends in a slash so that a child name can be appended directly. Mic is
        /// the hold-to-record button inside that edit tool.
        /// </summary>
        const string Orders = "CommentWorks/List/Viewport/Content", Card = "CommentDetail/List/Viewport/Content/CommentDetailListBtn",
            Edit = "CommentDetail/EditTool/EditTool/", Mic = Edit + "SoundBtn";

        /// <summary>
        /// One run as "teacher" covers paging, pull-down reload, opening an order and the
        /// countdown. A second run as t13 then checks that NO:103 is still listed after the first
        /// teacher returned from it.
        /// </summary>
        [Fact]
        public void Orders_come_ten_a_page_and_one_opens_locked_with_a_countdown_until_return()
        {
            App.Run(() =>
            {
                OpenOrders("teacher");
                // The content height is the row count times 150 plus 60. Ten rows give 10 * 150 +
                // 60 = 1560.
                Assert.Equal(10 * 150 + 60, Height(Orders));
                Assert.Equal("Lv.1 Unit-1 猫之歌", UI.Text(Row("NO:102") + "/Text"));
                Assert.True(UI.Has(Row("NO:102") + "/song") && !UI.Has(Row("NO:102") + "/book"));
                // Dragging 800 past the end loads the next page. The height 13 * 150 + 60 = 2010
                // shows that this page added three rows.
                UI.Drag("CommentWorks/List", 0, 800);
                Assert.Equal(13 * 150 + 60, Height(Orders));
                // Pulling down by 2000 reloads from the first page, so the height drops back to
                // 1560 instead of keeping all 13 rows.
                UI.Drag("CommentWorks/List", 0, -2000);
                Assert.Equal(10 * 150 + 60, Height(Orders));
                UI.Click(Row("NO:103"));
                Assert.Equal("点评中-NO:103", UI.Text("CommentDetail/Title/Text"));
                // Either reading is accepted because a second may already have ticked off the ten
                // minutes before the text is read.
                Assert.Matches("^(10分0|9分[0-9]+)秒$", UI.Text("CommentDetail/Message/orderTime/Text"));
                // The countdown must reach the ninth minute within 3 seconds, which proves it
                // ticks rather than only being drawn once.
                Assert.True(EngineHost.WaitUntil(() => UI.Text("CommentDetail/Message/orderTime/Text").StartsWith("9分"), 3));
                UI.Click("CommentDetail/returnBtn");
                Assert.False(UI.Has("CommentDetail"));
                Assert.True(UI.Has(Row("NO:103")));
            });
            // This run has no data argument, so it starts without the first run's saved state. It
            // still lists NO:103 after the return.
            App.Run(() =>
            {
                OpenOrders("t13");
                Assert.True(UI.Has(Row("NO:103")));
            });
        }

        [Fact]
        public void Leaving_the_app_keeps_the_order_locked_and_starting_again_reopens_it()
        {
            // The folder goes to the first and third runs only. The third run therefore starts
            // with whatever the first one saved, and the second run starts without it.
            string data = App.NewDataFolder();
            App.Run(() =>
            {
                OpenOrders("teacher");
                UI.Click(Row("NO:104"));
                Assert.Equal("点评中-NO:104", UI.Text("CommentDetail/Title/Text"));
            }, data: data);
            // Another teacher, running without the saved state, sees NO:105 but not NO:104, so the
            // lock outlived the first run.
            App.Run(() =>
            {
                OpenOrders("t13");
                Assert.Contains("NO:105", UI.Screen);
                Assert.DoesNotContain("NO:104", UI.Screen);
            });
            App.Run(() =>
            {
                // No login happens here. The session and the open order come from the shared
                // folder, so the comment button goes straight to the NO:104 detail.
                UI.Click("Main/Teacher/CommentBtn");
                Assert.Equal("点评中-NO:104", UI.Text("CommentDetail/Title/Text"));
                // Only a ninth-minute reading passes, because the countdown resumes from the lock
                // taken in the first run instead of restarting at ten minutes.
                Assert.Matches("^9分[0-9]+秒$", UI.Text("CommentDetail/Message/orderTime/Text"));
                UI.Click("CommentDetail/returnBtn");
                Assert.False(UI.Has("CommentDetail"));
            }, data: data);
        }

        [Fact]
        public void At_zero_the_order_times_out_returns_to_the_list_and_is_released()
        {
            App.Run(() =>
            {
                OpenOrders("teacher4");
                UI.Click(Row("NO:1001"));
                Assert.Equal("点评中-NO:1001", UI.Text("CommentDetail/Title/Text"));
                // The wait for the timeout text is 10 seconds, which leaves room beyond order
                // 1001's short lock.
                UI.WaitFor("已超时", 10);
                // Settle lets the timeout's closing of the screen and reload of the list finish
                // before anything is checked.
                EngineHost.Settle();
                Assert.False(UI.Has("CommentDetail"));
                Assert.True(UI.Has(Row("NO:1001")));
                // While the order is open this key holds "1001" (the next test checks that). An
                // empty string here means the remembered open order was cleared, so a restart
                // would not reopen it.
                Assert.Equal("", PlayerPrefs.GetString("workId_UserId:14"));
            });
        }

        [Fact]
        public void A_lock_that_ran_out_while_away_is_not_reopened()
        {
            string data = App.NewDataFolder();
            App.Run(() =>
            {
                OpenOrders("teacher4");
                UI.Click(Row("NO:1001"));
                Assert.True(UI.Has("CommentDetail") && PlayerPrefs.GetString("workId_UserId:14") == "1001");
            }, data: data);
            // The sleep sits between runs, so no frames advance. Only wall-clock time passes,
            // enough for the five-second lock to run out while the app is closed.
            Thread.Sleep(5000);
            App.Run(() =>
            {
                // The comment button shows the list instead of the saved order because its stored
                // lock has expired.
                UI.Click("Main/Teacher/CommentBtn");
                Assert.False(UI.Has("CommentDetail"));
                Assert.True(UI.Has(Row("NO:1001")));
                // The stored expiry is emptied once the expired lock has been found.
                Assert.Equal("", PlayerPrefs.GetString("workId_ttl:14"));
            }, data: data);
        }

        [Fact]
        public void A_work_shows_each_sentence_with_the_students_recording_played_from_the_cache()
        {
            App.Run(() =>
            {
                OpenOrders("teacher");
                UI.Click(Row("NO:101"));
                // Index [3] is the fourth card. Waiting for it ensures the whole work has loaded
                // before the cards are read.
                UI.WaitFor("CommentDetailListBtn[3]");
                Assert.Equal("小军", UI.Text("CommentDetail/Message/UserName"));
                UI.WaitFor("UserImg <s9.png 96x96>");
                string text = UI.Text(Card + "[2]/content/user/text/Text");
                // A sentence card carries both the Chinese line and its English line in the same
                // text.
                Assert.Contains("我喜欢这只猫, 你呢？", text);
                Assert.Contains("I like the cat, do you?", text);
                Assert.Equal("NO.3", UI.Text(Card + "[2]/title/num"));
                // The last card is a summary card rather than a numbered sentence. It starts with
                // the not-yet-commented state.
                Assert.Equal("总  评", UI.Text(Card + "[3]/title/num"));
                Assert.Equal("未点评", UI.Text(Card + "[3]/title/type"));
                // The summary card has no student recording to play. The preview button stays
                // hidden until something has been commented.
                Assert.False(UI.Has(Card + "[3]/content/user/sound/soundPlayBtn") || UI.Has("CommentDetail/preview"));
                // The cached recording is named w101_3.wav, yet its first byte is not the 'R' that
                // opens a standard RIFF WAV header. The cache does not hold a plain WAV file, but
                // playback below still works from it.
                Assert.NotEqual((byte)'R', File.ReadAllBytes(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserWorksAudio()) + "w101_3.wav")[0]);
                string sound = Card + "[2]/content/user/sound";
                // The one-second recording shows as 00分01秒 while idle.
                Assert.Equal("00分01秒", UI.Text(sound + "/time"));
                // The click goes through EngineHost followed by a single frame. The playing state
                // and the reset time are therefore read before the one-second clip can end.
                EngineHost.Click(sound + "/soundPlayBtn");
                EngineHost.Frame();
                // The AudioSource sits on the sound node itself.
                var audio = EngineHost.Find(sound).GetComponent<AudioSource>();
                Assert.True(audio.isPlaying);
                // During playback the time restarts from 00分00秒 and counts up. When the clip ends,
                // the full length is shown again.
                Assert.Equal("00分00秒", UI.Text(sound + "/time"));
                Assert.True(EngineHost.WaitUntil(() => !audio.isPlaying, 3));
                Assert.Equal("00分01秒", UI.Text(sound + "/time"));
                UI.Click("CommentDetail/returnBtn");
            });
        }

        [Fact]
        public void A_text_and_a_held_recording_are_previewed_together_and_submitted()
        {
            App.Run(() =>
            {
                OpenOrders("teacher4");
                UI.Click(Row("NO:1002"));
                UI.WaitFor("CommentDetailListBtn[3]");
                UI.Click(Card + "[0]/content/user/text/Text/AddTextBtn");
                // The hold-to-record button is hidden while a text comment is being edited. A text
                // and a recording are never edited at the same time.
                Assert.False(UI.Has(Mic));
                UI.Type(Edit + "Text", "Sing it slowly.");
                UI.Click(Edit + "Text/trueBtn");
                Assert.False(UI.Has("CommentDetail/EditTool"));
                Assert.Equal("Sing it slowly.", UI.Text(Card + "[0]/content/teacher/CommentText"));
                // Saving a text comment stamps the teacher block with a time ending in "更新" and
                // switches the card to the commented state.
                Assert.EndsWith("更新", UI.Text(Card + "[0]/content/teacher/message/time"));
                Assert.Equal("已点评", UI.Text(Card + "[0]/title/type"));
                UI.Click(Card + "[3]/content/user/sound/AddSoundBtn");
                // Opening the recorder hides the text field, mirroring the hidden mic above.
                Assert.False(UI.Has(Edit + "Text"));
                EngineHost.Press(Mic);
                UI.Wait(1.5f);
                // The label counts down while the button is held. After 1.5 seconds it reads 179s.
                Assert.Equal("179s", UI.Text(Mic + "/Text"));
                UI.Wait(1);
                EngineHost.Release(Mic);
                EngineHost.Settle();
                string sound = Card + "[3]/content/teacher/sound";
                // The hold lasted 1.5 + 1 = 2.5 seconds and shows as 00分02秒, so the length is cut
                // to whole seconds.
                Assert.Equal("00分02秒", UI.Text(sound + "/time"));
                Assert.Equal("已点评", UI.Text(Card + "[3]/title/type"));
                UI.Click(Card + "[1]/content/user/sound/AddSoundBtn");
                EngineHost.Press(Mic);
                // A second recording of about 1.3 seconds goes on card 1, so the preview has two
                // recordings to join.
                UI.Wait(1.3f);
                EngineHost.Release(Mic);
                EngineHost.Settle();
                UI.Click("CommentDetail/preview/previewBtn");
                // The text part labels each comment with a number before the teacher's words.
                Assert.Contains("点评1：</size></color>Sing it slowly.", UI.Text("CommentDetail/postMes/TeacherText"));
                const string Player = "CommentDetail/postMes/TeacherAudio/";
                // A total of 00:03 fits the two recordings played as one, about 2.5 + 1.3 = 3.8
                // seconds cut to whole seconds. Card 3's recording alone would show 00:02.
                Assert.Equal("00:00 / 00:03", UI.Text(Player + "Time"));
                var slider = EngineHost.Find(Player + "Slider").GetComponent<Slider>();
                UI.Click(Player + "PlayBtn");
                UI.Click(Player + "StopBtn");
                // Stopping partway leaves the slider where it was and swaps the play button back
                // in.
                Assert.True(slider.value > 0 && UI.Has(Player + "PlayBtn"));
                UI.Click(Player + "PlayBtn");
                // Playing to the end within 5 seconds brings back the play button and resets the
                // slider to 0.
                Assert.True(EngineHost.WaitUntil(() => UI.Has(Player + "PlayBtn"), 5));
                Assert.Equal(0, slider.value);
                UI.Click(Player + "PlayBtn");
                UI.Click("CommentDetail/returnBtn");
                // Playback is started and the preview left, a student's recording is played, and
                // the preview is reopened. The joined player must come back stopped.
                UI.Click(Card + "[0]/content/user/sound/soundPlayBtn");
                UI.Click("CommentDetail/preview/previewBtn");
                Assert.True(UI.Has(Player + "PlayBtn") && !UI.Has(Player + "StopBtn"));
                // Posting waits for the success text. Settle then lets the screen close and the
                // list reload, after which NO:1002 has gone from the whole screen.
                EngineHost.Click("CommentDetail/preview/postBtn");
                UI.WaitFor("提交成功");
                EngineHost.Settle();
                Assert.False(UI.Has("CommentDetail"));
                Assert.DoesNotContain("NO:1002", UI.Screen);
            });
        }

        [Fact]
        public void Dropped_edits_short_recordings_and_a_post_before_the_preview_change_nothing()
        {
            App.Run(() =>
            {
                OpenOrders("teacher");
                UI.Click(Row("NO:106"));
                UI.WaitFor("CommentDetailListBtn[3]");
                UI.Click(Card + "[1]/content/user/text/Text/AddTextBtn");
                UI.Type(Edit + "Text", "dropped");
                // Cancelling an edit asks for confirmation first.
                UI.Click(Edit + "Text/falseBtn");
                Assert.Equal("是否取消修改", UI.Text("PopupChoose/Panel/Text"));
                // Declining the popup returns to the editor with the typed text kept.
                UI.Click("PopupChoose/Panel/falseBtn");
                Assert.Equal("dropped", UI.Text(Edit + "Text"));
                UI.Click(Edit + "Text/falseBtn");
                // Confirming discards the edit, so no teacher block appears and the preview stays
                // hidden.
                UI.Click("PopupChoose/Panel/trueBtn");
                Assert.False(UI.Has("CommentDetail/EditTool") || UI.Has(Card + "[1]/content/teacher") || UI.Has("CommentDetail/preview"));
                UI.Click(Card + "[0]/content/user/sound/AddSoundBtn");
                // A plain click presses and releases at once. It must record nothing: no hint, no
                // teacher block, and the microphone is left idle.
                EngineHost.Click(Mic);
                EngineHost.Settle();
                Assert.False(UI.Has("HintInfoPopUp") || UI.Has(Card + "[0]/content/teacher"));
                // Microphone.GetPosition(null) reads the default device. A value of 0 means no
                // recording was left running.
                Assert.Equal(0, Microphone.GetPosition(null));
                UI.Click(Card + "[0]/content/user/sound/AddSoundBtn");
                EngineHost.Press(Mic);
                UI.Wait(0.7f);
                EngineHost.Release(Mic);
                // A hold of 0.7 seconds is rejected with "录制时间太短", and the card gets no teacher
                // recording.
                UI.WaitFor("录制时间太短");
                Assert.False(UI.Has(Card + "[0]/content/teacher"));
                UI.Click(Card + "[0]/content/user/text/Text/AddTextBtn");
                UI.Type(Edit + "Text", "Good");
                UI.Click(Edit + "Text/trueBtn");
                // The xgBtn on a saved comment reopens the editor prefilled with the saved text.
                // Saving again replaces that text.
                UI.Click(Card + "[0]/content/teacher/CommentText/xgBtn");
                Assert.Equal("Good", UI.Text(Edit + "Text"));
                UI.Type(Edit + "Text", "Very good");
                UI.Click(Edit + "Text/trueBtn");
                Assert.Equal("Very good", UI.Text(Card + "[0]/content/teacher/CommentText"));
                // Posting at this point shows "评论和录音不能为空" even though a text comment exists, and
                // nothing is submitted.
                EngineHost.Click("CommentDetail/preview/postBtn");
                UI.WaitFor("评论和录音不能为空");
                UI.Click("CommentDetail/preview/previewBtn");
                // With only a text comment, the preview has no audio player.
                Assert.False(UI.Has("CommentDetail/postMes/TeacherAudio"));
                UI.Click("CommentDetail/returnBtn");
                // The first return closes just the preview. The second returns to the order list,
                // where NO:106 is still present.
                Assert.True(UI.Has("CommentDetail") && !UI.Has("CommentDetail/postMes"));
                UI.Click("CommentDetail/returnBtn");
                Assert.True(UI.Has(Row("NO:106")));
            });
        }

        [Fact]
        public void Class_homework_counts_the_waiting_works_and_lists_each_students_state()
        {
            App.Run(() =>
            {
                OpenClass("启航");
                // The count of 3 is the sum of the orange waiting counts in the work rows below, 2
                // + 1.
                Assert.Equal("待点评数量：<color='#FE9C21'>3</color>", UI.Text("ClassDetail/List/list/WorkMessage/WorkNum"));
                UI.Click("ClassDetail/List/list/WorkMessage/WorkBtn");
                const string Works = "ClassWorkTool/List/Viewport/Content/";
                Assert.Equal("Lv.1 Unit-1 猫的故事", UI.Text(Works + "0/Text"));
                Assert.True(UI.Has(Works + "0/book") && UI.Has(Works + "1/song"));
                // Each work row reads commented/waiting/total. Blue marks the commented count and
                // orange the waiting one, the same colours the student states use.
                Assert.Equal("<color='#71ADFA'>1</color>/<color='#EB6E41'>2</color>/4", UI.Text(Works + "0/messageJd"));
                Assert.Equal("<color='#71ADFA'>1</color>/<color='#EB6E41'>1</color>/4", UI.Text(Works + "1/messageJd"));
                // The progress bar is 251 wide at full. The first work has 1 + 2 = 3 of 4 students
                // submitted, giving 251 * 3 / 4 = 188.25, checked to 2 decimal places.
                Assert.Equal(251f * 3 / 4, EngineHost.Find(Works + "0/jd/jd").GetComponent<RectTransform>().sizeDelta.x, 2);
                Assert.Equal("<color='#EB6E41'>待点评</color>", UI.Text(Works + "0/CommentBtn/Text"));
                UI.Click(Works + "0");
                Assert.Equal("星光英语(总部)>学生列表>Lv.1 Unit-1 猫的故事", UI.Text("StudentsWorkTool/icon/Text"));
                // Students are listed with waiting ones first, then commented ones, and the one
                // without a submission last.
                Assert.Equal(new[] { "明明 <color='#EB6E41'>状态：待点评</color>", "小红 <color='#EB6E41'>状态：待点评</color>",
                    "小刚 <color='#71ADFA'>状态：已点评</color>", "小丽 状态：未提交" }, Students());
                // Clicking a student without a submission opens no comment screen.
                UI.Click(Student("小丽"));
                Assert.False(UI.Has("CommentDetail"));
                UI.Click("StudentsWorkTool/returnBtn");
                UI.Click("ClassWorkTool/returnBtn");
                Assert.True(UI.Has("ClassDetail") && !UI.Has("ClassWorkTool"));
            });
        }

        [Fact]
        public void A_students_works_in_the_class_filter_by_all_waiting_and_commented()
        {
            App.Run(() =>
            {
                OpenClass("启航");
                // Index [0] is the first student of the class.
                UI.Click("ClassDetail/List/list/Students/list/ClassDetailStudentList[0]");
                Assert.Equal("明明", UI.Text("ClassUserWorkTool/User/Name"));
                Assert.Equal("性别：男  年龄：8岁", UI.Text("ClassUserWorkTool/User/Message"));
                UI.WaitFor("User <s1.png 96x96>");
                // The same colour marks waiting works as in the class lists. A commented work
                // shows plain text.
                Assert.Equal(new[] { "NO:4 已点评", "NO:1 <color='#EB6E41'>待点评</color>" }, Works());
                // The submit time appears as year-month-day with hours, minutes and seconds.
                Assert.Equal("2025-05-07 15:04:00", UI.Text("ClassUserWorkTool/List/Viewport/Content/0/time"));
                // btn0 keeps only waiting works, btn1 only commented ones, and btn shows both
                // again.
                UI.Click("ClassUserWorkTool/btn0");
                Assert.Equal(new[] { "NO:1 <color='#EB6E41'>待点评</color>" }, Works());
                UI.Click("ClassUserWorkTool/btn1");
                Assert.Equal(new[] { "NO:4 已点评" }, Works());
                UI.Click("ClassUserWorkTool/btn");
                Assert.Equal(2, Works().Length);
            });
        }

        [Fact]
        public void A_submitted_homework_comment_shows_as_commented_and_opens_again_read_only()
        {
            App.Run(() =>
            {
                OpenClass("点评一");
                UI.Click("ClassDetail/List/list/WorkMessage/WorkBtn");
                UI.Click("ClassWorkTool/List/Viewport/Content/0");
                UI.Click(Student("小刚"));
                UI.WaitFor("CommentDetailListBtn[3]");
                // A homework opened from a class has no order countdown.
                Assert.False(UI.Has("CommentDetail/Message/orderTime"));
                UI.Click(Card + "[3]/content/user/text/Text/AddTextBtn");
                UI.Type(Edit + "Text", "Well done.");
                UI.Click(Edit + "Text/trueBtn");
                UI.Click(Card + "[1]/content/user/sound/AddSoundBtn");
                EngineHost.Press(Mic);
                // A hold of 2.5 seconds, which shows as 00分02秒 when reopened below.
                UI.Wait(2.5f);
                EngineHost.Release(Mic);
                EngineHost.Settle();
                UI.Click("CommentDetail/preview/previewBtn");
                EngineHost.Click("CommentDetail/preview/postBtn");
                UI.WaitFor("提交成功");
                EngineHost.Settle();
                // After posting, the app is back on the student list, with the student now
                // commented.
                Assert.Equal(new[] { "小刚 <color='#71ADFA'>状态：已点评</color>", "小丽 状态：未提交" }, Students());
                UI.Click(Student("小刚"));
                UI.WaitFor("CommentDetailListBtn[3]");
                Assert.Equal("Well done.", UI.Text(Card + "[3]/content/teacher/CommentText"));
                Assert.Equal("00分02秒", UI.Text(Card + "[1]/content/teacher/sound/time"));
                // Reopened after submission, the work is read-only: no add buttons, no edit button
                // and no preview.
                Assert.False(UI.Has(Card + "[0]/content/user/text/Text/AddTextBtn") || UI.Has(Card + "[1]/content/user/sound/AddSoundBtn")
                    || UI.Has(Card + "[3]/content/teacher/CommentText/xgBtn") || UI.Has("CommentDetail/preview"));
                UI.Click("CommentDetail/returnBtn");
                UI.Click("StudentsWorkTool/returnBtn");
                // The work row now reads 1 commented, 0 waiting, 2 total, and its button shows the
                // commented state.
                Assert.Equal("<color='#71ADFA'>1</color>/<color='#EB6E41'>0</color>/2", UI.Text("ClassWorkTool/List/Viewport/Content/0/messageJd"));
                Assert.Equal("已点评", UI.Text("ClassWorkTool/List/Viewport/Content/0/CommentBtn/Text"));
                UI.Click("ClassWorkTool/returnBtn");
                // The class's waiting count falls to 0 with the same submission.
                Assert.Equal("待点评数量：<color='#FE9C21'>0</color>", UI.Text("ClassDetail/List/list/WorkMessage/WorkNum"));
                UI.Click("ClassDetail/List/list/Students/list/ClassDetailStudentList[0]");
                Assert.Equal(new[] { "NO:1003 已点评" }, Works());
            });
        }

        [Fact]
        public void LevelBtn_opens_the_level_choice()
        {
            App.Run(() =>
            {
                OpenOrders("teacher");
                // The popup lists an "all" choice at index 0, then Level.1 to Level.14 at indexes
                // 1 to 14, and nothing after that, so it has fifteen buttons.
                UI.Click("CommentWorks/LevelBtn");
                Assert.Equal("全部", UI.Text("PopupCommentLevel/LevelBtn[0]/Text"));
                Assert.Equal("Level.1", UI.Text("PopupCommentLevel/LevelBtn[1]/Text"));
                Assert.Equal("Level.14", UI.Text("PopupCommentLevel/LevelBtn[14]/Text"));
                Assert.False(UI.Has("PopupCommentLevel/LevelBtn[15]"));
            });
        }

        [Fact]
        public void Orders_another_teacher_took_refuse_to_open_and_leave_the_list_on_refresh()
        {
            App.Run(() =>
            {
                OpenOrders("teacher2");
                Assert.True(UI.Has(Row("NO:114")) && UI.Has(Row("NO:115")));
                // LockAs sends requests under another teacher's token. The app's own list still
                // shows both orders until it reloads.
                LockAs("multi", 2, 114);
                UI.Click(Row("NO:114"));
                // Opening a locked order shows the refusal hint and leaves no loading overlay
                // behind.
                Assert.Equal("该订单已被其他老师锁定", UI.Text("HintInfoPopUp/Panel/Text"));
                Assert.False(UI.Has("Loading"));
                UI.Click("CommentDetail/returnBtn");
                // Rows joins the id and the title with a space, so splitting on the space leaves
                // only the order number. Returning dropped NO:114.
                Assert.Equal(new[] { "NO:115" }, Rows(Orders, "id/Text", "Text").Select(r => r.Split(' ')[0]));
                LockAs("multi", 2, 115);
                // A short pull-down reloads the list, and the newly locked NO:115 leaves it as
                // well.
                UI.Drag("CommentWorks/List", 0, -200);
                Assert.Empty(Rows(Orders, "id/Text", "Text"));
            });
        }

        /// <summary>Signs in as another teacher beside the app's own session and opens these orders there, which locks them.</summary>
        static void LockAs(string user, int org, params int[] works)
        {
            // The app's own token is kept here so it can be put back after the other teacher's
            // requests.
            string own = Global.token, uuid = null, code = null, token = null;
            Singleton<WWWJson>.Instance.WWWGetJson<CaptchaImageData>(UIType.AboutUs, NetWork.CaptchaImage, "", j => uuid = j.uuid);
            EngineHost.Settle();
            // The captcha request answers asynchronously. The code is then fetched from the test
            // backend by its uuid, waiting up to 5 seconds.
            EngineHost.WaitUntil(() => (code = UI.backend.Captcha(uuid)) != null, 5);
            var login = new LitJson.JsonData();
            login["username"] = user;
            login["password"] = "123456";
            login["code"] = code;
            login["uuid"] = uuid;
            Singleton<WWWJson>.Instance.WWWPostJson<LoginData>(UIType.AboutUs, NetWork.Login, login, j => token = j.token);
            EngineHost.Settle();
            // The detail requests below go out while Global.token holds the other teacher's token.
            Global.token = token;
            foreach (int w in works)
            {
                // Each request is settled before the next, so every order is locked before the
                // method returns.
                Singleton<WWWJson>.Instance.WWWGetJson<DetailData>(UIType.AboutUs, NetWork.Detail, "organizationId=" + org + "&worksId=" + w + "&type=0&isLock=True", j => { });
                EngineHost.Settle();
            }
            // Restoring the token lets the app's own session continue after the locks.
            Global.token = own;
        }

        static void OpenOrders(string user)
        {
            // Logs in with the shared test password and opens the comment order list.
            UI.Login(user, "123456");
            UI.Click("Main/Teacher/CommentBtn");
        }

        static void OpenClass(string search)
        {
            // Always logs in as "teacher", searches the class list, and opens the first result.
            UI.Login("teacher", "123456");
            UI.Click("Main/Teacher/ClassToolBtn");
            UI.Type("ClassTool/SearchInput", search);
            UI.Click("ClassTool/searchBtn");
            UI.Click("ClassTool/List/Content/0");
        }

        /// <summary>Two texts of each shown row of a list, joined by a space.</summary>
        static string[] Rows(string list, string first, string second)
        {
            // Only active rows count. A shown row missing either child path fails with a null
            // reference.
            var t = EngineHost.Find(list).transform;
            var rows = new List<string>();
            for (int i = 0; i < t.childCount; i++)
                if (t.GetChild(i).gameObject.activeSelf) rows.Add(t.GetChild(i).Find(first).GetComponent<Text>().text + " " + t.GetChild(i).Find(second).GetComponent<Text>().text);
            return rows.ToArray();
        }

        static string[] Students() { return Rows("StudentsWorkTool/List/Viewport/Content", "User/Name", "User/Type"); }

        /// <summary>
        /// Picks the student whose row starts with the name followed by a space. An absent name
        /// gives index -1, so the path names no row.
        /// </summary>
        static string Student(string name) { return "StudentsWorkTool/List/Viewport/Content/StudentToolList[" + Array.FindIndex(Students(), r => r.StartsWith(name + " ")) + "]"; }

        static string[] Works() { return Rows("ClassUserWorkTool/List/Viewport/Content", "id/Text", "CommentBtn/Text"); }

        /// <summary>
        /// The height of the content's RectTransform, which grows with the rows it holds.
        /// </summary>
        static float Height(string path) { return EngineHost.Find(path).GetComponent<RectTransform>().sizeDelta.y; }

        /// <summary>The shown order row with that number.</summary>
        static string Row(string id)
        {
            // Hidden rows are skipped, so only a displayed row matches.
            var t = EngineHost.Find(Orders).transform;
            for (int i = 0; i < t.childCount; i++)
            {
                var row = t.GetChild(i);
                if (row.gameObject.activeSelf && row.Find("id/Text").GetComponent<Text>().text == id) return Orders + "/" + row.name;
            }
            // The failure message includes the whole screen text to show which rows were present.
            throw new Exception("no order " + id + ":\n" + UI.Screen);
        }
    }
}
