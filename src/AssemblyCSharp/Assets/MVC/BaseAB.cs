/*
 * Loads GameObject prefabs from encrypted AssetBundle files on disk and keeps them in the shared
 * abGameObject cache keyed by file path. LoadAB fetches one prefab, and PreloadAB fetches a list
 * one entry after another before calling back once. Both run as coroutines on the persistent
 * CoroutineController. Each load reads the file, decrypts it with Global.fileKey, loads the bundle
 * from memory, takes the named asset, caches it and unloads the bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp.Assets.Tool.DownLoad;
namespace AssemblyCSharp.Assets.MVC
{
    public class BaseAB : Singleton<BaseAB> {
        private IEnumerator ie_LoadAB;
        /// <summary>
        /// The key is the bundle path only, so a later request for the same path with another asset
        /// name gets the object cached first.
        /// </summary>
        private Dictionary<string, GameObject> abGameObject = new Dictionary<string, GameObject>();
        #region  加载图片和预制体
        public void LoadAB(string _url,string _name, Action<GameObject> _Action)
        {
            // On a cache hit the callback runs at once, before LoadAB returns; otherwise it runs
            // later from the coroutine.
            if (abGameObject.ContainsKey(_url))
            {
                _Action(abGameObject[_url]);
                return;
            }
            ie_LoadAB = Load(_url, _name, _Action);
            DDOLSingleton<CoroutineController>.Instance.StartCoroutine(ie_LoadAB);
        }
        IEnumerator Load(string _url,string _name, Action<GameObject> _Action) {
            
            byte[] _bytes = SystemIO.Decrypt(SystemIO.ReadFileOfByte(_url), Global.fileKey);
            AssetBundleCreateRequest request = AssetBundle.LoadFromMemoryAsync(_bytes);
            yield return request;
            GameObject _obj = null;
            try
            {
                AssetBundle bundle = request.assetBundle;
                _obj = bundle.LoadAsset<GameObject>(_name);
                // Checked again because another load of the same path may have finished while this
                // one waited on the request.
                if (!abGameObject.ContainsKey(_url))
                {
                    abGameObject.Add(_url, _obj);
                }
                // Unload(false) frees the bundle's own data but keeps objects already loaded from
                // it, so the cached prefab stays usable.
                bundle.Unload(false);
            }
            catch (System.Exception e)
            {
                Debug.Log(e + _url + "加载出错");
            }
            // Also runs after a failure, then with null, so the caller always gets an answer.
            _Action(_obj);
        }
        IEnumerator preLoadAction;
        public void PreloadAB(List<string> _Files,Action callback) {

            if (_Files.Count < 1) { callback(); return; }

            preLoadAction = LoadAllAB( _Files,callback);
            DDOLSingleton<CoroutineController>.Instance.StartCoroutine(preLoadAction);
        }
        IEnumerator LoadAllAB(List<string> _Files, Action _Action) {
            for (int i = 0; i < _Files.Count; i++) {
                string[] temp = _Files[i].Split('*');
                string[] temp1 = temp[0].Split('/');
                // Example: "ui/hero/idle*2" is cut at the first '*' to "ui/hero/idle", giving the
                // path "ui/hero/idle.spine" and the asset name "idle"; LoadAB hits this cache
                // entry only when given that full path with the extension.
                string _url = temp[0] + ".spine";
                 
                string _name = temp1[temp1.Length - 1];
                if (!abGameObject.ContainsKey(_url))
                {
                    byte[] _bytes = SystemIO.Decrypt(SystemIO.ReadFileOfByte(_url), Global.fileKey);
                    AssetBundleCreateRequest request = AssetBundle.LoadFromMemoryAsync(_bytes);
                    yield return request;
                    try
                    {
                        AssetBundle bundle = request.assetBundle;
                        GameObject _obj = bundle.LoadAsset<GameObject>(_name);
                        if (!abGameObject.ContainsKey(_url))
                        {
                            abGameObject.Add(_url, _obj);
                        }
                        bundle.Unload(false);
                    }
                    catch (System.Exception e)
                    {
                        Debug.Log(e + _url + "加载出错");
                    }
                }
            }
            // Called once every entry has been tried, including ones that failed and were only
            // logged.
            _Action();
        }
        #endregion
    }
}
