// Stand-in for the Unity engine (not Unity): UnityWebRequest does real HTTP(S) with HttpWebRequest on a
// worker thread and reads file:// URLs; it accepts any server certificate.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Unity's UnityWebRequestAsyncOperation also has a webRequest property. This one adds nothing,
    /// so only AsyncOperation's isDone and progress are available, and Fetch's read loop sets
    /// progress.
    /// </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        internal static int inFlight;
        static UnityWebRequest()
        {
            ServicePointManager.ServerCertificateValidationCallback = delegate { return true; };
            ServicePointManager.DefaultConnectionLimit = 64;
        }

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        UnityWebRequestAsyncOperation operation;
        volatile HttpWebRequest http;
        volatile bool aborted;

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public bool isDone { get { return operation != null && operation.isDone; } }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() }; }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer(), uploadHandler = new UploadHandlerRaw(formData.data) };
            foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }
        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            operation = new UnityWebRequestAsyncOperation();
            Interlocked.Increment(ref inFlight);
            new Thread(Run) { IsBackground = true }.Start();
            return operation;
        }

        void Run()
        {
            try
            {
                byte[] body = url.StartsWith("file://") ? ReadFile() : Fetch();
                if (body != null && !aborted && downloadHandler != null) downloadHandler.Receive(body);
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
            finally
            {
                Interlocked.Decrement(ref inFlight);
                operation.done = true;
            }
        }

        byte[] ReadFile()
        {
            string path = Uri.UnescapeDataString(url.Substring("file://".Length));
            if (!File.Exists(path)) { isNetworkError = true; error = "Cannot connect to destination host"; return null; }
            responseCode = 200;
            return File.ReadAllBytes(path);
        }

        byte[] Fetch()
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            http = req;
            req.Method = method;
            req.Proxy = null;
            if (timeout > 0) req.Timeout = req.ReadWriteTimeout = timeout * 1000;
            foreach (var h in headers)
            {
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = h.Value;
                else req.Headers[h.Key] = h.Value;
            }
            if (uploadHandler != null && uploadHandler.data != null)
            {
                req.ContentLength = uploadHandler.data.Length;
                using (var s = req.GetRequestStream()) s.Write(uploadHandler.data, 0, uploadHandler.data.Length);
            }
            HttpWebResponse resp;
            try { resp = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) when (e.Response != null)
            {
                resp = (HttpWebResponse)e.Response;
                error = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.StatusDescription;
            }
            using (resp)
            using (var s = resp.GetResponseStream())
            {
                responseCode = (int)resp.StatusCode;
                var ms = new MemoryStream();
                var buf = new byte[16384];
                long total = resp.ContentLength;
                int n;
                while ((n = s.Read(buf, 0, buf.Length)) > 0)
                {
                    ms.Write(buf, 0, n);
                    if (total > 0) operation.progressValue = Math.Min(0.99f, (float)ms.Length / total);
                }
                return ms.ToArray();
            }
        }

        public void Abort()
        {
            aborted = true;
            var r = http;
            if (r != null) r.Abort();
        }
        /// <summary>
        /// In Unity, Dispose also disposes the attached download and upload handlers by default.
        /// Here it only aborts a transfer that is still running, so downloadHandler.data stays
        /// readable after Dispose.
        /// </summary>
        public void Dispose() { Abort(); }
    }

    public abstract class DownloadHandler
    {
        byte[] received;
        internal virtual void Receive(byte[] bytes) { received = bytes; }
        public byte[] data { get { return received; } }
        public string text { get { return received == null ? "" : Encoding.UTF8.GetString(received); } }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        AudioClip clip;
        public DownloadHandlerAudioClip(string url, AudioType audioType) { }
        /// <summary>The stand-in decodes PCM WAV whatever the declared type; other data throws.</summary>
        public AudioClip audioClip { get { return clip ?? (clip = Wav.Decode(data ?? new byte[0])); } }
        public static AudioClip GetContent(UnityWebRequest www) { return ((DownloadHandlerAudioClip)www.downloadHandler).audioClip; }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
        }
    }

    public abstract class UploadHandler
    {
        internal byte[] bytes;
        public byte[] data { get { return bytes; } }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { bytes = data; }
    }
}

namespace UnityEngine
{
    /// <summary>Form fields, url-encoded; multipart/form-data once binary data is added.</summary>
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, byte[]>> fields = new List<KeyValuePair<string, byte[]>>();
        readonly List<string> fileNames = new List<string>();
        readonly string boundary = "stand-in-" + Guid.NewGuid().ToString("N");
        bool multipart;

        public void AddField(string fieldName, string value) { Add(fieldName, Encoding.UTF8.GetBytes(value ?? ""), null); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        /// <summary>
        /// The mimeType argument is ignored, and every binary part is sent as
        /// application/octet-stream. Unity writes the given type and uses application/octet-stream
        /// only when mimeType is null.
        /// </summary>
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            multipart = true;
            Add(fieldName, contents, fileName ?? fieldName + ".dat");
        }
        void Add(string name, byte[] value, string fileName) { fields.Add(new KeyValuePair<string, byte[]>(name, value)); fileNames.Add(fileName); }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", multipart ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                var ms = new System.IO.MemoryStream();
                for (int i = 0; i < fields.Count; i++)
                {
                    string head;
                    if (!multipart)
                        head = (i > 0 ? "&" : "") + Uri.EscapeDataString(fields[i].Key) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(fields[i].Value));
                    else if (fileNames[i] == null)
                        head = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fields[i].Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n";
                    else
                        head = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fields[i].Key + "\"; filename=\"" + fileNames[i] + "\"\r\nContent-Type: application/octet-stream\r\n\r\n";
                    var h = Encoding.UTF8.GetBytes(head);
                    ms.Write(h, 0, h.Length);
                    if (!multipart) continue;
                    ms.Write(fields[i].Value, 0, fields[i].Value.Length);
                    ms.Write(new byte[] { 13, 10 }, 0, 2);
                }
                if (multipart) { var end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n"); ms.Write(end, 0, end.Length); }
                return ms.ToArray();
            }
        }
    }
}
