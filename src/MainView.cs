/*
 * Listens to MainModel events and redraws the main screen: the id label, the avatar, the
 * organisation name and logo, and which role panel and badge are visible. It subscribes in Awake
 * and unsubscribes in OnDestroy, so MainModel must sit on the same GameObject. Images are loaded
 * from the local download folder when the file exists. Otherwise they are downloaded to that
 * folder and loaded from there in the callback.
 */
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using UnityEngine;

public class MainView : MonoBehaviour {
    private MainModel mainModel;

    private void Awake()
    {
        mainModel = GetComponent<MainModel>();
        mainModel.userHeadChange += UserHeadChange;
        mainModel.identityChange += IdentityChange;
        mainModel.userIdChange += UserIdChange;
        mainModel.firmChange += FirmChange;

        // All role panels start hidden; one appears only after the controller assigns an identity.
        transform.Find("Admin").gameObject.SetActive(false);
        transform.Find("Adminteacher").gameObject.SetActive(false);
        transform.Find("Layoutteacher").gameObject.SetActive(false);
        transform.Find("Teacher").gameObject.SetActive(false);
    }

    private void UserIdChange(string _id)
    {
        mainModel.userIdText.text = "员工Id：" + _id;
    }

    private void UserHeadChange(string _url)
    {
        // The cache path is the user-image download directory plus the URL fragment, so a stored
        // file is reused at 120 by 120 pixels instead of being fetched again.
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url))
        {
            mainModel.userImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url, 120, 120);
        }
        else
        {
            // The download goes to the same directory, and the callback reloads the file from
            // disk. The null check skips the update if the image was destroyed while the download
            // ran.
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + _url, ResourcePool.GetBDUserImg(), 120, 120, null, (_file, error) =>
            {
                if (mainModel.userImg != null)
                {
                    mainModel.userImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url, 120, 120);
                }
            });
        }
    }

    private void IdentityChange(Identity _type)
    {
        // Every panel and badge is hidden first, so switching roles leaves exactly one of each
        // visible. Identity none leaves all of them hidden.
        transform.Find("Admin").gameObject.SetActive(false);
        transform.Find("Adminteacher").gameObject.SetActive(false);
        transform.Find("Layoutteacher").gameObject.SetActive(false);
        transform.Find("Teacher").gameObject.SetActive(false);

        transform.Find("type/Admin").gameObject.SetActive(false);
        transform.Find("type/Adminteacher").gameObject.SetActive(false);
        transform.Find("type/Layoutteacher").gameObject.SetActive(false);
        transform.Find("type/Teacher").gameObject.SetActive(false);
        switch (_type)
        {
            case Identity.admin:
                transform.Find("Admin").gameObject.SetActive(true);
                transform.Find("type/Admin").gameObject.SetActive(true);
                break;
            case Identity.adminteacher:
                transform.Find("Adminteacher").gameObject.SetActive(true);
                transform.Find("type/Adminteacher").gameObject.SetActive(true);
                break;
            case Identity.layoutteacher:
                transform.Find("Layoutteacher").gameObject.SetActive(true);
                transform.Find("type/Layoutteacher").gameObject.SetActive(true);
                break;
            case Identity.teacher:
                transform.Find("Teacher").gameObject.SetActive(true);
                transform.Find("type/Teacher").gameObject.SetActive(true);
                // Status flags are read from user data rather than from the model, because both
                // controller paths assign the model's firm only after the identity. A value of 1
                // shows the button.
                if (UserData.Instance.GetFirm(UserData.Instance.thisFirmId).commentStatus == 1)
                {
                    transform.Find("Teacher/CommentBtn").gameObject.SetActive(true);
                }
                else
                {
                    transform.Find("Teacher/CommentBtn").gameObject.SetActive(false);
                }

                if (UserData.Instance.GetFirm(UserData.Instance.thisFirmId).checkStatus == 1)
                {
                    transform.Find("Teacher/ReportBtn").gameObject.SetActive(true);
                }
                else
                {
                    transform.Find("Teacher/ReportBtn").gameObject.SetActive(false);
                }

                break;
        }
    }

    private void FirmChange(FirmData.FirmInfo _data)
    {
        // Without a role there is no organisation to show.
        if (_data == null)
            return;
        transform.Find("firm").GetComponent<UnityEngine.UI.Text>().text = _data.organizationName;
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _data.organizationImg))
        {
            transform.Find("firm/Image").GetComponent<UnityEngine.UI.Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _data.organizationImg, 120, 120);
        }
        else
        {
            // Same cache-or-download path as the avatar. Checking this covers a view destroyed
            // before the download finishes.
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebFirmImg() + _data.organizationImg, ResourcePool.GetBDFirmImg(), 120, 120, null, (_file, error) =>
            {
                if (this != null && transform.Find("firm/Image").GetComponent<UnityEngine.UI.Image>() != null)
                {
                    transform.Find("firm/Image").GetComponent<UnityEngine.UI.Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _data.organizationImg, 120, 120);
                }
            });
        }
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the model's events from calling into a destroyed view.
        mainModel.userHeadChange -= UserHeadChange;
        mainModel.identityChange -= IdentityChange;
        mainModel.userIdChange -= UserIdChange;
        mainModel.firmChange -= FirmChange;
    }
}
