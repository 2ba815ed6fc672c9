/*
 * Sends HTTP POST and GET requests as coroutines on CoroutineController, files every request and
 * coroutine under the UIType that started it, and routes each JSON reply by its code field. Each
 * public send method first calls Close for its UIType, so a new request replaces any still running
 * for the same UI. Each one registers the type in webs before starting the coroutine, because the
 * coroutine body reads webs[_type] as soon as it starts. Replies are parsed with LitJson into T
 * and read as BaseData. Depending on the code, the reply goes to the callback, to the login
 * screen, or to an error popup that offers a retry.
 */
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using AssemblyCSharp.Assets.MVC;

namespace AssemblyCSharp.Assets.Tool
{
    public class WWWJson : Singleton<WWWJson>
    {
        /// <summary>
        /// Live requests for each UIType, which Close disposes. A key holds null until the first
        /// sendPost or sendGet for that type creates its list.
        /// </summary>
        private Dictionary<UIType, List<UnityWebRequest>> webs = new Dictionary<UIType, List<UnityWebRequest>>();
        /// <summary>
        /// Running coroutines for each UIType, including those started by retry actions. Close
        /// stops them so that no callback or popup runs for a closed UI.
        /// </summary>
        private Dictionary<UIType, List<System.Collections.IEnumerator>> webActions = new Dictionary<UIType, List<System.Collections.IEnumerator>>();
        /// <summary>
        /// Request timeout in seconds, copied to UnityWebRequest.timeout on each request.
        /// </summary>
        private int timeOut = 30;
        private List<UIType> webTypes;
        /// <summary>
        /// Serializes the LitJson data to UTF-8 JSON text and posts it as a raw application/json
        /// body.
        /// </summary>
        public void WWWPostJson<T>(UIType _type, NetWork _netWork, JsonData _data, Action<T> _Action)
        {
            Close(_type);
            System.Collections.IEnumerator ie = sendPost<T>(_type, _netWork, System.Text.Encoding.UTF8.GetBytes(_data.ToJson()), _Action);
            if (!webs.ContainsKey(_type))
            {

                // The key must exist before StartCoroutine. Unity runs a coroutine up to its first
                // yield at once, and sendPost indexes webs[_type] there, which would throw
                // KeyNotFoundException without this entry.
                webs.Add(_type, null);
            }
            if (!webActions.ContainsKey(_type))
            {
                List<System.Collections.IEnumerator> _list = new List<System.Collections.IEnumerator>();
                _list.Add(ie);

                webActions.Add(_type, _list);
            }
            else
            {
                webActions[_type].Add(ie);
            }
            // The coroutine runs on CoroutineController, not on this object. Close must call
            // StopCoroutine on that same instance.
            DDOLSingleton<CoroutineController>.Instance.StartCoroutine(ie);
        }
        /// <summary>
        /// Posts a WWWForm, which sendPost sends through UnityWebRequest.Post as form data instead
        /// of a JSON body.
        /// </summary>
        public void WWWPostJson<T>(UIType _type, NetWork _netWork, WWWForm _data, Action<T> _Action)
        {
            Close(_type);
            System.Collections.IEnumerator ie = sendPost<T>(_type, _netWork, _data, _Action);

            if (!webs.ContainsKey(_type))
            {
                webs.Add(_type, null);
            }
            if (!webActions.ContainsKey(_type))
            {
                List<System.Collections.IEnumerator> _list = new List<System.Collections.IEnumerator>();
                _list.Add(ie);

                webActions.Add(_type, _list);
            }
            else
            {
                webActions[_type].Add(ie);
            }
            DDOLSingleton<CoroutineController>.Instance.StartCoroutine(ie);
        }
        /// <summary>
        /// Posts an already built string, encoded as UTF-8 and labelled application/json.
        /// </summary>
        public void WWWPostJson<T>(UIType _type, NetWork _netWork, string _str, Action<T> _Action)
        {
            Close(_type);
            System.Collections.IEnumerator ie = sendPost<T>(_type, _netWork, System.Text.Encoding.UTF8.GetBytes(_str), _Action);

            if (!webs.ContainsKey(_type))
            {
                webs.Add(_type, null);
            }
            if (!webActions.ContainsKey(_type))
            {
                List<System.Collections.IEnumerator> _list = new List<System.Collections.IEnumerator>();
                _list.Add(ie);

                webActions.Add(_type, _list);
            }
            else
            {
                webActions[_type].Add(ie);
            }
            DDOLSingleton<CoroutineController>.Instance.StartCoroutine(ie);
        }
        /// <summary>
        /// _data is a query string without the leading '?'. For example, "id=3&amp;page=1" is sent
        /// to the path plus "?id=3&amp;page=1", appended as given with no escaping.
        /// </summary>
        public void WWWGetJson<T>(UIType _type, NetWork _netWork, string _data, Action<T> _Action)
        {
            Close(_type);
            System.Collections.IEnumerator ie = sendGet<T>(_type, _netWork, _data, _Action);

            if (!webs.ContainsKey(_type))
            {
                webs.Add(_type, null);
            }
            if (!webActions.ContainsKey(_type))
            {
                List<System.Collections.IEnumerator> _list = new List<System.Collections.IEnumerator>();
                _list.Add(ie);

                webActions.Add(_type, _list);
            }
            else
            {
                webActions[_type].Add(ie);
            }
            DDOLSingleton<CoroutineController>.Instance.StartCoroutine(ie);
        }

        /// <summary>
        /// _data must be a WWWForm or a byte[], or the byte[] cast fails. The retry actions capture
        /// this same _data, so a retry resends identical content.
        /// </summary>
        private System.Collections.IEnumerator sendPost<T>(UIType _type, NetWork _netWork, object _data, Action<T> _Action)
        {
            UnityWebRequest unityWeb;
            if ((_data is WWWForm))
                unityWeb = UnityWebRequest.Post(ResourcePool.GetNetWorkPath(_netWork), (WWWForm)_data);
            else
            {
                unityWeb = new UnityWebRequest(ResourcePool.GetNetWorkPath(_netWork), "POST");
              
                unityWeb.uploadHandler = new UploadHandlerRaw((byte[])_data);
                unityWeb.SetRequestHeader("Content-Type", "application/json");
            }
            // The list is created here because the public methods store null under the key.
            if (webs[_type] == null)
            {
                webs[_type] = new List<UnityWebRequest>();
            }
            // Registered before sending so that Close can dispose the request while it is in
            // flight.
            webs[_type].Add(unityWeb);
            Debug.Log(ResourcePool.GetNetWorkPath(_netWork));
            unityWeb.timeout = timeOut;
          
            // The header is read from Global.token each time a request is built, retries included.
            unityWeb.SetRequestHeader("Authorization", Global.token);
            unityWeb.downloadHandler = new DownloadHandlerBuffer();
            yield return unityWeb.SendWebRequest();
            Debug.Log(unityWeb.downloadHandler.text);
            // Only a non-empty body is parsed. A timeout, connection failure or empty reply goes
            // straight to the retry popup. An HTTP error status that still carries a body is
            // parsed like any other reply.
            if (unityWeb.isDone && !string.IsNullOrEmpty(unityWeb.downloadHandler.text))
            {
               
                    
                    
                    T t = JsonMapper.ToObject<T>(unityWeb.downloadHandler.text);
                    // T is expected to derive from BaseData. Otherwise the as-cast yields null and
                    // reading code throws.
                    BaseData _base = t as BaseData;
                    // Codes 200, 501 and 506 all reach the callback, so the callback must check
                    // code itself if it treats them differently.
                    if (_base.code == 200||_base.code==501|| _base.code == 506)                //正常
                    {
                       
                        _Action(t);

                    }
                    else if (_base.code == 100 || _base.code == 101 || _base.code == 102 || _base.code == 401)
                    {
                   
                    // On an auth code, the saved and in-memory tokens are cleared and the UserData
                    // component is removed before the login screen replaces the other UIs.
                    PlayerPrefs.SetString("token", "");
                   
                    Global.token = "";
                    GameObject.Destroy(DDOLSingleton<CoroutineController>.Instance.GetComponent<UserData>());
                    UIManager.Instance.OpenUICloseOther(UIType.Login);
            }
                    else
                    {
                        // Any other code, for example 404, shows the server's msg first and then
                        // the network error popup with a retry.
                        UIManager.Instance.OpenUI(UIType.HintInfoPopUp, _base.msg);
                    // The retry builds a fresh coroutine with the same arguments and records it in
                    // webActions so that Close can stop it. This requires both keys for _type to
                    // still exist when the retry is clicked.
                    Action _retry = delegate {
                        
                       System.Collections.IEnumerator e = sendPost<T>(_type, _netWork, _data, _Action);
                       webActions[_type].Add(e);
                       DDOLSingleton<CoroutineController>.Instance.StartCoroutine(e);
                    };
                    UIManager.Instance.OpenUI(UIType.NetWorkError, _retry);
            }
            }
            else
            {
                // With no usable reply, only the retry popup is shown, without a server message.
                Action _retry = delegate {

                   
                    System.Collections.IEnumerator e = sendPost<T>(_type, _netWork, _data, _Action);
                    webActions[_type].Add(e);
                  
                    DDOLSingleton<CoroutineController>.Instance.StartCoroutine(e);
                };
                UIManager.Instance.OpenUI(UIType.NetWorkError, _retry);
            }

		
        }
        /// <summary>
        /// Follows the same flow as sendPost, but the URL carries the query string and the raw
        /// reply text is stored in jsonString before dispatch.
        /// </summary>
        private System.Collections.IEnumerator sendGet<T>(UIType _type, NetWork _netWork, string _data, Action<T> _Action)
        {
            UnityWebRequest unityWeb = new UnityWebRequest(ResourcePool.GetNetWorkPath(_netWork) + "?" + _data, "GET");
			if (webs[_type] == null)
			{
				webs[_type] = new List<UnityWebRequest> ();
			}
            webs[_type].Add(unityWeb);

            unityWeb.timeout = timeOut;
            unityWeb.SetRequestHeader("Content-Type", "application/json");
            
            unityWeb.SetRequestHeader("Authorization", Global.token);
            unityWeb.downloadHandler = new DownloadHandlerBuffer();
			yield return unityWeb.SendWebRequest ();             
			Debug.Log (unityWeb.url+":"+unityWeb.downloadHandler.text);  
            if (unityWeb.isDone && !string.IsNullOrEmpty(unityWeb.downloadHandler.text))
            {
                T t = JsonMapper.ToObject<T>(unityWeb.downloadHandler.text);
                BaseData _base = t as BaseData;
                // The unparsed reply stays available to the callback alongside the mapped fields.
                _base.jsonString = unityWeb.downloadHandler.text;
                if (_base.code == 200 || _base.code == 501 || _base.code == 506)                //正常
                {
                    _Action(t);
                }
                else if (_base.code == 100 || _base.code == 101 || _base.code == 102||_base.code==401)
                {
                    UIManager.Instance.OpenUICloseOther(UIType.Login);
                }
                else
                {

                    UIManager.Instance.OpenUI(UIType.HintInfoPopUp, _base.msg);
                    Action _retry = delegate {

						System.Collections.IEnumerator e = sendGet<T> (_type, _netWork, _data, _Action);
						webActions [_type].Add (e);
                        DDOLSingleton<CoroutineController>.Instance.StartCoroutine(e);
                    };
                    UIManager.Instance.OpenUI(UIType.NetWorkError, _retry);
                }
            }
            else
            {
                Action _retry = delegate {
					System.Collections.IEnumerator e = sendGet<T> (_type, _netWork, _data, _Action);
					webActions [_type].Add (e);
                    DDOLSingleton<CoroutineController>.Instance.StartCoroutine(e);
                };
                UIManager.Instance.OpenUI(UIType.NetWorkError, _retry);
            }

        }

		/// <summary>
		/// Cancels everything issued for _type: it disposes each tracked request, stops each
		/// tracked coroutine, then drops both keys. Because the coroutine is stopped, its callback
		/// and popups never run. A type with no entries is left untouched.
		/// </summary>
		public void Close(UIType _type)
        {
            if (webs.ContainsKey(_type)) {
                for (int i = 0; i < webs[_type].Count; i++)
                {
                    if ((webs [_type] [i]) != null)
                    {
                        webs[_type][i].Dispose();
                        webs[_type][i] = null;
                    }
                   
                }
            }
			if (webActions.ContainsKey(_type)) {
                for (int i = 0; i < webActions[_type].Count; i++)
                {
                    if ((webActions[_type][i]) != null)
                    {
                        DDOLSingleton<CoroutineController>.Instance.StopCoroutine(webActions[_type][i]);
                        webActions[_type][i] = null;
                    }

                }
                
			}
			// With the keys gone, the next send for this type starts with new lists.
			webActions.Remove (_type);
			webs.Remove (_type);
        }
    }
}
