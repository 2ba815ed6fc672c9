/*
 * A plain C# singleton base: Instance builds T with new T() on first read and keeps it in a static
 * field for each closed type.
 */
namespace AssemblyCSharp.Assets.MVC
{
    using UnityEngine;
    public abstract class Singleton<T> where T : class, new()
    {
        protected static T _Instance;
        public static T Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new T();
                }
                return _Instance;
            }
        }

        protected Singleton()
        {
            if (_Instance != null)
            {
                Debug.Log("已初始化");
            }
            // Runs in the base constructor, before the derived constructor body.
            Init();
        }

        public virtual void Init()
        {
            //进行必要的初始化
        }

    }


}
