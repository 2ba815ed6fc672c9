/*
 * Runs the screen where a teacher comments on one student work. It loads the work's details and
 * any earlier comment, downloads the student's sentence audio and the earlier teacher recordings,
 * lets the teacher edit text and record audio for each sentence and for an overall comment, then
 * posts the result. SetUI must run before OnLoadData, because the load request uses the workId,
 * listId and lock flags that SetUI stores. State is shared through CommentDetailModel: setting its
 * audioList hands the built entries to subscribers, and setting its workTime updates the countdown
 * label. For a work with islock 0, a countdown coroutine and per-user PlayerPrefs keys enforce a
 * time limit, and every exit path ends in ReturnFun.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;

/// <summary>
/// 作品点评
/// </summary>
public class CommentDetailController : BaseUI<UIType> {

    /// <summary>
    /// 作品ID
    /// </summary>
    int workId;
    /// <summary>
    /// 课程表ID
    /// </summary>
    int listId;
    /// <summary>
    /// Seconds left in the current recording. EditRecordStart sets it to 180 and the RecordTeacher
    /// coroutine lowers it each second; ReturnWav reads it to find how long the recording lasted.
    /// </summary>
    int RecordLength;
    /// <summary>
    /// The single countdown coroutine. The old one is always stopped and nulled before a new one
    /// starts, so two timers never both call ReturnFun.
    /// </summary>
    IEnumerator timeIE;
    CommentDetailModel commentDetailModel;
    /// <summary>
    /// The download queue for student and teacher audio. It is created on the first load and kept
    /// on the instance.
    /// </summary>
    List<FileInfoData> _files;
    DownLoadFile downLoadFile;
    VoiceChat voiceChat;
    /// <summary>
    /// A buffer of raw samples that the preview reuses. It is cleared on each preview, so the
    /// joined clip holds only the current recordings.
    /// </summary>
    List<float> audioClips;

    public override UIType GetUIType() {
        return UIType.Teacher_CommentDetail;
    }
    public override void Receipt(string eventName, params object[] data) {
    }
    /// <summary>
    /// 最小化时记录时间戳
    /// </summary>
    void OnApplicationPause(bool pause) {
        // Acts only on resume (pause false) and only for a work with a time limit (islock 0). The
        // elapsed time is checked against the ttl stored by OnLoadData for the same user.
        if (!pause) {
            if (commentDetailModel != null && commentDetailModel.islock == 0) {
                var _timeStr = PlayerPrefs.GetString("workId_Time:" + DDOLSingleton<UserData>.Instance.user.userId);
                if (!string.IsNullOrEmpty(_timeStr)) {
                    // The start time was written with the "yyyy/MM/dd HH:mm:ss" format in
                    // OnLoadData. Duration() makes the gap positive even if the clock moved
                    // backward.
                    TimeSpan timeSpan = DateTime.Now.Subtract(DateTime.Parse(_timeStr)).Duration();
                    // For example, with a stored ttl of 600 and 200 s passed, the work is still
                    // valid, so the details are fetched again. The countdown then restarts from
                    // the server's ttl instead of the local count, which stops while the app is
                    // paused.
                    if (timeSpan.TotalSeconds < int.Parse(PlayerPrefs.GetString("workId_ttl:" + DDOLSingleton<UserData>.Instance.user.userId))) {
                        Singleton<WWWJson>.Instance.WWWGetJson<DetailData>(GetUIType(), NetWork.Detail,
                        "organizationId=" + DDOLSingleton<UserData>.Instance.thisFirmId +
                            "&worksId=" + workId + "&type=" + commentDetailModel.islock + "&isLock=" + commentDetailModel.timeLock, (json) => {
                                if (json.code == 200) {
                                    if (timeIE != null) {
                                        StopCoroutine(timeIE);
                                        timeIE = null;
                                    }
                                    timeIE = Time(json.data.ttl);
                                    StartCoroutine(timeIE);
                                }
                            });
                    }
                    else {
                        // The limit ran out while the app was in the background, so the work is
                        // released through ReturnFun.
                        Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "订单超时");
                        //主动退出点评时
                        ReturnFun();
                    }
                }
                else {
                    // OnLoadData did not record a start time, or ReturnFun already cleared it, so
                    // the work cannot be resumed.
                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "订单无效");
                    //主动退出点评时
                    ReturnFun();
                }
            }
        }
    }
    /// <summary>
    /// 唤醒
    /// 创建对象或实例化对象时被调用
    /// </summary>
    protected override void OnAwake() {
        commentDetailModel = GetComponent<CommentDetailModel>();
        // The list of AudioTool players shared by every player this screen starts. It is passed to
        // each Init call so they can see one another.
        commentDetailModel.audios = new List<AudioTool>();
        commentDetailModel.isEditor = true;
        downLoadFile = new DownLoadFile();
        voiceChat = new VoiceChat();
    }
    /// <summary>
    /// 更新数据
    /// </summary>
    protected override void SetUI(params object[] _uiParams) {
        // Parameter order: workId, listId, then optionally islock, timeLock, isEditor, commentText
        // and commentAudio. Each optional value is read only if every one before it was given.
        workId = int.Parse(_uiParams[0].ToString());
        listId = int.Parse(_uiParams[1].ToString());
        if (_uiParams.Length > 2) {
            commentDetailModel.islock = int.Parse(_uiParams[2].ToString());
            if (_uiParams.Length > 3) {
                commentDetailModel.timeLock = (bool)_uiParams[3];
                if (_uiParams.Length > 4) {
                    commentDetailModel.isEditor = (bool)_uiParams[4];
                    if (_uiParams.Length > 5) {
                        commentDetailModel.commentText = _uiParams[5].ToString();
                        if (_uiParams.Length > 6) {
                            commentDetailModel.commentAudio = _uiParams[6].ToString();
                            // When the seventh parameter is present and commentText is non-empty,
                            // editing is switched off whatever the fifth parameter said.
                            if (!string.IsNullOrEmpty(commentDetailModel.commentText) && !string.IsNullOrEmpty(commentDetailModel.commentText)) {
                                commentDetailModel.isEditor = false;
                            }
                        }
                    }
                }
            }
        }
    }
    protected override void OnLoadData() {
        // The countdown row is shown only when timeLock is true. timeLock is also sent as the
        // isLock query value.
        transform.Find("Message/orderTime").gameObject.SetActive(commentDetailModel.timeLock);
        //作品ID
        transform.Find("Title/Text").GetComponent<Text>().text = "点评中-NO:" + workId;
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        if (_files == null) {
            _files = new List<FileInfoData>();
        }
        //清空录音文件夹
        SystemIO.RemoveDirectory(ResourcePool.GetDownLoadFileDirectory("RecordWav"));
        print("worksId=" + workId + "&type=" + commentDetailModel.islock + "&isLock=" + commentDetailModel.timeLock);
        var dlNum = 0;
        float _pro = 0;
        // One request returns the work details. Everything after it happens inside the callback,
        // and the Loading UI opened above stays up until the downloads and preloads finish or
        // fail.
        Singleton<WWWJson>.Instance.WWWGetJson<DetailData>(GetUIType(), NetWork.Detail,
            "organizationId=" + DDOLSingleton<UserData>.Instance.thisFirmId +
                "&worksId=" + workId + "&type=" + commentDetailModel.islock + "&isLock=" + commentDetailModel.timeLock, (json) => {
                if (json.code == 200) {
                    if (commentDetailModel.islock == 0) {
                        // These four per-user keys let OnApplicationPause check the time limit
                        // after a resume. ReturnFun clears them to empty strings.
                        PlayerPrefs.SetString("workId_UserId:" + DDOLSingleton<UserData>.Instance.user.userId, workId.ToString());
                        PlayerPrefs.SetString("workId_ttl:" + DDOLSingleton<UserData>.Instance.user.userId, json.data.ttl.ToString());
                        PlayerPrefs.SetString("workId_Time:" + DDOLSingleton<UserData>.Instance.user.userId, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                        PlayerPrefs.SetString("listId_UserId:" + DDOLSingleton<UserData>.Instance.user.userId, listId.ToString());
                        if (timeIE != null) {
                            StopCoroutine(timeIE);
                            timeIE = null;
                        }
                        timeIE = Time(json.data.ttl);
                        // For example, a ttl of 125 shows 2分5秒 at once, before the coroutine's
                        // first tick.
                        commentDetailModel.workTime = json.data.ttl / 60 + "分" + json.data.ttl % 60 + "秒";
                        StartCoroutine(timeIE);
                    }
                    commentDetailModel.data = json.data;

                    commentDetailModel.userImgUrl = json.data.userInfo.userHeadImg;
                    commentDetailModel.userNameStr = json.data.userInfo.remarkName;
                    commentDetailModel.userAgeStr = json.data.userInfo.userAge;

                    string[] _TeacherText = null;   //老师文本语句
                    string[] _TeacherAudios = null; //老师语音语句
                    if (!string.IsNullOrEmpty(commentDetailModel.commentText)) {
                        // The earlier comment text uses the same "<','>" separator that postBtn
                        // writes. "null" marks a sentence that had no text.
                        _TeacherText = Regex.Split(commentDetailModel.commentText, "<','>", RegexOptions.IgnoreCase);
                    }
                    if (!string.IsNullOrEmpty(commentDetailModel.commentAudio)) {
                        _TeacherAudios = Regex.Split(commentDetailModel.commentAudio, ",", RegexOptions.IgnoreCase);
                    }

                    var _audios = new List<AudioData>();
                    // Each subtitle entry in jsonText is paired with audioList by index, so
                    // audioList must have at least as many entries as there are subtitles. Any
                    // other readType leaves the list empty. An "@" in a subtitle is turned back
                    // into a comma.
                    switch ((CourseType)json.data.readType) {
                        case CourseType.book:
                            var _libookJson = JsonMapper.ToObject<List<BookJson>>(json.data.jsonText);
                            for (int i = 0; i < _libookJson.Count; i++) {
                                _audios.Add(new AudioData() { enText = _libookJson[i].subtitle_en.Replace("@", ","), cnText = _libookJson[i].subtitle_cn.Replace("@", ","), audio = json.data.audioList[i].audioName });
                            }
                            break;
                        case CourseType.song:
                            var _liSongJson = JsonMapper.ToObject<List<SongJson>>(json.data.jsonText);
                            print(_liSongJson.Count);
                            for (int i = 0; i < _liSongJson.Count; i++) {
                                _audios.Add(new AudioData() { enText = _liSongJson[i].subtitle_en.Replace("@", ","), cnText = _liSongJson[i].subtitle_cn.Replace("@", ","), audio = json.data.audioList[i].audioName });
                            }
                            break;
                    }


                    // Local paths of every file to preload once the download finishes. Preview and
                    // playback later fetch clips by these paths through GetAudioClip.
                    var PreloadUserAudios = new List<string>(); //预加载组语
                    //自动化获得远程文件地址和相关语音文件名称
                    for (int i = 0; i < _audios.Count; i++) {
                        _files.Add(new FileInfoData(ResourcePool.GetWebUserWorksAudio() + json.data.audioList[i].audioName, ResourcePool.GetBDUserWorksAudio()));
                        PreloadUserAudios.Add(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserWorksAudio()) + json.data.audioList[i].audioName);
                    }
                    // Adds one extra entry for the overall comment, so the list holds sentences +
                    // 1 entries and the last index is always the overall comment. The saved text
                    // and audio arrays are indexed up to that last entry.
                    _audios.Add(new AudioData()); //总评地址
                    for (int i = 0; i < _audios.Count; i++) {
                        if (_TeacherText != null) {
                            // For example, with three sentences, "a<','>null<','>b<','>c" splits
                            // into four parts, and the second entry gets an empty string.
                            if (_TeacherText[i] != "null") {
                                _audios[i].text = _TeacherText[i];
                            }
                            else {
                                _audios[i].text = "";
                            }
                        }
                        //赋值点评数据 显示顺序 逐句点评 总评
                        if (_TeacherAudios != null && !string.IsNullOrEmpty(_TeacherAudios[i]) && _TeacherAudios[i] != "null") {
                            print(_TeacherAudios[i]);
                            _files.Add(new FileInfoData(ResourcePool.GetWebTeachersCommentMp3() + _TeacherAudios[i], ResourcePool.GetBDTeacherRecord()));
                            // The downloaded file's path, as a new recording holds its own path.
                            _audios[i].recordWav = ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDTeacherRecord()) + _TeacherAudios[i];
                            PreloadUserAudios.Add(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDTeacherRecord()) + _TeacherAudios[i]);

                        }
                    }
                    // dlNum is the value DownLoadRes returns, and the progress callback reads it
                    // from the closure. _pro only rises and never drops below 1. For example, with
                    // dlNum 4, num 2 and progress 0.5, the sum is 25 + 12.5, which truncates to
                    // 37.
                    dlNum = downLoadFile.DownLoadRes(_files, (int num, float progress) => {
                        if (_pro < (int)((float)(dlNum - num - 1) / dlNum * 100 + progress * 100 / dlNum)) { _pro = (int)((float)(dlNum - num - 1) / dlNum * 100 + progress * 100 / dlNum); }
                        if (_pro < 1) { _pro = 1; }
                        Send(UIType.Loading, "DownLoadFile", "下载:" + _pro + "%");
                    }, (str, error) => {
                        // An empty error string means every file downloaded. The list is then
                        // published to the model only after preloading, so subscribers can play
                        // the clips at once.
                        if (error == "") {
                            // 预加载 作品
                            Singleton<BaseMusic>.Instance.PreloadAudioClips(PreloadUserAudios, () => {
                                Singleton<UIManager>.Instance.CloseUI(UIType.Loading);
                                // Setting audioList raises the model's audioListChange event with
                                // this list.
                                commentDetailModel.audioList = _audios;
                            });
                        }
                        else {
                            Singleton<UIManager>.Instance.CloseUI(UIType.Loading);
                            Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, error);
                        }
                    });
                }
                else {
                    Singleton<UIManager>.Instance.CloseUI(UIType.Loading);
                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                }
            });
    }
    public override void OnClick(GameObject _btn) {
        OnClick(Music.click);
        if (_btn.name == "returnBtn") {
            // Return first closes the preview panel if it is open. Only a second press leaves the
            // screen.
            if (transform.Find("postMes").gameObject.activeSelf) {
                transform.Find("postMes").gameObject.SetActive(false);
            }
            else {
                ReturnFun();
            }
        }
        else if (_btn.name == "trueBtn") {
            commentDetailModel.editTime.text = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "更新";
            // The confirmed input is written to both the edited entry's data and its visible text.
            // The change stays local until postBtn sends it.
            commentDetailModel.editAudioData.text = commentDetailModel.editTextTool.text = transform.Find("EditTool/EditTool/Text")
                .GetComponent<InputField>().text;
            transform.Find("EditTool").gameObject.SetActive(false);
        }
        else if (_btn.name == "falseBtn") {
            System.Action _fun = delegate () {
                transform.Find("EditTool").gameObject.SetActive(false);
            };
            Singleton<UIManager>.Instance.OpenUI(UIType.PopupChoose, "是否取消修改", _fun);
        }
        else if (_btn.name == "OnOrOffBtn") {
            // Flips the master flag and sets every per-entry flag to the new value, so the entries
            // all expand or all collapse together.
            if (commentDetailModel.isOpen) {
                commentDetailModel.isOpen = false;
                for (int i = 0; i < commentDetailModel.isOpens.Count; i++) {
                    commentDetailModel.isOpens[i] = false;
                }
            }
            else {
                commentDetailModel.isOpen = true;
                for (int i = 0; i < commentDetailModel.isOpens.Count; i++) {
                    commentDetailModel.isOpens[i] = true;
                }
            }
        }
        else if (_btn.name == "previewBtn") {
            //实例化总评
            if (audioClips == null) {
                audioClips = new List<float>();
            }
            else {
                audioClips.Clear();
            }
            commentDetailModel.TeacherText.text = "";
            for (int i = 0; i < commentDetailModel.audioList.Count; i++) {
                if (!string.IsNullOrEmpty(commentDetailModel.audioList[i].text)) {
                    // The last entry is labelled as the overall comment and the others as numbered
                    // comments from 1. Entries with no text are left out of the preview.
                    if (i == commentDetailModel.audioList.Count - 1) {
                        commentDetailModel.TeacherText.text += "<color='#242424'><size=32>总  评：</size></color>" + commentDetailModel.audioList[i].text + "\n\n";
                    }
                    else {
                        commentDetailModel.TeacherText.text += "<color='#242424'><size=32>点评" + (i + 1).ToString() + "：</size></color>" + commentDetailModel.audioList[i].text + "\n\n";
                    }
                }
                if (!string.IsNullOrEmpty(commentDetailModel.audioList[i].recordWav)) {
                    // The clip must already be loaded, either preloaded after download or by
                    // ReturnWav after recording. Its samples are copied out and added in list
                    // order.
                    AudioClip _audioClip = Singleton<BaseMusic>.Instance.GetAudioClip(commentDetailModel.audioList[i].recordWav);
                    float[] _audioDatas = new float[_audioClip.samples * _audioClip.channels];
                    _audioClip.GetData(_audioDatas, 0);
                    audioClips.AddRange(_audioDatas);
                }
            }
            commentDetailModel.TeacherAudio.gameObject.SetActive(false);
            if (audioClips.Count > 0) {
                commentDetailModel.TeacherAudio.gameObject.SetActive(true);
                float[] _audioDatas = audioClips.ToArray();
                // The recordings are joined, in entry order, into one mono clip at 16000 Hz. The
                // player is shown only when at least one entry has a recording.
                AudioClip _audioClip = AudioClip.Create("temp", _audioDatas.Length, 1, 16000, false, false);
                _audioClip.SetData(_audioDatas, 0);
                commentDetailModel.TeacherAudio.audio.clip = _audioClip;
                commentDetailModel.TeacherAudio.Init(commentDetailModel.audios);
            }
            transform.Find("postMes").gameObject.SetActive(true);

        }
        else if (_btn.name == "postBtn") {
            bool _cheack = true;
            string _commentText = "";
            // Builds the same format that OnLoadData splits. For example, the entries "good", ""
            // and "ok" give "good<','>null<','>ok<','>".
            for (int i = 0; i < commentDetailModel.audioList.Count; i++) {
                if (!string.IsNullOrEmpty(commentDetailModel.audioList[i].text)) {
                    _commentText = _commentText + commentDetailModel.audioList[i].text + "<','>";
                }
                else {
                    _commentText += "null<','>";
                }
            }
            // The text is empty only when audioList is empty. The post also needs a clip left on
            // TeacherAudio, which exists only after a preview that joined at least one recording.
            if (_commentText.Length == 0 || commentDetailModel.TeacherAudio.audio.clip == null) {
                _cheack = false;
            }
            if (_cheack) {
                Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
                WWWForm _mWWWForm = new WWWForm();
                _mWWWForm.AddField("listId", listId);
                _mWWWForm.AddField("worksId", workId);
                _mWWWForm.AddField("isLock", commentDetailModel.islock);
                // Drops the five-character "<','>" after the last entry, so the example above is
                // sent as "good<','>null<','>ok".
                _mWWWForm.AddField("commentText", _commentText.Substring(0, _commentText.Length - 5));
                for (int i = 0; i < commentDetailModel.audioList.Count; i++) {
                    if (!string.IsNullOrEmpty(commentDetailModel.audioList[i].recordWav)) {
                        // One file is sent per entry, empty where nothing was recorded, so the
                        // server can match audio to sentences by order. A downloaded recording is
                        // stored encrypted, so it is decrypted; a new one reads as it is.
                        if (commentDetailModel.audioList[i].recordWav.StartsWith(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDTeacherRecord()))) {
                            _mWWWForm.AddBinaryData("commentAudio", SystemIO.Decrypt(SystemIO.ReadFileOfByte(commentDetailModel.audioList[i].recordWav), Global.fileKey), "TeacherComment_" + listId + "_" + i + ".wav");
                        }
                        else {
                            _mWWWForm.AddBinaryData("commentAudio", SystemIO.ReadFileOfByte(commentDetailModel.audioList[i].recordWav), "TeacherComment_" + listId + "_" + i + ".wav");
                        }

                    }
                    else {
                        // An empty file keeps the place of an entry with no recording.
                        _mWWWForm.AddBinaryData("commentAudio", new byte[0], "TeacherComment_" + listId + "_" + i + ".wav");

                    }
                }
                Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(GetUIType(), NetWork.SubmitComment, _mWWWForm, (json) => {
                    Singleton<UIManager>.Instance.CloseUI(UIType.Loading);
                    // On success the work is released and the related screens are refreshed
                    // through ReturnFun. Any other code leaves the screen open and shows the
                    // server's message.
                    if (json.code == 200) {
                        Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "提交成功");
                        ReturnFun();
                    }
                    else {
                        Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                    }
                });
            }
            else {
                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "评论和录音不能为空");
            }
        }
    }
    /// <summary>
    /// 老师录音
    /// </summary>
    public void EditRecordStart() {
        // 180 s is both the limit given to the recorder and the start of the on-screen count.
        RecordLength = 180;
        StartCoroutine("RecordTeacher");
        voiceChat.StartRecord(RecordLength);
    }
    /// <summary>
    /// 老师录音
    /// </summary>
    public void EditRecordEnd() {
        // Stopping the count freezes RecordLength, and ReturnWav uses it to judge the length of
        // the recording.
        StopCoroutine("RecordTeacher");
        transform.Find("EditTool").gameObject.SetActive(false);

        transform.Find("EditTool/EditTool/SoundBtn/Text").GetComponent<Text>().text = "长按录制";
        voiceChat.StopRecord(ReturnWav);
    }
    IEnumerator RecordTeacher() {
        // The first pass runs as soon as the coroutine starts, lowering 180 to 179. After that it
        // lowers the count once per second and shows the seconds left on the button.
        while (RecordLength > 0) {
            transform.Find("EditTool/EditTool/SoundBtn/Text").GetComponent<Text>().text = RecordLength.ToString() + "s";
            RecordLength--;
            yield return new WaitForSeconds(1F);
        }
        yield return new WaitForSeconds(1F);
        transform.Find("EditTool/EditTool/SoundBtn/Text").GetComponent<Text>().text = "长按录制";
    }
    //录音结束后返回路径
    void ReturnWav(string _url) {
        // 180 - RecordLength is the number of ticks that ran. A press shorter than one second
        // leaves 179, giving 1, and is rejected. Holding for about 1.5 s leaves 178, giving 2, and
        // is accepted.
        if (180 - RecordLength > 1) {
            commentDetailModel.editTime.text = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "更新";
            commentDetailModel.editAudioData.recordWav = _url;
            // The new recording's path replaces the edited entry's recordWav. The clip is loaded
            // first, then given to the edit player.
            Singleton<BaseMusic>.Instance.PreloadAudioClips(new List<string>() { _url }, () => {
                commentDetailModel.editAudioTool.GetComponent<AudioTool>().audio.clip = Singleton<BaseMusic>.Instance.GetAudioClip(_url);
                commentDetailModel.editAudioTool.GetComponent<AudioTool>().Init(commentDetailModel.audios);
            });
        }
        else {
            Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "录制时间太短");
        }
    }
    /// <summary>
    /// 作品已点评 返回函数
    /// </summary>
    void ReturnFun() {
        // Only a work with a time limit has to be released on the server before closing. Either
        // way, three other screens get "UpData" so their lists refresh.
        if (commentDetailModel.islock == 0) {
            Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
            Singleton<WWWJson>.Instance.WWWGetJson<BaseData>(GetUIType(), NetWork.UnLockOrder,
                 "worksId=" + workId, (json) => {
                     print("退出订单");
                     Singleton<UIManager>.Instance.CloseUI(UIType.Loading);
                     // These run in the request callback whatever code it returns, so the stored
                     // keys are cleared even if the release fails.
                     PlayerPrefs.SetString("workId_UserId:" + DDOLSingleton<UserData>.Instance.user.userId, "");
                     PlayerPrefs.SetString("workId_ttl:" + DDOLSingleton<UserData>.Instance.user.userId, "");
                     PlayerPrefs.SetString("workId_Time:" + DDOLSingleton<UserData>.Instance.user.userId, "");
                     PlayerPrefs.SetString("listId_UserId:" + DDOLSingleton<UserData>.Instance.user.userId, "");
                     Send(UIType.Teacher_CommentWorks, "UpData", true);
                     Send(UIType.ClassData_WorkTool, "UpData", true);
                     Send(UIType.ClassData_Detail, "UpData", true);
                     Singleton<UIManager>.Instance.CloseUI(GetUIType());
                 });
        }
        else {
            Send(UIType.Teacher_CommentWorks, "UpData", true);
            Send(UIType.ClassData_WorkTool, "UpData", true);
            Send(UIType.ClassData_Detail, "UpData", true);
            Singleton<UIManager>.Instance.CloseUI(GetUIType());
        }
    }
    /// <summary>
    /// Counts down _time in whole seconds and writes the rest as minutes and seconds to workTime,
    /// which updates timeText. When the count reaches 0, the work is released as on a manual exit.
    /// </summary>
    IEnumerator Time(int _time) {
        while (_time > 0) {
            yield return new WaitForSeconds(1);
            _time--;
            commentDetailModel.workTime = _time / 60 + "分" + _time % 60 + "秒";
        }
        Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "已超时");
        //主动退出点评时
        ReturnFun();
    }
    /// <summary>
    /// Stops the countdown, so a closed screen cannot later show the timeout hint or call
    /// ReturnFun.
    /// </summary>
    protected override void Destroy() {
        if (timeIE != null) {
            StopCoroutine(timeIE);
            timeIE = null;
        }
    }
}
