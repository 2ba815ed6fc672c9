/*
 * Holds the identity panel's widget references and two observed values, the selected identity and
 * the avatar address. Each setter stores the value and then raises its event with it on every
 * assignment, even when the value is unchanged. With no subscriber, only the store happens. No
 * widget is written here, so listeners have to do that.
 */
using System.Collections.Generic;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;

public class IdentityModel : MonoBehaviour {
    public GameObject IdentityList;
    public GameObject FirmList;
    public List<Sprite> iconImgs;
    public Image userImg;
    public Text userIdText;
    public Text typeText;

    private Identity _identity;

    public delegate void IdentityChange(Identity _type);
    public event IdentityChange identityChange;
    public Identity identity {
        set {
            _identity = value;
            if (identityChange != null) {
                identityChange(_identity);
            }
        }
        get {
            return _identity;
        }
    }

    private string _userHeadUrl;

    public delegate void UserHeadChange(string _url);
    public event UserHeadChange userHeadChange;
    public string userHeadUrl {
        set {
            _userHeadUrl = value;
            if (userHeadChange != null) {
                userHeadChange(_userHeadUrl);
            }
        }
        get {
            return _userHeadUrl;
        }
    }
}
