/*
 * Holds the organization detail values and keeps the panel's widgets in step with them. Each
 * property setter stores the new value, then writes it straight into its bound Text or switch
 * object when that reference is assigned. The image address is the exception: instead of touching
 * a widget it raises firmImgUrlChange, so a listener such as FirmDetailView can load the sprite.
 * Getters only return the stored value, and setting the same value again repeats the refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirmDetailModel : MonoBehaviour {
    public Image firmImg;
    public Text firmName;
    public Text firmUser;
    public Text firmPhone;
    public GameObject commentBtn;
    public GameObject reportBtn;
    public Text teacherNum;
    public Text studentNum;

    /// <summary>
    /// Backing values stay readable even when the matching widget reference is empty.
    /// </summary>
    private string _firmImgUrl;
    private string _firmNameStr;
    private string _firmUserStr;
    private string _firmPhoneStr;
    private int _commentState;
    private int _reportState;
    private int _teacherNumStr;
    private int _studentNumStr;

    public delegate void FirmImgUrlChange(string _url);
    public event FirmImgUrlChange firmImgUrlChange;
    public string firmImgUrl {
        set {
            _firmImgUrl = value;
            // With no subscriber the address is stored, but no picture is loaded.
            if (firmImgUrlChange != null) {
                firmImgUrlChange(_firmImgUrl);
            }
        }
        get {
            return _firmImgUrl;
        }
    }

    public string firmNameStr {
        set {
            _firmNameStr = value;
            if (firmName != null) {
                firmName.text = _firmNameStr;
            }
        }
        get {
            return _firmNameStr;
        }
    }

    public string firmUserStr {
        set {
            _firmUserStr = value;
            if (firmUser != null) {
                // The contact value is wrapped in a grey color tag after a fixed prefix; the tag
                // shows as color only where the Text has rich text on.
                firmUser.text = "联系人：<color='#959595'>" + _firmUserStr + "</color>";
            }
        }
        get {
            return _firmUserStr;
        }
    }

    public string firmPhoneStr {
        set {
            _firmPhoneStr = value;
            if (firmPhone != null) {
                firmPhone.text = "联系电话：<color='#959595'>" + _firmPhoneStr + "</color>";
            }
        }
        get {
            return _firmPhoneStr;
        }
    }

    public int commentState {
        set {
            _commentState = value;
            if (commentBtn != null) {
                // 0 shows the btn/off child and any other value shows btn/on. Both children must
                // exist under the button, or Find returns null and SetActive throws.
                if (_commentState == 0) {
                    commentBtn.transform.Find("btn/on").gameObject.SetActive(false);
                    commentBtn.transform.Find("btn/off").gameObject.SetActive(true);
                }
                else {
                    commentBtn.transform.Find("btn/on").gameObject.SetActive(true);
                    commentBtn.transform.Find("btn/off").gameObject.SetActive(false);
                }
            }
        }
        get {
            return _commentState;
        }
    }

    public int reportState {
        set {
            _reportState = value;
            if (reportBtn != null) {
                // Same on/off rule as commentState, applied to the report switch.
                if (_reportState == 0) {
                    reportBtn.transform.Find("btn/on").gameObject.SetActive(false);
                    reportBtn.transform.Find("btn/off").gameObject.SetActive(true);
                }
                else {
                    reportBtn.transform.Find("btn/on").gameObject.SetActive(true);
                    reportBtn.transform.Find("btn/off").gameObject.SetActive(false);
                }
            }
        }
        get {
            return _reportState;
        }
    }

    public int teacherNumStr {
        set {
            _teacherNumStr = value;
            if (teacherNum != null) {
                // The int is turned into text by string concatenation, so a count of 0 is shown as
                // 0 rather than left blank.
                teacherNum.text = "教师：" + _teacherNumStr + "人";
            }
        }
        get {
            return _teacherNumStr;
        }
    }

    public int studentNumStr {
        set {
            _studentNumStr = value;
            if (studentNum != null) {
                studentNum.text = "学生：" + _studentNumStr + "人";
            }
        }
        get {
            return _studentNumStr;
        }
    }
}
