/*
 * Downloads one or more files from a fixed server into per-id local directories, encrypting each
 * file before it is written, and keeps callers from fetching the same path twice at once.
 * DownLoadRes fills a stack of pending files and starts the DownLoad coroutine on the shared
 * CoroutineController. DownLoad pops each file, reports progress, saves it on a worker thread,
 * then calls that path's waiters and finally the job's callback. State shared across instances
 * lives in ResourcePool: downReqMap marks paths in flight and later holds their request, and
 * downReqAction holds other callers' callbacks for those paths.
 */
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool.DownLoad;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;

namespace AssemblyCSharp.Assets.Tool
{
    /// <summary>
    /// Each DownLoadRes call clears stPool and replaces progress and Complete, which the running
    /// coroutine also reads, so one instance handles one job at a time.
    /// </summary>
    public class DownLoadFile
    {
        //存储自身协程
        private IEnumerator ie_downLoad = null;
        /// <summary>
        /// Kept per file so StopDownLoad can dispose the request in flight.
        /// </summary>
        private UnityWebRequest www = null;
        private AsyncOperation request = null;
        /// <summary>
        /// Worker that writes the current file; kept so StopDownLoad can abort it.
        /// </summary>
        private Thread thread = null;
        //正在下载的文件
        private InfoData current = null;
        //多文件下载池
        private Stack<InfoData> stPool = new Stack<InfoData>();
        //下载完成集合
        private List<Action> completes = new List<Action>();
        private bool isComplete = false;
        public bool isDownLoad = false;
        /// <summary>
        /// Receives the number of files still waiting in the stack and the current file's progress
        /// from 0 to 1.
        /// </summary>
        private Action<int,float> progress = null;
        private Action<string, string> Complete = null;
        private string error = "";
        /// <summary>
        /// 下载单个的时候调用的方法
        /// </summary>
        public void DownLoadRes(string downPath, string id,Action<int, float> _progress, Action<string, string> _complete)
        {
            stPool.Clear();
            progress = _progress;
            Complete = _complete;
            // The directory is created even when nothing ends up being downloaded.
            SystemIO.SaveDirectory(ResourcePool.GetDownLoadFileDirectory(id));
            if (!string.IsNullOrEmpty(downPath))
            {
                if (!ResourcePool.downReqMap.ContainsKey(downPath))
                {
                    // A file already on disk in the id's directory, matched by the file name of
                    // downPath, is not fetched again; with nothing pushed, Complete(null, "") runs
                    // below.
                    if (!SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(id) + SystemIO.GetFileName(downPath)))
                    {
                        stPool.Push(new InfoData(downPath, ResourcePool.GetDownLoadFileDirectory(id)));
                        // The path is marked as in progress until it is fetched, so later requests
                        // for it wait instead of fetching again.
                        ResourcePool.downReqMap.Add(downPath, null);
                    }
                }
                else
                {
                    if (!ResourcePool.downReqAction.ContainsKey(downPath))
                    {
                        ResourcePool.downReqAction.Add(downPath, new List<Action<string, string>>());
                    }
                    // A second caller for a path already in progress is only queued here; the
                    // owning job's DownLoad runs this callback once that file is done.
                    ResourcePool.downReqAction[downPath].Add(_complete);
                    return;
                }
            }
            // When downPath is empty or its file is already saved, the callback fires at once with
            // a null path and an empty error.
            if (stPool.Count > 0)
            { 
                ie_downLoad = DownLoad(Complete);
                DDOLSingleton<CoroutineController>.Instance.StartCoroutine(ie_downLoad);
            }
            else 
            {
                Complete(null, "");
            }
        }
        /// <summary>
        /// 下载多个的时候调用的方法
        /// </summary>
        public int DownLoadRes(List<FileInfoData> paths, Action<int,float> _progress, Action<string,string> _complete)
        {
            stPool.Clear();
            progress = _progress;
            Complete = _complete;
            for (int i = 0; i < paths.Count; i++)
            {
                if (!string.IsNullOrEmpty(paths[i].webPath))
                {
                    SystemIO.SaveDirectory(ResourcePool.GetDownLoadFileDirectory(paths[i].id));
                    // Paths already in downReqMap are skipped with no waiter added, so this job's
                    // Complete does not wait for them; files already saved are skipped as well.
                    if (!ResourcePool.downReqMap.ContainsKey(paths[i].webPath))
                    {
                        if (!SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(paths[i].id) + SystemIO.GetFileName(paths[i].webPath)))
                        {
                            stPool.Push(new InfoData(paths[i].webPath, ResourcePool.GetDownLoadFileDirectory(paths[i].id)));
                            ResourcePool.downReqMap.Add(paths[i].webPath, null);
                        }
                    }
                }
            }
            // Because stPool is a stack, files are fetched in reverse list order; for paths A, B,
            // C the order is C, B, A.
            if (stPool.Count > 0)
            {
                ie_downLoad = DownLoad(Complete);
                DDOLSingleton<CoroutineController>.Instance.StartCoroutine(ie_downLoad);
            }
            else
            {
                Complete(null, "");
            }
            // StartCoroutine runs DownLoad up to its first yield before returning, and that pops
            // the first file, so this count is the number of files still waiting after that pop.
            return stPool.Count;
        }

        /// <summary>
        /// Works through stPool one file at a time until it is empty; complete is the Complete
        /// captured when the job began.
        /// </summary>
        private IEnumerator DownLoad(Action<string,string> complete)
        {
            InfoData _infoData = null;
            isDownLoad = true;
            error = "";
            if (stPool != null && stPool.Count > 0)
            {
                do
                {
                    // current lets StopDownLoad free the marker of the file in flight.
                    _infoData = current = stPool.Pop();
                    string fileName = SystemIO.GetFileName(_infoData.webPath);
                    Debug.Log("https://files.example/server/" + _infoData.webPath);
                    using (www = UnityWebRequest.Get("https://files.example/server/" + _infoData.webPath))
                    {
                        request = www.SendWebRequest();
                        // The null marker is replaced by the live request, so the map both shows
                        // the path is in flight and gives access to its request.
                        ResourcePool.downReqMap[_infoData.webPath] = www;
                        while (!request.isDone)
                        {
                            if (progress != null)
                            {
                                // With three files queued, the first file popped reports 2 here.
                                progress(stPool.Count, request.progress);
                            }
                            yield return null;
                        }
                        // On failure the marker is removed so a later call can try the path again,
                        // its waiters get the error, and the loop goes on to the next file.
                        if (www.isHttpError || www.isNetworkError)
                        {
                            error = "下载失败:" + _infoData.webPath;
                            ResourcePool.downReqMap.Remove(_infoData.webPath);
                            CallWaiters(_infoData.webPath, error);
                        }
                        else
                        {
                            if (progress != null)
                            {
                                progress(stPool.Count, 1);
                            }
                            // These locals are copied so the thread's lambda captures this file's
                            // values rather than _infoData, which changes on the next pass.
                            byte[] bytes = www.downloadHandler.data;
                            string _path = _infoData.path;
                            string _fileName = fileName;
                            thread = new Thread(() =>
                            {
                                // The bytes are encrypted with Global.fileKey before writing, so
                                // the saved file is not the raw download.
                                SystemIO.SaveFile(SystemIO.Encrypt(bytes, Global.fileKey), _path, _fileName);
                            });
                            thread.Start();
                            // The file is written in full before the thread is let go.
                            while (thread.IsAlive)
                            {
                                yield return new WaitForEndOfFrame();
                            }
                            yield return new WaitForSeconds(0.2f);
                            thread.Abort();
                            thread = null;
                            // The marker is removed only after the write has finished, so no
                            // caller sees the path as free while its file is half written.
                            ResourcePool.downReqMap.Remove(_infoData.webPath);
                            CallWaiters(_infoData.webPath, "");
                        }
                    }
                } while (stPool.Count > 0);
                current = null;
            }
            www.Dispose();
            www = null;
            isDownLoad = false;
            if (complete != null) {
                // complete runs once every file is done, with the last failure message or an empty
                // error; waiters were told as each of their files was done.
                if (error != "")
                {
                    Debug.Log(error);
                }
                // _infoData here is the last file popped, which is the first one pushed.
                complete(_infoData.webPath,error);
            }
        }

        /// <summary>
        /// Calls every callback queued for webPath, then empties the list but keeps the key, so
        /// later waiters reuse the same list.
        /// </summary>
        private static void CallWaiters(string webPath, string error)
        {
            if (ResourcePool.downReqAction.ContainsKey(webPath) && ResourcePool.downReqAction[webPath] != null)
            {
                for (int i = 0; i < ResourcePool.downReqAction[webPath].Count; i++)
                {
                    ResourcePool.downReqAction[webPath][i](webPath, error);
                }
                ResourcePool.downReqAction[webPath].Clear();
            }
        }

        /// <summary>
        /// Stops the coroutine before disposing www and aborting the save thread; neither Complete
        /// nor queued waiters are called here.
        /// </summary>
        public void StopDownLoad()
        {
            isDownLoad = false;
            // Only this job's paths are freed; other jobs keep their markers and waiters.
            if (current != null)
            {
                ResourcePool.downReqMap.Remove(current.webPath);
                current = null;
            }
            // Pending files stay in stPool; the next DownLoadRes call clears it.
            foreach (InfoData _infoData in stPool)
            {
                ResourcePool.downReqMap.Remove(_infoData.webPath);
            }
            if (ie_downLoad != null)
            {
                DDOLSingleton<CoroutineController>.Instance.StopCoroutine(ie_downLoad);
                ie_downLoad = null;
            }
            if (www != null)
            {
                www.Dispose();
                www = null;
            }
            if (thread != null)
            {
                thread.Abort();
                thread = null;
            }
        }

        /// <summary>
        /// Holds a file's server-relative path and the local directory it is saved into; both are
        /// fixed at construction.
        /// </summary>
        private class InfoData
        {
            public string webPath { get; private set; }
            public string path { get; private set; }
            public InfoData(string _webPath, string _path)
            {
                webPath = _webPath;
                path = _path;
            }
        }
    }
}
