using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.WWW;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View state for the review screen; setting a property pushes the value straight to its bound UI
/// element or event.
/// </summary>
public class CommentDetailModel : MonoBehaviour {

    #region  Obj

    /// <summary>
    /// 点评整个列表
    /// </summary>
    public GameObject list;
    /// <summary>
    /// 时间
    /// </summary>
    public Text timeText;
    /// <summary>
    /// 学生头像
    /// </summary>
    public Image userImg;
    /// <summary>
    /// 老师头像
    /// </summary>
    public Image teacherImg;
    /// <summary>
    /// 学生姓名
    /// </summary>
    public Text userName;
    /// <summary>
    /// 学生年龄
    /// </summary>
    public Text userAge;
    /// <summary>
    /// 两种背景颜色
    /// </summary>
    public Sprite zpTitlebg;
    /// <summary>
    /// Background sprites used by the list entries.
    /// </summary>
    public Sprite unTypebg;
    public Sprite Typebg;
    /// <summary>
    /// 是否是输入状态 0可点评 1已点评
    /// </summary>
    public int islock;
    /// <summary>
    /// 可容老师总评的文本
    /// </summary>
    public Text TeacherText;
    /// <summary>
    /// 可容老师总评的音频
    /// </summary>
    public AudioToolSlider TeacherAudio;
    /// <summary>
    /// 音频列表
    /// </summary>
    public List<AudioTool> audios;

    /// <summary>
    /// 用户数据
    /// </summary>
    public DetailInfo data;

    /// <summary>
    /// 修改音频
    /// </summary>
    public AudioTool editAudioTool;
    /// <summary>
    /// 修改文本
    /// </summary>
    public Text editTextTool;
    /// <summary>
    /// 临时数据
    /// </summary>
    public AudioData editAudioData;
    /// <summary>
    /// 时间
    /// </summary>
    public Text editTime;

    #endregion

    #region  public

    /// <summary>
    /// 周事务剩余时间
    /// </summary>
    private string _workTime;
    /// <summary>
    /// Remaining lock time as text, written by the controller's countdown.
    /// </summary>
    public string workTime {
        get { return _workTime; }
        set {
            _workTime = value;
            if (timeText != null) {
                timeText.text = _workTime;
            }
        }
    }
    public delegate void UserImgChange(string _url);
    public event UserImgChange userImgChange;
    private string _userImgUrl;
    /// <summary>
    /// 学生头像地址
    /// </summary>
    public string userImgUrl {
        get { return _userImgUrl; }
        set {
            _userImgUrl = value;
            if (userImgChange != null) { userImgChange(_userImgUrl); }
        }
    }
    private string _userNameStr;
    /// <summary>
    /// 学生昵称
    /// </summary>
    public string userNameStr {
        get { return _userNameStr; }
        set {
            _userNameStr = value;
            if (userName != null) {
                userName.text = _userNameStr;
            }
        }
    }
    private string _userAgeStr;
    /// <summary>
    /// 学生年龄
    /// </summary>
    public string userAgeStr {
        get { return _userAgeStr; }
        set {
            _userAgeStr = value;
            if (userAge != null) { userAge.text = _userAgeStr + "岁"; }
        }
    }
    public delegate void AudioListChange(List<AudioData> _data);
    public event AudioListChange audioListChange;
    private List<AudioData> _audioList;
    /// <summary>
    /// 音频列表
    /// </summary>
    public List<AudioData> audioList {
        get { return _audioList; }
        set {
            _audioList = value;
            if (audioListChange != null) { audioListChange(_audioList); }
        }
    }
    //显示文本
    public string commentText { get; set; }
    //显示音频成功
    public string commentAudio { get; set; }
    /// <summary>
    /// 可编辑
    /// </summary>
    public bool isEditor = true;
    /// <summary>
    /// 计时器
    /// </summary>
    public bool timeLock = true;

    /// <summary>
    /// 可编辑状态
    /// </summary>
    public bool isOpen = true;
    /// <summary>
    /// 可编辑总数
    /// </summary>
    public List<bool> isOpens;

    #endregion
}
