/*
 * Holds the edit form's values and the scene references that TeacherEditController reads. The
 * name, phone and account setters write into their input fields, sex switches the girl and boy
 * markers, and userImg raises userImgChange for whatever draws the head image. The controller
 * reads the input fields' text directly when saving, so text the user types never reaches these
 * backing fields.
 */
using UnityEngine;

public class TeacherEditModel : MonoBehaviour
{
    
    public delegate void UserImgChange(string _url);
    public event UserImgChange userImgChange;
    public UnityEngine.UI.Image userHeadImg;
    public UnityEngine.UI.InputField name;
    public GameObject girl;
    public GameObject boy;
    public UnityEngine.UI.InputField phone;
    public UnityEngine.UI.InputField user;
    public UnityEngine.UI.Text userText;
    public UnityEngine.UI.InputField userPassword;
    public UnityEngine.UI.InputField xPassword;
    public UnityEngine.UI.InputField x1Password;
    /// <summary>
    /// Local path of a newly chosen head image; when it is not empty, the controller uploads it and
    /// copies it into the download cache.
    /// </summary>
    public string SetHeadUrl;
    private string _nameStr;
    private int _sex;
    private string _phoneStr;
    private string _userStr;
    private string _userImg;
    public string nameStr
    {
        set
        {
            _nameStr = value;
            if (name!=null)
                name.text = _nameStr;
        }
        get
        {
            return _nameStr;
        }
    }
    public int sex
    {
        set
        {
            _sex = value;
            if (girl != null && boy != null)
            {
                // Values other than 0 and 1 are stored but leave both markers as they were.
                switch (_sex)
                {
                    case 0: 
                        girl.SetActive(false);
                        boy.SetActive(true);
                        break;
                    case 1: 
                        girl.SetActive(true);
                        boy.SetActive(false);
                        break;
                }
            }
        }
        get
        {
            return _sex;
        }
    }
    public string phoneStr
    {
        set
        {
            _phoneStr = value;
            if (phone!=null)
                phone.text = _phoneStr;
        }
        get
        {
            return _phoneStr;
        }
    }
    public string userStr
    {
        set
        {
            _userStr = value;
            if (user != null)
                user.text = _userStr;
            if (userText!=null)
            {
                // The Text shows the account after a label, with the value coloured grey through
                // rich text.
                userText.text = "登录账号：     <color='#959595'>" + _userStr + "</color>";
            }
        }
        get
        {
            return _userStr;
        }
    }
    public string userImg
    {
        set
        {
            _userImg = value;
            if (userImgChange != null)
                userImgChange(_userImg);
        }
        get
        {
            return _userImg;
        }
    }

}
