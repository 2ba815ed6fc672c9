/*
 * Runs the review screen for one submitted work. SetUI takes the work id, the list id and an
 * optional third value. OnLoadData fetches the work's details, fills ReportDetailModel, downloads
 * the user's recordings and preloads them before publishing the audio list to the model. Button
 * clicks toggle the sentence panels, open or close the reason list, and post a check result
 * through PostCheckWorks; a successful post closes the screen via ReturnFun. The loading overlay
 * opened before each request closes when the reply, the download or the preload finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using System;

public class ReportDetailController : BaseUI<UIType>
{
    private int workId;
    private int listId;
    /// <summary>
    /// Read from the detail response and posted back with each check.
    /// </summary>
    private long userId;

    private ReportDetailModel reportDetailModel;
    private List<FileInfoData> _files;
    private DownLoadFile downLoadFile;

    /// <summary>
    /// Holds the third SetUI value when one is given.
    /// </summary>
    string cfUser = "";
    public override UIType GetUIType()
    {
        return UIType.Teacher_ReportDetail;
    }

    public override void Receipt(string eventName, params object[] data)
    {
    }
    protected override void OnAwake()
    {
        reportDetailModel = GetComponent<ReportDetailModel>();
        reportDetailModel.audios = new List<AudioTool>();
        downLoadFile = new DownLoadFile();
    }

    protected override void SetUI(params object[] _uiParams)
    {
        // Both values are parsed from their string form, so either ints or numeric strings work.
        workId = int.Parse(_uiParams[0].ToString());
        listId = int.Parse(_uiParams[1].ToString());
        // A third value makes the conductUser object visible and is kept in cfUser.
        if (_uiParams.Length > 2)
        {
            transform.Find("conductUser").gameObject.SetActive(true);
            cfUser = _uiParams[2].ToString();
    }
    }
    protected override void OnLoadData()
    {
        transform.Find("Title/Text").GetComponent<Text>().text = "审核中-NO:" + workId;

        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        if (_files == null)
        {
            _files = new List<FileInfoData>();
        }
        // The RecordWav download folder is emptied before each fetch.
        SystemIO.RemoveDirectory(ResourcePool.GetDownLoadFileDirectory("RecordWav"));
        int _dlNum = 0;
        float _pro = 0;
        Singleton<WWWJson>.Instance.WWWGetJson<DetailData>(GetUIType(), NetWork.Detail,
            "organizationId=" + DDOLSingleton<UserData>.Instance.thisFirmId +
            "&worksId="+ workId + "&type="+ reportDetailModel.islock+ "&isLock="+ reportDetailModel.timeLock, (DetailData json) =>
            {
                if (json.code == 200)
                {
                    reportDetailModel.data = json.data;
                    reportDetailModel.userImgUrl = json.data.userInfo.userHeadImg;
                    reportDetailModel.userNameStr = json.data.userInfo.remarkName;
                    reportDetailModel.userAgeStr = json.data.userInfo.userAge;
                    userId = json.data.userInfo.userId;
                    List<AudioData> _audios = new List<AudioData>();
                    // readType picks the subtitle format. For both formats, subtitle i is paired
                    // with audioList[i], so the audio list needs at least as many entries as there
                    // are subtitles. An "@" in a subtitle becomes a comma.
                    switch ((CourseType)json.data.readType)
                    {
                        case CourseType.book:
                            List<BookJson> _book = JsonMapper.ToObject<List<BookJson>>(json.data.jsonText);
                            for (int i = 0; i < _book.Count; i++)
                            {
                                _audios.Add(new AudioData
                                {
                                    enText = _book[i].subtitle_en.Replace("@", ","),
                                    cnText = _book[i].subtitle_cn.Replace("@", ","),
                                    audio = json.data.audioList[i].audioName,
                                });
                            }
                            break;
                        case CourseType.song:
                            List<SongJson> _song = JsonMapper.ToObject<List<SongJson>>(json.data.jsonText);
                            for (int i = 0; i < _song.Count; i++)
                            {
                                _audios.Add(new AudioData
                                {
                                    enText = _song[i].subtitle_en.Replace("@", ","),
                                    cnText = _song[i].subtitle_cn.Replace("@", ","),
                                    audio = json.data.audioList[i].audioName,
                                });
                            }
                            break;
                    }

                    List<string> PreloadUserAudios = new List<string>();
                    for (int i = 0; i < _audios.Count; i++)
                    {
                        // Each recording gets a remote path and a local download folder; its full
                        // local path is also collected for preloading.
                        _files.Add(new FileInfoData(ResourcePool.GetWebUserWorksAudio() + json.data.audioList[i].audioName, ResourcePool.GetBDUserWorksAudio()));
                        PreloadUserAudios.Add(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserWorksAudio()) + json.data.audioList[i].audioName);
                    }
                    // _dlNum is the count returned by DownLoadRes, and the progress formula
                    // divides by it.
                    _dlNum = downLoadFile.DownLoadRes(_files, (int num, float progress) =>
                    {
                        // Progress combines the finished part with the current file's fraction and
                        // only ever rises. Example: _dlNum 4, num 2 and progress 0.5 give 25 +
                        // 12.5 = 37.5, which is stored as 37.
                        if (_pro < ((_dlNum - num - 1) / (float)_dlNum * 100 + progress * 100 / _dlNum))
                        {
                            _pro = (int)((_dlNum - num - 1) / (float)_dlNum * 100 + progress * 100 / _dlNum);
                        }
                        // Shown progress starts at 1%.
                        if (_pro < 1)
                        {
                            _pro = 1;
                        }
                        Send(UIType.Loading, "DownLoadFile", "下载:" + _pro + "%");
                    },//下载进度
                    (string str, string error) =>
                    {
                        // On a download error the loading overlay closes and the error is shown.
                        if (error == "")
                        {
                        //完成
                        Singleton<BaseMusic>.Instance.PreloadAudioClips(PreloadUserAudios, () =>
                            {
                                Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
                                // Setting audioList raises audioListChange, so listeners get the
                                // sentence list only after the preload callback runs.
                                reportDetailModel.audioList = _audios;
                            });
                        }
                        else
                        {
                            Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
                            Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, error);
                        }
                    });
                }
                else
                {
                    Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                }
            });
    }

    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if (_btn.name == "returnBtn")
        {
            ReturnFun();
        }
        else if (_btn.name == "OnOrOffBtn")
        {
            // Flips the master flag and sets every entry of isOpens to match it.
            if (reportDetailModel.isOpen)
            {
                reportDetailModel.isOpen = false;
                for (int i = 0; i < reportDetailModel.isOpens.Count; i++)
                {
                    reportDetailModel.isOpens[i] = false;
                }
            }
            else
            {
                reportDetailModel.isOpen = true;
                for (int i = 0; i < reportDetailModel.isOpens.Count; i++)
                {
                    reportDetailModel.isOpens[i] = true;
                }
            }
        }
        else if (_btn.name == "falseBtn")
        {
            transform.Find("ReportTypeList").gameObject.SetActive(true);
        }
        else if (_btn.name == "trueBtn")
        {
            PostCheckWorks(1);
        }
        else if (_btn.name == "falsePostBtn")
        {
            string _tipStr = "";
            // The last toggle stands for free text taken from the input field; the others use
            // their label. If several are on, the last one in order wins.
            for (int i = 0; i < reportDetailModel.togs.Count; i++)
            {
                if (reportDetailModel.togs[i].isOn)
                {
                    if (i == reportDetailModel.togs.Count - 1)
                    {
                        _tipStr = reportDetailModel.togInputText.text;
                    }
                    else
                    {
                        _tipStr = reportDetailModel.togs[i].transform.Find("Label").GetComponent<Text>().text;
                    }
                }
            }
            // An empty reason shows a hint instead of posting.
            if (!string.IsNullOrEmpty(_tipStr))
            {
                PostCheckWorks(2, _tipStr);
            }
            else
            {
                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "请填写查封原因");
            }
        }
        else if (_btn.name == "closeReportTypeBtn" || _btn.name == "bg")
        {
            transform.Find("ReportTypeList").gameObject.SetActive(false);
        }
        else if (_btn.name=="conductUserBtn")
        {
            //查封账号
            Action call = () => {
                // Runs only if the confirm popup invokes the callback.
                PostCheckWorks(3);
            };
            Singleton<UIManager>.Instance.OpenUI(UIType.PopupChoose, "是否查封账号",call);
        }
    }

    public void PostCheckInputTextChange(string _str)
    {
        // Shows the typed length against 50.
        transform.Find("ReportTypeList/Image/TextNum").GetComponent<Text>().text = _str.Length + "/50";
    }

    void PostCheckWorks(int _type, string _str = "")
    {
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        WWWForm form = new WWWForm();
        form.AddField("checkStatus", _type);
        form.AddField("listId", listId);
        form.AddField("userId", userId + "");
        form.AddField("worksId", workId);
        form.AddField("message", _str);
        // islock is sent as type, as it is in the detail query.
        form.AddField("type", reportDetailModel.islock);

        Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(GetUIType(), NetWork.CheckWorks, form, (BaseData json) =>
        {
            Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
            if (json.code == 200)
            {
                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "操作成功");
                // Only a successful post closes the screen; a failure leaves it open and shows a
                // hint.
                ReturnFun();
            }
            else
            {
                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "提交失败");
            }
        });
    }

    void ReturnFun()
    {
        // Tells the list screens to reload from page 1 before this screen closes.
        Send(UIType.Teacher_ReportWorks, "UpData", true);
        Send(UIType.Admin_WorkTool, "UpData", true);
        Singleton<UIManager>.Instance.CloseUI(GetUIType(), 0);
    }
}
