/*
 * Holds the main screen's state: firm, user id, identity and avatar URL, plus the UI elements the
 * view writes to. Each property setter stores the value and then raises its event with it. It does
 * so even when the value has not changed, so every assignment redraws the listening view.
 */
using AssemblyCSharp.Assets.MVC;
using UnityEngine;

public class MainModel : MonoBehaviour {
    public delegate void FirmChange(FirmData.FirmInfo _data);
    public delegate void IdentityChange(Identity _type);
    public delegate void UserHeadChange(string _url);
    public delegate void UserIdChange(string _id);
    public UnityEngine.UI.Image userImg;
    public UnityEngine.UI.Text userIdText;
    public UnityEngine.UI.Text typeText;
    private FirmData.FirmInfo _firm;
    public event FirmChange firmChange;
    public FirmData.FirmInfo firm {
        get { return _firm; }
        set {
            _firm = value;
            if (firmChange != null) {
                firmChange(_firm);
            }
        }
    }
    private string _userId;
    public event UserIdChange userIdChange;
    public string userId {
        get { return _userId; }
        set {
            _userId = value;
            if (userIdChange != null) {
                userIdChange(_userId);
            }
        }
    }
    /// <summary>
    /// Starts at none, which is the value the controller checks to detect a first entry with no
    /// role chosen.
    /// </summary>
    private Identity _identity = Identity.none;
    public event IdentityChange identityChange;
    public Identity identity {
        get { return _identity; }
        set {
            _identity = value;
            if (identityChange != null) {
                identityChange(_identity);
            }
        }
    }
    private string _userHeadUrl;
    public event UserHeadChange userHeadChange;
    public string userHeadUrl {
        get { return _userHeadUrl; }
        set {
            _userHeadUrl = value;
            if (userHeadChange != null) {
                userHeadChange(_userHeadUrl);
            }
        }
    }
} 
