/*
 * Shows and replaces the teacher's head image on the edit screen. When the model reports a new
 * image name, UserImgChange loads it from the local download folder, or downloads it into that
 * folder first. When the head-image callback fires, AndroidShowUserHeadImage shows the file at
 * temp/headImg.jpg and hands that path to the model as the new head URL. Both subscriptions are
 * made in Awake and removed in OnDestroy.
 */
using UnityEngine;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool.DownLoad;
using AssemblyCSharp.Assets.Tool;

public class TeacherEditView : MonoBehaviour
{
    private TeacherEditModel teacherEditModel;

    void Awake()
    {
        teacherEditModel = GetComponent<TeacherEditModel>();

        teacherEditModel.userImgChange += UserImgChange;
        DDOLSingleton<WeChatComponent>.Instance.changeUesrHeadImageCallback += AndroidShowUserHeadImage;
    }

    void UserImgChange(string _url)
    {
        // A file already in the user-image download folder is shown at once; otherwise it is
        // fetched from the web user-image address into that folder.
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url))
        {
            teacherEditModel.userHeadImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url, 120, 120);
        }
        else
        {
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg()+_url, ResourcePool.GetBDUserImg(), 120, 120, null, (_file, error) =>
            {
                // The callback can run after the screen is gone, so the image reference is checked
                // before the sprite is set.
                if (teacherEditModel.userHeadImg != null)
                {
                    teacherEditModel.userHeadImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url, 120, 120);
                }
            });
        }
    }

    void GetImgDataFromAlbum(string base64)
    {
        // The sprite is cleared before the new one is built, so nothing of the previous image is
        // shown if decoding fails.
        teacherEditModel.userHeadImg.sprite = null;
        teacherEditModel.userHeadImg.sprite = Singleton<BaseImage>.Instance.Image(System.Convert.FromBase64String(base64), 145, 145);

        drawImg(System.Convert.FromBase64String(base64));
    }

    void drawImg(byte[] _bytes)
    {
        // Every new image goes to the same file, so the old one is removed before the new bytes
        // are saved.
        SystemIO.RemoveFile(ResourcePool.GetDownLoadFileDirectory("temp") + "headImg.jpg");
        SystemIO.SaveFile(_bytes, ResourcePool.GetDownLoadFileDirectory("temp"), "headImg.jpg");
        teacherEditModel.SetHeadUrl = ResourcePool.GetDownLoadFileDirectory("temp") + "headImg.jpg";
    }

    /// <summary>
    /// 安卓端显示用户头像
    /// </summary>
    void AndroidShowUserHeadImage()
    {
        // The same temp path is reused for each new head image, so BaseImage is cleared for that
        // path before the image is read again.
        Singleton<BaseImage>.Instance.ClearImage(ResourcePool.GetDownLoadFileDirectory("temp") + "headImg.jpg");
        teacherEditModel.userHeadImg.sprite = Singleton<BaseImage>.Instance.AndroidGetUserHeadImage(ResourcePool.GetDownLoadFileDirectory("temp") + "headImg.jpg");
        teacherEditModel.SetHeadUrl = ResourcePool.GetDownLoadFileDirectory("temp") + "headImg.jpg";
    }

    void OnDestroy()
    {
        teacherEditModel.userImgChange -= UserImgChange;
        DDOLSingleton<WeChatComponent>.Instance.changeUesrHeadImageCallback -= AndroidShowUserHeadImage;
    }
}
