// Stand-in for the phone (not Android, not Unity): Java calls are logged; the activity's gallery
// answers with the file given to EngineHost.Pick, and permissions are granted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal string description;
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            description = className + "(" + Args(args) + ")";
            if (!(this is AndroidJavaClass)) EngineHost.Device("new " + description);
        }

        static string Args(object[] args) { return string.Join(", ", (args ?? new object[0]).Select(a => a is AndroidJavaObject o ? o.description : Convert.ToString(a))); }

        /// <summary>
        /// Only logs the call, while Unity invokes the Java method. The one exception is the
        /// activity's OpenPhoto or OpenGallery, which Gallery answers here.
        /// </summary>
        public void Call(string methodName, params object[] args)
        {
            EngineHost.Device(description + "." + methodName + "(" + Args(args) + ")");
            if (className == "com.unity3d.player.UnityPlayer.currentActivity" && (methodName == "OpenPhoto" || methodName == "OpenGallery"))
                Gallery((string)args[0]);
        }

        /// <summary>Java builders answer with the object itself; the call is kept in its description.</summary>
        public T Call<T>(string methodName, params object[] args)
        {
            EngineHost.Device(description + "." + methodName + "(" + Args(args) + ")");
            description += "." + methodName + "(" + Args(args) + ")";
            // Gives back this object or the default value, not what the Java method returned, as
            // Unity would.
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)this : default(T);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            var result = new AndroidJavaObject(className + "." + methodName, args);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)result : default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(string))
                return (T)(object)(className == "android.content.Intent" && fieldName == "ACTION_VIEW" ? "android.intent.action.VIEW" : className + "." + fieldName);
            return (T)(object)new AndroidJavaObject(className + "." + fieldName);
        }

        /// <summary>The gallery: the picked file goes to Data/temp/headImg.jpg, then the named object hears AlbumCallback.</summary>
        static void Gallery(string objectName)
        {
            var target = GameObject.Find(objectName);
            if (target == null) return;
            if (EngineHost.PickedFile == null || !File.Exists(EngineHost.PickedFile)) { target.SendMessage("AlbumCallback", "Fail: no picture picked"); return; }
            string dir = Path.Combine(Application.persistentDataPath, "Data", "temp");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "headImg.jpg");
            File.Copy(EngineHost.PickedFile, path, true);
            target.SendMessage("AlbumCallback", path);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string Microphone = "android.permission.RECORD_AUDIO";
        static readonly HashSet<string> granted = new HashSet<string>();
        public static bool HasUserAuthorizedPermission(string permission) { return granted.Contains(permission); }
        /// <summary>
        /// Grants the permission at once, while Unity shows the system dialog and the user decides.
        /// </summary>
        public static void RequestUserPermission(string permission) { EngineHost.Device("permission granted: " + permission); granted.Add(permission); }
    }
}
