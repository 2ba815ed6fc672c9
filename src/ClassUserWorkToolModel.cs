/*
 * Holds the task list's state: paging, the comment filter, the index-to-object map of shown rows,
 * the row list with its change event, and the class and student being viewed. The header
 * properties push each new value to their Text components, or raise userImgChange for the avatar
 * URL.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;

public class ClassUserWorkToolModel : MonoBehaviour
{
    //页数
    public int page;
    //显示条数
    public int size = 10;
    /// <summary>
    /// Sent as commentStatus: "" asks for all, while "0" and "1" come from the filter buttons.
    /// </summary>
    public string commentStatus = "";

    public GameObject list;

    public Dictionary<int, GameObject> addGameList;

    private List<ClassWorkData.ClassWorkInfo> _rows;
    /// <summary>
    /// Every assignment raises rowsChange, even with the same list, which the controller uses after
    /// appending a page.
    /// </summary>
    public List<ClassWorkData.ClassWorkInfo> rows
    {
        get { return _rows; }
        set
        {
            _rows = value;
            if (rowsChange != null)
            {
                rowsChange(_rows);
            }
        }
    }
    public delegate void RowsChange(List<ClassWorkData.ClassWorkInfo> _rows);
    public event RowsChange rowsChange;

    public ClassDataInfo.DataInfo classInfo;
    public StudentData.StudentInfo classStudentInfo;

    public Image userHeadImg;
    string _userImgUrl;
    public string userImgUrl
    {
        get { return _userImgUrl; }
        set
        {
            _userImgUrl = value;
            if (userImgChange != null)
            {
                userImgChange(_userImgUrl);
            }
        }
    }
    public delegate void UserImgChange(string _url);
    public event UserImgChange userImgChange;

    public Text userName;
    string _userNameStr;
    public string userNameStr
    {
        get { return _userNameStr; }
        set
        {
            _userNameStr = value;
            // Without a Text reference the value is only stored.
            if (userName != null)
            {
                userName.text = _userNameStr;
            }
        }
    }

    public Text userMessage;
    string _userMessageStr;
    public string userMessageStr
    {
        get { return _userMessageStr; }
        set
        {
            _userMessageStr = value;
            if (userMessage != null)
            {
                userMessage.text = _userMessageStr;
            }
        }
    }

}
