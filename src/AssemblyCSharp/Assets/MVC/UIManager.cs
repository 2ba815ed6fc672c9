/*
 * A panel manager keyed by UIType. Every open method hands one or more types, optional data and a
 * close-others flag to OpenT, then looks each panel up again with GetT and activates it if found.
 * Lookup and closing forward to GetT, GetTAll, CloseT and CloseTAll, and Instance resolves through
 * Singleton<UIManager>.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp.Assets.MVC
{
    public class UIManager : BaseManager<UIType>
    {
        /// <summary>
        /// UIManager.Instance 与 Singleton&lt;UIManager&gt;.Instance 为同一个管理器
        /// </summary>
        public static new UIManager Instance
        {
            // The first read builds the manager through Singleton's lazy new UIManager(), so all
            // callers share one object.
            get { return Singleton<UIManager>.Instance; }
        }

        public List<GameObject> GetAll()
        {
            return GetTAll();
        }

        public bool GetOpen(UIType type)
        {
            // True whenever GetT finds a GameObject, even one that is inactive.
            if (GetT(type) != null)
                return true;
            else
                return false;
        }

        public GameObject GetGame(UIType type)
        {
            return GetT(type);
        }


        public void SetParent(UIType type, Transform _transform)
        {
            // SetParent with false keeps local values; scale and position are then reset, so the
            // panel sits at the parent's origin at unit scale. An unknown type is ignored.
            if (GetT(type) !=null)
            {
                GetT(type).transform.SetParent(_transform, false);
                GetT(type).transform.localScale = Vector3.one;
                GetT(type).transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// 带参数打开界面
        /// </summary>
        /// <param name="type"></param>
        /// <param name="_data"></param>
        public void OpenUI(UIType type, params object[] _data)
        {
            // OpenT's first argument is false here and true in the CloseOther variants, and that
            // flag is the only difference between each pair. A panel GetT cannot find afterwards
            // is silently left unactivated.
            OpenT(false, new UIType[] { type }, _data);
            if (GetT(type) != null)
            {
                GetT(type).SetActive(true);
            }
        }

        /// <summary>
        /// 不带参数打开界面
        /// </summary>
        /// <param name="type"></param>
        public void OpenUI(UIType type)
        {
            // Called with only a type, C# picks this overload over the params one, so OpenT gets
            // no data argument.
            OpenT(false, new UIType[] { type });
            if (GetT(type) != null)
            {
                GetT(type).SetActive(true);
            }
        }

        /// <summary>
        /// 带参数打开界面（关闭其它）
        /// </summary>
        /// <param name="type"></param>
        /// <param name="_data"></param>
        public void OpenUICloseOther(UIType type, params object[] _data)
        {
            OpenT(true, new UIType[] { type }, _data);
            if (GetT(type) != null)
            {
                GetT(type).SetActive(true);
            }
        }

        /// <summary>
        /// 不带参数打开界面（关闭其它）
        /// </summary>
        /// <param name="type"></param>
        public void OpenUICloseOther(UIType type)
        {
            OpenT(true, new UIType[] { type });
            if (GetT(type) != null)
            {
                GetT(type).SetActive(true);
            }
        }

        /// <summary>
        /// 带参数打开界面
        /// </summary>
        /// <param name="type"></param>
        /// <param name="_data"></param>
        public void OpenUIs(UIType [] type, params object[] _data)
        {
            OpenT(false, type, _data);
            // Each requested type is looked up again after OpenT and activated on its own; missing
            // ones are skipped without stopping the loop.
            for (int i=0;i< type.Length;i++)
            {         
                if (GetT(type[i]) != null)
                {
                    GetT(type[i]).SetActive(true);
                }
            }
        }

        /// <summary>
        /// 不带参数打开界面
        /// </summary>
        /// <param name="type"></param>
        public void OpenUIs(UIType[] type)
        {
            // Passes null explicitly as data, unlike the single-type OpenUI, which omits it.
            OpenT(false, type, null);
            for (int i = 0; i < type.Length; i++)
            {
                if (GetT(type[i]) != null)
                {
                    GetT(type[i]).SetActive(true);
                }
            }
        }

        /// <summary>
        /// 带参数打开界面（关闭其它）
        /// </summary>
        /// <param name="type"></param>
        /// <param name="_data"></param>
        public void OpenUIsCloseOther(UIType[] type, params object[] _data)
        {
            OpenT(true, type, _data);
            for (int i = 0; i < type.Length; i++)
            {
                if (GetT(type[i]) != null)
                {
                    GetT(type[i]).SetActive(true);
                }
            }
        }

        /// <summary>
        /// 不带参数打开界面（关闭其它）
        /// </summary>
        /// <param name="type"></param>
        public void OpenUIsCloseOther(UIType[] type)
        {
            OpenT(true, type, null);
            for (int i = 0; i < type.Length; i++)
            {
                if (GetT(type[i]) != null)
                {
                    GetT(type[i]).SetActive(true);
                }
            }
        }

        /// <summary>
        /// 关闭界面
        /// </summary>
        public void CloseUIAll()
        {
            CloseTAll();
        }

        /// <summary>
        /// 关闭界面
        /// </summary>
        /// <param name="type"></param>
        public void CloseUI(UIType type,float time=0)
        {
            // time is forwarded unchanged to CloseT; callers that omit it pass 0.
            CloseT(type, time);

        }



    }
}
