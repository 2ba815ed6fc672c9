/*
 * Bridges Unity and the Android activity for picking images. Start caches the UnityPlayer's
 * current activity, and DoChangeHeadImage and OpenPhoto call its OpenPhoto and OpenGallery methods
 * with a GameObject name. AlbumCallback and GetImagePath take the resulting strings and hand them
 * to delegates that callers assign beforehand.
 */
using UnityEngine;
using AssemblyCSharp.Assets.MVC;


namespace AssemblyCSharp.Assets.Tool
{
    public class WeChatComponent: DDOLSingleton<WeChatComponent>
    {
        private string javaClassStr = "com.unity3d.player.UnityPlayer";
        private string javaActiveStr = "currentActivity";

        AndroidJavaClass javaClass;
        AndroidJavaObject javaActive;

        private string WeChatCallObjName = "MY_DataCache";

        public delegate void ChangeUesrHeadImageCallback();
        public ChangeUesrHeadImageCallback changeUesrHeadImageCallback;

        public delegate void OpenChoosePhotoCallback(string imagePath);
        public OpenChoosePhotoCallback openChoosePhotoCallback;

        public static bool isHave;
        void Start()
        {
            javaClass = new AndroidJavaClass(javaClassStr);
            javaActive = javaClass.GetStatic<AndroidJavaObject>(javaActiveStr);
        }

        public void DoChangeHeadImage()
        {
            // javaActive is null until Start runs, so calling this or OpenPhoto earlier throws.
            javaActive.Call("OpenPhoto", WeChatCallObjName);
        }

        public void OpenPhoto()
        {
            javaActive.Call("OpenGallery", WeChatCallObjName);
        }
        public void AlbumCallback(string imageName)
        {
            // Any name containing "Fail" ends here; otherwise the delegate is invoked, and it
            // throws if unassigned.
            if (imageName.Contains("Fail"))
            {
                Debug.Log("获取图片失败");
                return;
            }
            Debug.Log("更新图片");
            changeUesrHeadImageCallback();
        }

        public void GetImagePath(string imagePath)
        {
            if(imagePath==null)
            return;

            // Only null is rejected; an empty path still reaches the delegate, which must be
            // assigned.
            openChoosePhotoCallback(imagePath);
        }
    }


}
