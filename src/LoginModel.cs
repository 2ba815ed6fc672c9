/*
 * Holds the login screen's widgets and the current captcha as base64. Setting codeBase64img stores
 * the value and notifies any codeImageChange subscribers, which is how LoginView learns to rebuild
 * the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginModel : MonoBehaviour
{
    public Image codeImage;
    public Toggle userTog;
    public InputField user;
    public InputField passWord;
    public InputField code;
    public delegate void CodeImageChange(string _img);
    public event CodeImageChange codeImageChange;
    private string _codeBase64img;
    public string codeBase64img
    {
        set
        {
            _codeBase64img = value;
            if (codeImageChange != null)
            {
                codeImageChange(_codeBase64img);
            }
        }
        get
        {
            return _codeBase64img;
        }
    }
}
