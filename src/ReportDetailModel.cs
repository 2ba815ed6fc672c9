/*
 * Holds the review screen's state: scene references, the reason toggles and their input field,
 * request flags and the fetched detail. Its properties push changes outward: the image URL and the
 * audio list raise events, while the name and age setters write straight into their Text fields
 * when those are assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReportDetailModel : MonoBehaviour
{
    public GameObject list;
    public Image userImg;
    public Text userName;
    public Text userAge;
    public Sprite typeBg;
    public List<Toggle> togs;
    public InputField togInputText;
    /// <summary>
    /// Sent to the detail query as isLock.
    /// </summary>
    public bool timeLock = false;

    public List<AudioTool> audios;

    public delegate void AudioListChange(List<AudioData> _data);
    public event AudioListChange audioListChange;

    public delegate void UserImgChange(string _url);
    public event UserImgChange userImgChange;


    public DetailInfo data;
    private string _userImgUrl;
    private string _userNameStr;
    private string _userAgeStr;
    private List<AudioData> _audioList;
    //审核类型
    public int islock = 1;
    public string userImgUrl
    {
        get
        {
            return _userImgUrl;
        }
        set
        {
            _userImgUrl = value;
            if (userImgChange!= null)
            {
                userImgChange( _userImgUrl);
            }
        }
    }
    public string userNameStr
    {
        get
        {
            return _userNameStr;
        }
        set
        {
            _userNameStr = value;
            if (userName != null)
            {
                userName.text = _userNameStr;
            }
        }
    }
    public string userAgeStr
    {
        get
        {
            return _userAgeStr;
        }
        set
        {
            _userAgeStr = value;
            if (userAge != null)
            {
                // The age text gets a fixed suffix appended.
                userAge.text = _userAgeStr + "岁";
            }
        }
    }
    public List<AudioData> audioList
    {
        get
        {
            return _audioList;
        }
        set
        {
            _audioList = value;
            if (audioListChange != null)
            {
                audioListChange(_audioList);
            }
        }
    }

    /// <summary>
    /// The master open state; the controller's OnOrOffBtn copies it into each isOpens entry.
    /// </summary>
    public bool isOpen = true;
    public List<bool> isOpens;
}
