/*
 * Holds a teacher's detail values and pushes them to the screen. The four text properties write
 * straight into their UI Text fields when those are assigned. The head image URL and the two role
 * lists raise events instead; TeacherDetailView subscribes to them in Awake and uses them to load
 * the image and rebuild the list. Every setter stores and forwards its value even when it equals
 * the current one, so assigning the same list again rebuilds the rows again.
 */
using System.Collections.Generic;
using UnityEngine;

public class TeacherDetailModel : MonoBehaviour
{
    public delegate void UserImgUrlChange(string _url);
    /// <summary>
    /// Raised with the new value on each userImgUrl assignment; nothing fires if no handler is
    /// attached yet.
    /// </summary>
    public event UserImgUrlChange userImgUrlChange;
    public delegate void RowsLimitChange(List<TeacherDataInfoAndLimit.DataInfo.roleBasic> _list);
    public delegate void RowsFirmChange(List<TeacherDataInfoAndLimit.DataInfo.organizationBasic> _list);
    public event RowsLimitChange rowsLimitChange;
    public event RowsFirmChange rowsFirmChange;
    public UnityEngine.UI.Image userImg;
    public UnityEngine.UI.Text userName;
    public UnityEngine.UI.Text userSex;
    public UnityEngine.UI.Text userPhone;
    public UnityEngine.UI.Text userWord;
    public GameObject list;
    private string _userNameStr;
    private string _userSexStr;
    private string _userWordStr;
    private string _userPhoneStr;
    private string _userImgUrl;
    private List<TeacherDataInfoAndLimit.DataInfo.roleBasic> _rowsLimit;
    private List<TeacherDataInfoAndLimit.DataInfo.organizationBasic> _rowsFirm;

    public TeacherDataInfoAndLimit.DataInfo data;
    /// <summary>
    /// Organization passed along with each role when the flat role list (rowsLimit) is shown, since
    /// those rows carry no organization of their own.
    /// </summary>
    public TeacherDataInfoAndLimit.DataInfo.organizationBasic limitFirm;
    public string userNameStr
    {
        set
        {
            _userNameStr = value;
            // The Text reference may be unassigned; the value is still kept in the backing field
            // and returned by the getter.
            if (userName != null)
                userName.text = _userNameStr;
        }
        get
        {
            return _userNameStr;
        }
    }
    public string userSexStr
    {
        set
        {

            _userSexStr = value;
            if (userSex != null)
                userSex.text = _userSexStr;
        }
        get
        {
            return _userSexStr;
        }
    }
    public string userWordStr
    {
        set
        {
            _userWordStr = value;
            if (userWord != null)
                userWord.text = _userWordStr;
        }
        get
        {
            return _userWordStr;
        }
    }
    public string userPhoneStr
    {
        set
        {
            _userPhoneStr = value;
            if (userPhone != null)
                userPhone.text = _userPhoneStr;
        }
        get
        {
            return _userPhoneStr;
        }
    }
    public string userImgUrl
    {
        set
        {
            _userImgUrl = value;
            if (userImgUrlChange != null)
                userImgUrlChange(_userImgUrl);
        }
        get
        {
            return _userImgUrl;
        }
    }
    public List<TeacherDataInfoAndLimit.DataInfo.roleBasic> rowsLimit
    {
        set
        {
            // The subscribed handlers read Count and index the list, so a null list must not be
            // assigned while a view is listening.
            _rowsLimit = value;
            if (rowsLimitChange != null)
                rowsLimitChange(_rowsLimit);
        }
        get
        {
            return _rowsLimit;
        }
    }
    public List<TeacherDataInfoAndLimit.DataInfo.organizationBasic> rowsFirm
    {
        set
        {
            _rowsFirm = value;
            if (rowsFirmChange != null)
                rowsFirmChange(_rowsFirm);
        }
        get
        {
            return _rowsFirm;
        }
    }
}
