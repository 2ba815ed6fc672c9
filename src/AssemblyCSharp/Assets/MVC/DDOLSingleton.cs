/*
 * A MonoBehaviour singleton base. The first Instance read finds a GameObject by name, creating it
 * with DontDestroyOnLoad if it is absent, then adds a T component to it. Each subclass's instance
 * therefore lands on that shared object. OnApplicationQuit clears the static reference.
 */
using UnityEngine;

namespace AssemblyCSharp.Assets.MVC
{
    /// <summary>
    /// 单例模式基类（需要挂载在对象上），可用于挂载一些非UI脚本例如《网路请求》
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class DDOLSingleton<T> : MonoBehaviour where T : DDOLSingleton<T>
    {
        protected static T _Instance;

        public static T Instance
        {
            get
            {
                if (null == _Instance)
                {
                    GameObject _Cache = GameObject.Find("MY_DataCache");
                    if (null == _Cache)
                    {
                        _Cache = new GameObject("MY_DataCache");
                        DontDestroyOnLoad(_Cache);
                    }
                    _Instance = _Cache.AddComponent<T>();
                }
                return _Instance;
            }
        }

        private void OnApplicationQuit()
        {
            _Instance = default(T);
        }
    }
}
