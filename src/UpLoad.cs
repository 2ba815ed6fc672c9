/*
 * Uploads files as multipart/form-data POST requests on a worker thread. If no upload is running,
 * each UpLoadFils overload resets the shared state, starts a thread running sendPost, and starts
 * two coroutines: one reports progress every frame, and the other waits for isUpLoad to turn false
 * and then gives comString to the completion callback. For a list, sendPost sends one item per
 * request and, after each 200 response, calls itself for the next index, so the files go one after
 * another. The thread and the coroutines share isUpLoad, progress, comString and the request and
 * stream fields without locks.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using System.Text;
using LitJson;
using System.Threading;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool.DownLoad;
using AssemblyCSharp.Assets.Tool;

public class UpLoad : Singleton<UpLoad>
{

    /// <summary>
    /// Both coroutines are kept so that Close can stop them.
    /// </summary>
    private IEnumerator proActionIE;
    private IEnumerator comActionIE;
    /// <summary>
    /// The current request and streams are fields so that Close can shut them from the main thread.
    /// </summary>
    private HttpWebRequest wr = null;
    private FileStream fileStream = null;
    private Stream rs = null;
    /// <summary>
    /// Prevents a second upload from starting while one runs. The overloads set it true, and
    /// sendPost or Close set it false; UpDataComplete polls it as the completion signal.
    /// </summary>
    private bool isUpLoad = false;
    /// <summary>
    /// This is the index of the list item in the current request. sendPost increments it before it
    /// calls itself again.
    /// </summary>
    private int upNum;
    /// <summary>
    /// A whole percent from 0 to 100, written by the worker and read every frame by UpDataProgress.
    /// </summary>
    private float progress=0;
    private System.Action<float> proAction;
    private System.Action<string> comAction;
    private Thread thread;
    /// <summary>
    /// For a list this holds the whole response body, and for a single file the msg field. On
    /// failure it stays empty.
    /// </summary>
    private string comString = "";
    //开启上传文件
    public void UpLoadFils<T>(NetWork _netWork, List<UpLoadAudioData> _filesData, System.Action<float> _progress, System.Action<string> _Action)
    {
        // A call made during a running upload is ignored, and neither of its callbacks is called.
        if (isUpLoad == false)
        {
            isUpLoad = true;
            upNum = 0;
            progress = 0;
            comString = "";
            proAction = _progress;
            comAction = _Action;
            thread = new Thread(() => // 创建线程执行
            {
                // sendPost does not call these callbacks itself. They reach the caller on the main
                // thread through proAction and comAction, which the coroutines read.
                sendPost(_netWork, _filesData, _progress, _Action);
            });
            thread.Start();
            proActionIE=UpDataProgress();
            CoroutineController.Instance.StartCoroutine(proActionIE);
            comActionIE = UpDataComplete();
            CoroutineController.Instance.StartCoroutine(comActionIE);
        }
    }
    //开启上传文件
    public void UpLoadFils<T>(NetWork _netWork, List<UpLoadShareData> _filesData, System.Action<float> _progress, System.Action<string> _Action)
    {
        // This follows the same flow as the audio overload, but with share items.
        if (isUpLoad == false)
        {
            isUpLoad = true;
            upNum = 0;
            progress = 0;
            comString = "";
            proAction = _progress;
            comAction = _Action;
            thread = new Thread(() => // 创建线程执行
            
            {
                sendPost(_netWork, _filesData, _progress, _Action);
            });
            thread.Start();
            proActionIE = UpDataProgress();
            CoroutineController.Instance.StartCoroutine(proActionIE);
            comActionIE = UpDataComplete();
            CoroutineController.Instance.StartCoroutine(comActionIE);
        }
    }

    /// <summary>
    /// This loop runs until Close stops it. After a successful upload, sendPost clears proAction,
    /// so the loop keeps running without reporting.
    /// </summary>
    public IEnumerator UpDataProgress()
    {
        while (true)
        {
            if (proAction!=null)
            {
                proAction(progress);
            }
            yield return new WaitForEndOfFrame();
        }
        
    }
    /// <summary>
    /// Completion is signalled by the worker setting isUpLoad back to false; on a non-200 response
    /// or a failed request comString stays empty, so the callback gets an empty result.
    /// </summary>
    public IEnumerator UpDataComplete()
    {
        while (isUpLoad)
        {
            yield return new WaitForEndOfFrame();
        }
        // This runs inside a coroutine on the main thread, so the callback may touch Unity
        // objects.
        if (comAction != null)
        {
            comAction(comString);
        }
    }


    //开启上传文件
    public void UpLoadFils<T>(NetWork _netWork, string _filesData, System.Action<float> _progress, System.Action<string> _Action)
    {
        // This overload uploads a single file path, which is sent under the form field "headImg"
        // without extra text fields.
        if (isUpLoad == false)
        {
            isUpLoad = true;
            upNum = 0;
            progress = 0;
            comString = "";
            proAction = _progress;
            comAction = _Action;
            thread = new Thread(() => // 创建线程执行
            {
                sendPost(_netWork, _filesData, _progress, _Action);
            });
            thread.Start();
            proActionIE = UpDataProgress();
            CoroutineController.Instance.StartCoroutine(proActionIE);
            comActionIE = UpDataComplete();
            CoroutineController.Instance.StartCoroutine(comActionIE);
        }
    }


    /// <summary>
    /// Builds and sends one multipart request on the worker thread. For lists, fileCount is taken
    /// from the list length; for a single file it is left at its default and not used.
    /// </summary>
    public void sendPost(NetWork _netWork, object _filesData, Action<float> _progress, Action<string> _Action, int fileCount = 0)
    {
        


        // 返回的结果
        string result = string.Empty;
        // 生成一个以时间16进制表示的分隔字符串
        string HEAD = "---------------------------" + DateTime.Now.Ticks.ToString("x");
        // 换行，'\r\n' = 换行符
        byte[] wrapBytes = Encoding.UTF8.GetBytes("\r\n--" + HEAD + "\r\n");
        // 创建 HttpWebRequest 实例，设置 ContentType 和 设置方法为 Post
        wr = (HttpWebRequest)WebRequest.Create(ResourcePool.GetNetWorkPath(_netWork));
        // 设置头类型 + boundary，boundary后也可以顺便带点什么。
        wr.ContentType = "multipart/form-data; boundary=" + HEAD;
        wr.Method = "POST";
        // The stored token goes into the header unchanged, with no scheme prefix.
        wr.Headers.Add("Authorization", Global.token);
        wr.Credentials = CredentialCache.DefaultCredentials;

        // 取出请求输入流，这儿就是连接上了，不过只能写不能读，http协议和tcp协议有点像，传输有方向的
        try
        {
            // The request stream is opened here. If that fails, the upload ends with isUpLoad
            // false and comString empty, so the completion callback gets "".
            rs = wr.GetRequestStream();
        }
        catch (Exception ex)
        {
            Debug.Log("文件上传失败:" + ex);
            isUpLoad = false;
            return;
        }


        // This is the template for a text field. With readNumber = 3 it gives the header, a blank
        // line and then "3". Each part is preceded by wrapBytes, which holds CRLF, "--", the
        // boundary and CRLF.
        string contentTypeTemp = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
        string strData = "";
        byte[] bufferData = null;

        // \r\n\r\n后为写入数据流的内容
        //\r\n--boundary\r\nkey = value

        // 文件路径
        string paramName;
        // 要传入的 name
        string fieldName = "files";
        // Only the item at upNum goes into this request, and its text fields are written before
        // the file part.
        if (_filesData is List<UpLoadAudioData>)
        {
            paramName = ((List<UpLoadAudioData>)_filesData)[upNum].files;
            fileCount = ((List<UpLoadAudioData>)_filesData).Count;
            {
                // 换行 
                rs.Write(wrapBytes, 0, wrapBytes.Length);
                strData = string.Format(contentTypeTemp, "readNumber", ((List<UpLoadAudioData>)_filesData)[upNum].readNumber);
                bufferData = Encoding.UTF8.GetBytes(strData);
                rs.Write(bufferData, 0, bufferData.Length);


                rs.Write(wrapBytes, 0, wrapBytes.Length);
                strData = string.Format(contentTypeTemp, "worksStage", ((List<UpLoadAudioData>)_filesData)[upNum].worksStage);
                bufferData = Encoding.UTF8.GetBytes(strData);
                rs.Write(bufferData, 0, bufferData.Length);


                rs.Write(wrapBytes, 0, wrapBytes.Length);
                strData = string.Format(contentTypeTemp, "worksId", ((List<UpLoadAudioData>)_filesData)[upNum].worksId);
                bufferData = Encoding.UTF8.GetBytes(strData);
                rs.Write(bufferData, 0, bufferData.Length);


                rs.Write(wrapBytes, 0, wrapBytes.Length);
                strData = string.Format(contentTypeTemp, "audioStage", ((List<UpLoadAudioData>)_filesData)[upNum].audioStage);
                bufferData = Encoding.UTF8.GetBytes(strData);
                rs.Write(bufferData, 0, bufferData.Length);


                rs.Write(wrapBytes, 0, wrapBytes.Length);
                strData = string.Format(contentTypeTemp, "playTime", ((List<UpLoadAudioData>)_filesData)[upNum].playTime);
                bufferData = Encoding.UTF8.GetBytes(strData);
                rs.Write(bufferData, 0, bufferData.Length);
            }
        }
        else if(_filesData is List<UpLoadShareData>)
        {
            paramName = ((List<UpLoadShareData>)_filesData)[upNum].files;
            fileCount = ((List<UpLoadShareData>)_filesData).Count;
            {
                // 换行 
                rs.Write(wrapBytes, 0, wrapBytes.Length);
                strData = string.Format(contentTypeTemp, "type", ((List<UpLoadShareData>)_filesData)[upNum].type);
                bufferData = Encoding.UTF8.GetBytes(strData);
                rs.Write(bufferData, 0, bufferData.Length);

                rs.Write(wrapBytes, 0, wrapBytes.Length);
                strData = string.Format(contentTypeTemp, "fileName", ((List<UpLoadShareData>)_filesData)[upNum].fileName);
                bufferData = Encoding.UTF8.GetBytes(strData);
                rs.Write(bufferData, 0, bufferData.Length);
            }
        }
        else
        {
            // The string is taken as a local file path.
            fieldName = "headImg";
            paramName = (string)_filesData;
        }

        // 用文件流打开希望发送的文件,发送文件到服务器
        // 打开希望发送的文件
        fileStream = null;
        try
        {
            if (_filesData is List<UpLoadAudioData>)
            {
                // Audio files are first decrypted with Global.fileKey into a sibling file ending
                // in "temp1". That copy is uploaded when Decrypt reports success, and the original
                // is uploaded otherwise.
                if (SystemIO.Decrypt(Global.fileKey, paramName, paramName + "temp1"))
                {
                    fileStream = new FileStream(paramName + "temp1", FileMode.Open, FileAccess.Read);
                }
                else//上传临时生成 文件  
                {
                    fileStream = new FileStream(paramName, FileMode.Open, FileAccess.Read);
                }
            }
            else
            {
                fileStream = new FileStream(paramName, FileMode.Open, FileAccess.Read);
            }
        }
        catch (Exception ex)
        {
            // If the file cannot be opened, fileStream stays null. The read below then throws into
            // its catch, and the request goes out with an empty file part.
            Debug.Log("文件读取失败:" + ex);
        }
        // 换行，'\r\n' = 换行符
        rs.Write(wrapBytes, 0, wrapBytes.Length);
        //name是上传图片的时候表单中相关的提交字段名，这里要跟后端字段名保持统一，filename是文件名，Content-Type后面添加文件类型
        string paraStr = string.Format("Content-Disposition: form-data; name=\"{0}\";filename=\"{1}\"" + "\r\n" + "Content-Type: multipart/form-data" + "\r\n\r\n", fieldName, SystemIO.GetFileName(paramName));
        byte[] paraHead = Encoding.UTF8.GetBytes(paraStr);
        rs.Write(paraHead, 0, paraHead.Length);


        // 文件开始位置
        // 创建一个缓冲区
        try
        {
            // 用来分段传次数据
            int buffSize = 1024;
            // The file is copied into the request in 1024-byte chunks, and progress is updated
            // after each chunk.
            byte[] buffer = new byte[buffSize];
            // 已读取的总字节数
            long contentLen = 0;
            // 每次读取到的大小
            int readSize = fileStream.Read(buffer, 0, buffSize);
            // 当读取结束
            while (readSize > 0)
            {
                // 写入以读取到的字节
                rs.Write(buffer, 0, readSize);
                // 累计读取到的字节数
                contentLen += readSize;
                if (_filesData is string)
                {
                    // For a single file, progress is the percent of bytes sent; 512 of 2048 bytes
                    // gives 25.
                    progress = (int)((float)contentLen / fileStream.Length * 100);
                }
                else
                {
                    // For a list, each file is an equal share of 100. For example, the second of 4
                    // files, half sent, gives (0.5 / 4 + 1 / 4) * 100 = 37.5, which is stored as
                    // 37.
                    progress = (int)((((float)contentLen / fileStream.Length) / fileCount + ((float)upNum / fileCount)) * 100);
                }
                // ---------进度条显示   进度= 已发送/总文件大小
                readSize = fileStream.Read(buffer, 0, buffSize);
            }
            // 关闭文件流
            fileStream.Close();

        }
        catch (Exception ex)
        {
            Debug.Log("文件上传失败:" + ex);
        }
        // The "temp1" copy is removed after every upload; only audio uploads create one.
        SystemIO.RemoveFile(paramName + "temp1");
        // 结束的分割符
        byte[] endBytes = Encoding.UTF8.GetBytes("\r\n--" + HEAD + "--" + "\r\n");
        // 写入表单数据结束的分割符
        rs.Write(endBytes, 0, endBytes.Length);
        // 关闭流，表单输入完成。
        rs.Close();

        // The response body is read as UTF-8. Any failure here leaves result empty.
        WebResponse webResponse = null;
        try
        {
            // 接收服务器返回结果
            webResponse = wr.GetResponse();
            Stream stream = webResponse.GetResponseStream();
            StreamReader sr = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
            result = sr.ReadToEnd();
            stream.Close();
            sr.Close();
        }
        catch (Exception)
        {
            if (webResponse != null)
            {
                webResponse.Close();
                webResponse = null;
            }
        }
        finally
        {
            if (wr != null)
            {
                // In the finally block the request is aborted and cleared whether or not the
                // response was read.
                wr.Abort();
                wr = null;
            }
        }
        if (fileStream != null)
        {
            fileStream.Close();

        }

        // This loop runs at most once because every branch returns; an empty result, meaning the
        // request failed, frees the uploader below.
        while (!string.IsNullOrEmpty(result))
        {
            BaseData jsonMessage = JsonMapper.ToObject<BaseData>(result);
            Debug.Log(result);
            Debug.Log(jsonMessage.code);
            // For list uploads a 200 code moves to the next item; other codes end the upload.
            if (jsonMessage.code == 200)
            {
                if (_filesData is List<UpLoadAudioData> || _filesData is List<UpLoadShareData>)
                {
                    int lastIndex = 0;
                    if (_filesData is List<UpLoadAudioData>)
                    {
                        lastIndex = ((List<UpLoadAudioData>)_filesData).Count - 1;
                    }
                    else if(_filesData is List<UpLoadShareData>)
                    {
                        lastIndex = ((List<UpLoadShareData>)_filesData).Count - 1;
                    }
                    // With items left, the next one is sent by recursion on the same thread, so N
                    // files nest N calls and progress starts again at upNum / fileCount.
                    if (upNum < lastIndex)
                    {
                        upNum++;
                        sendPost(_netWork, _filesData, _progress, _Action);
                        return;
                    }
                    else
                    {

                        // proAction is cleared and comString set before isUpLoad turns false, so
                        // UpDataComplete sees the final result.
                        proAction = null;
                        comString = result;
                        isUpLoad = false;
                        if (thread != null)
                        {
                            // Here the worker aborts its own thread, after the result fields are
                            // already set.
                            thread.Abort();
                        }
                        return;
                    }
                }
                else
                {
                    proAction = null;
                    // For a single file, the callback gets the server's msg field, not the whole
                    // body.
                    comString = jsonMessage.msg;
                    isUpLoad = false;
                    if (thread != null)
                    {
                        thread.Abort();
                    }
                    return;
                }
            }
            else
            {
                // A non-200 code frees the uploader for a new call; the callback gets an empty result.
                isUpLoad = false;
                return;
            }
        }
        // This line is reached only when result is empty, that is when the request failed or
        // returned no body.
        isUpLoad = false;
    }

    /// <summary>
    /// Cancels an upload from the main thread. It clears the flag and stops both coroutines, so no
    /// completion callback runs; it also closes the file and request streams and aborts the request
    /// and the worker.
    /// </summary>
    public void Close()
    {
        isUpLoad = false;
        if (proActionIE != null)
        {
            CoroutineController.Instance.StopCoroutine(proActionIE);
        }
        if (comActionIE != null)
        {
            CoroutineController.Instance.StopCoroutine(comActionIE);
        }
        if (fileStream != null)
        {
            fileStream.Close();
            fileStream = null;
        }
        if (rs != null)
        {
            rs.Close();
            rs = null;
        }
        if (wr != null)
        {
            wr.Abort();
            wr = null;
        }
        if (thread!=null)
        {
            thread.Abort();
        }
    }
}
