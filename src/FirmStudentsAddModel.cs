/*
 * Holds the organization values shown on the add-student panel. Each text setter stores its value
 * and writes it out when the bound Text is assigned, with contact and phone wrapped in a grey
 * color tag. The image address only raises firmImgUrlChange for a listener to load the picture.
 * studentPhone is a plain input field that the controller reads directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirmStudentsAddModel : MonoBehaviour {
    public Image firmImg;
    public Text firmName;
    public Text firmUserName;
    public Text firmUserPhone;
    public InputField studentPhone;

    private string _nameStr;
    private string _firmUserNameStr;
    private string _firmUserPhoneStr;
    private string _firmImgUrl;

    public string nameStr {
        set {
            _nameStr = value;
            if (firmName != null) {
                firmName.text = _nameStr;
            }
        }

        get {
            return _nameStr;
        }
    }

    public string firmUserNameStr {
        set {
            _firmUserNameStr = value;
            if (firmUserName != null) {
                firmUserName.text = "联系人：<color='#959595'>" + _firmUserNameStr + "</color>";
            }
        }
        get {
            return _firmUserNameStr;
        }
    }

    public string firmUserPhoneStr {
        set {
            _firmUserPhoneStr = value;
            if (firmUserPhone != null) {
                firmUserPhone.text = "联系电话：<color='#959595'>" + _firmUserPhoneStr + "</color>";
            }
        }
        get {
            return _firmUserPhoneStr;
        }
    }

    public delegate void FirmImgUrlChange(string _url);
    public event FirmImgUrlChange firmImgUrlChange;
    /// <summary>
    /// The event is raised on every assignment, even when the address is unchanged.
    /// </summary>
    public string firmImgUrl {
        set {
            _firmImgUrl = value;
            if (firmImgUrlChange != null) {
                firmImgUrlChange(_firmImgUrl);
            }
        }
        get {
            return _firmImgUrl;
        }
    }
}
