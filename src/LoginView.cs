/*
 * Turns each base64 captcha from LoginModel.codeImageChange into a sprite on codeImage. It
 * subscribes in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;



public class LoginView : MonoBehaviour
{
    private LoginModel loginModel;

    private void Awake()
    {
        loginModel = GetComponent<LoginModel>();
        loginModel.codeImageChange += CodeBase64imgChange;
    }

    private void CodeBase64imgChange(string _base64img)
    {
        byte[] data = System.Convert.FromBase64String(_base64img);
        // LoadImage resizes the texture to the decoded image, so 276×83 is only the initial size.
        Texture2D t2d = new Texture2D(276, 83);
        t2d.LoadImage(data);
        Sprite sprite = Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), new Vector2(0.5f, 0.5f));
        loginModel.codeImage.sprite = sprite;

    }

    private void OnDestroy()
    {
        loginModel.codeImageChange -= CodeBase64imgChange;
    }

}
