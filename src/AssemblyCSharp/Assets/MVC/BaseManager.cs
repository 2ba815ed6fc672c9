/*
 * Tracks objects opened under keys of type T, keeping single instances in tDic and repeated
 * instances in tsDic. Opening pushes InfoData requests onto tOpens, and AsyncLoadData turns them
 * into prefabs instantiated from Resources. When closing, objects carrying a BaseUI<T> go through
 * Release, and their tDic entry is removed once they report Closing; other objects are destroyed
 * at once. All three collections exist only after Init has run.
 */
using System;
using UnityEngine;
using System.Collections;
using AssemblyCSharp.Assets.Tool;
using System.Collections.Generic;
namespace AssemblyCSharp.Assets.MVC
{
    /// <summary>
    /// UIManager基类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    // 窗体管理类,T表示枚举类型
	public class BaseManager<T> : Singleton<BaseManager<T>>
	{
		#region 实例成员
		// 存储格式
		// 1. 窗体预设的存储结构
		private Dictionary<T, GameObject> tDic;
		/// <summary>
		/// Keys with several live instances, filled only by OpenTs through the array branch of
		/// AsyncLoadData.
		/// </summary>
		private Dictionary<T, List<GameObject>> tsDic;
		//存储打开集合
		private Stack<InfoData<T>> tOpens;


		public override void Init()
		{
			// 1. 窗体预设的存储结构
			tDic = new Dictionary<T, GameObject>();
			tsDic = new Dictionary<T, List<GameObject>>();
			tOpens = new Stack<InfoData<T>>();
		}
        /// <summary>
        /// 获取指定的T传入数据类型GameObject
        /// </summary>
        /// <param name="_TData"></param>
        /// <returns></returns>
        protected GameObject GetT(T _TData)
        {
            GameObject _TObj = null;
            // Gives null for an unknown key and also for a key OpenT has reserved whose load is
            // pending or failed.
            if (!tDic.TryGetValue(_TData, out _TObj))
                return null;
            return _TObj;
        }
        /// <summary>
        /// 获取指定的T传入T2数组List<GameObject>
        /// </summary>
        /// <param name="_TsData"></param>
        /// <returns></returns>
        protected List<GameObject> GetTs(T _TsData)
        {
            List<GameObject> _TsObj = null;
            if (!tsDic.TryGetValue(_TsData, out _TsObj))
                return null;
            return _TsObj;
        }
        /// <summary>
        /// 获取所有元素
        /// </summary>
        /// <returns></returns>
        protected List<GameObject> GetTAll()
        {
            // Skips nulls, which covers reserved keys and objects already destroyed, since Unity's
            // == treats a destroyed object as null.
            List<GameObject> _tList = new List<GameObject>();
            foreach (GameObject item in tDic.Values)
            {
                if (item != null)
                {
                    _tList.Add(item);
                }
            }
            return _tList;
        }
        #region 打开UI
        /// <summary>
        /// 打开方式指定传入类型和第数量，使用时选择性用关闭；可传入数据
        /// </summary>
        /// <param name="_isCloseOthers"></param>
        /// <param name="_TsData"></param>
        /// <param name="_params"></param>
        protected void OpenT(bool _isCloseOthers, T[] _TsData, params object[] _params)
        {
            // 关闭其它
            if (_isCloseOthers)
                CloseTAll();
            for (int i = 0; i < _TsData.Length; i++)
            {
                T _tData = _TsData[i];
                // A key already present is skipped, so a second open keeps one instance; the null
                // value added below claims the key before its prefab exists.
                if (!tDic.ContainsKey(_tData))//T类型存储字典
                {
                    string _resPath = ResourcePool.GetFileRes(_tData.ToString());
                    tOpens.Push(new InfoData<T>(_tData, _resPath, _params));
                    tDic.Add(_tData, null);
                }
            }
            if (tOpens.Count > 0)
            {
                // Unity runs a coroutine up to its first yield inside StartCoroutine, and
                // AsyncLoadData only yields after the stack is empty, so every pending load
                // finishes before this call returns.
                DDOLSingleton<CoroutineController>.Instance.StartCoroutine(AsyncLoadData(false));
            }
        }
        /// <summary>
        /// 异步加载
        /// </summary>
        /// <returns></returns>
        private IEnumerator<int> AsyncLoadData(bool isArray = false)
        {
            // isAdd is true only while the request stack is being drained.
            isAdd = true;
            // 读取数据
            InfoData<T> _info = null;
            UnityEngine.Object _obj = null;
            GameObject _winObj = null;
            if (tOpens != null)
                while (tOpens.Count > 0)
                {
                    // Stack order: the request pushed last is built first, so OpenT with keys A
                    // then B instantiates B before A.
                    _info = tOpens.Pop();
                    _obj = Resources.Load(_info.path);
                    // When Resources.Load finds nothing the request is only logged; an OpenT key
                    // then keeps its null entry and is skipped by later opens until CloseT or
                    // CloseTAll removes it.
                    if (_obj != null)
                    {
                        _winObj = UnityEngine.Object.Instantiate(_obj) as GameObject;
                        // Only requests whose key is a UIType start active; all others are created
                        // inactive.
                        _winObj.SetActive(_info.isUI);
                        // Instantiate names the copy after its source plus "(Clone)", seven
                        // characters, which this strips: "Login(Clone)" becomes "Login".
                        _winObj.name = _winObj.name.Substring(0, _winObj.name.Length - 7);
                        //把打开的UI传过去
                        BaseUI<T> _winUI = _winObj.GetComponent<BaseUI<T>>();
                        if (null != _winUI)
                        {
                            _winUI.SetUIWhenOpening(_info.data);
                        }
                        // true only for OpenTs requests, which append to a list per key; OpenT
                        // requests overwrite their null reservation in tDic.
                        if (isArray)
                        {
                            List<GameObject> obj = null;
                            tsDic.TryGetValue(_info.type, out obj);
                            if (obj == null)
                            {
                                obj = new List<GameObject>();
                                tsDic.Add(_info.type, obj);
                            }
                            obj.Add(_winObj);
                        }
                        else
                        {
                            // 将数据重新加入管理类存储
                            tDic[_info.type] = _winObj;
                        }
                    }
                    else
                    {
                        // 提示开启失败
                        Debug.Log(_info.type + "开启失败");
                    }
                     
               }
            isAdd = false;
            yield return 0;
        }
        /// <summary>
        /// 开启多个相同UI
        /// </summary>
        /// <param name="_TData"></param>
        /// <param name="_num"></param>
        /// <param name="_params"></param>
        protected void OpenTs(T _TData, int _num, params object[] _params)
        {
            // Zero only logs a hint; nothing is pushed, so no load starts.
            if(_num == 0) {
                Debug.Log("请使用UIManager");
            }
            // Uses GetFileResContent instead of the GetFileRes used by OpenT, and resolves the
            // path once for all copies.
            string _resPath = ResourcePool.GetFileResContent(_TData.ToString());
            for (int i = 0; i < _num; i++) {
                tOpens.Push(new InfoData<T>(_TData, _resPath, _params));
            }
            if (tOpens.Count > 0)
            {
                DDOLSingleton<CoroutineController>.Instance.StartCoroutine(AsyncLoadData(true));
            }
        }
        #endregion 打开UI

        #region 关闭UI
        /// <summary>
        /// 关闭所有UI
        /// </summary>
        protected void CloseTAll()
        {
            // Keys are copied first because entries are removed inside the loop; a key whose name
            // equals WhiteList.uiWhiteList stays open.
            List<T> _tDatas = new List<T>(tDic.Keys);
            foreach (T _data in _tDatas) {
                if (_data.ToString() != WhiteList.uiWhiteList) {
                    GameObject _go = tDic[_data];
                    CloseT(_data, _go);
                    // Removed at once even for a view still releasing; the later removal in
                    // CloseUIHandler then finds nothing, which Dictionary.Remove allows.
                    tDic.Remove(_data);
                }
            }
        }
        /// <summary>
        /// 关闭指定的传入数据类型GameObject
        /// </summary>
        /// <param name="_TData"></param>
        /// <param name="time"></param>
        protected void CloseT(T _TData, float time = 0.0f)
        {
            GameObject _TObj = null;
            if (!tDic.TryGetValue(_TData, out _TObj))
                return;
            CloseT(_TData, _TObj, time);
        }
        /// <summary>
        /// 关闭指定的传入数据类型GameObject
        /// </summary>
        /// <param name="_TData"></param>
        /// <param name="_TObj"></param>
        /// <param name="time"></param>
        private void CloseT(T _TData, GameObject _TObj, float time = 0.0f)
        {
            // A null value is a reservation or a failed load; removing it lets the key be opened
            // again.
            if (_TObj == null)
            {
                tDic.Remove(_TData);
                return;
            }
            BaseUI<T> _View = _TObj.GetComponent<BaseUI<T>>();
            if (_View != null)
            {
                // The entry stays until the view raises Closing; CloseUIHandler then removes it
                // and unsubscribes itself.
                _View.stateChanged += CloseUIHandler;
                _View.Release(time);
            }
            else
            {
                // Objects without a BaseUI<T> are destroyed and forgotten in the same call.
                UnityEngine.Object.Destroy(_TObj);
                tDic.Remove(_TData);
            }
        }
            /// <summary>
            /// 关闭多个含有该类型
            /// </summary>
            protected void CloseTsAll()
            {
                List<T> _tsDatas = new List<T>(tsDic.Keys);
                foreach (T _data in _tsDatas)
                {
                    List<GameObject> _goList = tsDic[_data];
                    CloseTs(_data, _goList);
                }
                tsDic.Clear();
            }
            /// <summary>
            /// 指定的传入数据类型List<GameObject>
            /// </summary>
            /// <param name="_TsData"></param>
            protected void CloseTs(T _TsData)
            {
                List<GameObject> _TsObj = null;
                if (!tsDic.TryGetValue(_TsData, out _TsObj))
                    return;
                CloseTs(_TsData, _TsObj);
            }
            /// <summary>
            /// 指定的传入数据类型List<GameObject>
            /// </summary>
            /// <param name="_TsData"></param>
            /// <param name="_TsObj"></param>
            private void CloseTs(T _TsData, List<GameObject> _TsObj)
            {
                if (_TsObj == null)
                {
                    tsDic.Remove(_TsData);
                    return;
                }

                // Each instance is released with the default delay, and the key is dropped from
                // tsDic right after the loop.
                for (int i = 0; i < _TsObj.Count; i++)
                {
                    BaseUI<T> _View = _TsObj[i].GetComponent<BaseUI<T>>();
                    if (_View != null)
                    {
                        _View.stateChanged += CloseUIHandler;
                        _View.Release();
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(_TsObj[i]);
                    }
                }
                tsDic.Remove(_TsData);
            }

        #endregion 关闭UI
        private void CloseUIHandler(object _Tobj, UIState _newState, UIState _oldState)
        {
            // Only the change to Closing acts; other state changes leave the entries as they are.
            if (_newState == UIState.Closing)
            {
                BaseUI<T> _TUI = _Tobj as BaseUI<T>;
                // Removes the tDic entry for the view's type, also when the view came from a tsDic
                // list.
                tDic.Remove(_TUI.GetUIType());

                if (_TUI != null) _TUI.stateChanged -= CloseUIHandler;
            }
        }
		// 数据结构
		private class InfoData<T1>
		{
			public bool isUI=false;
			public T1 type { get; private set; }
			public string path { get; private set; }
			public System.Object[] data { get; private set; }
            //type-object名字,path-资源文件信息,data-打开时传入的数据
			public InfoData(T1 _type, string _path, params System.Object[] _data)
			{
				// The boxed key is tested against UIType, so isUI is true only when T is UIType.
				if (_type is UIType) { isUI =true;}
				type = _type;
				path = _path;
				data = _data;
			}
		}
        protected bool isAdd;
        #endregion
    }
}
