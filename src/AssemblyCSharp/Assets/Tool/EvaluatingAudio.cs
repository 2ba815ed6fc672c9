/*
 * Scores spoken audio against a sentence over a signed WebSocket. Link stores the sentence and the
 * file path, then starts WebSocket, which connects and receives, and onOpen, which polls isSocket
 * until the link is up and then sends a setup message and the file in base64 frames. Incoming text
 * goes to onMessage, which gathers pieces until a whole JSON reply is present; on the final status
 * it hands the decoded XML to CallBackevaluatingAudio and aborts the socket. Connection failures
 * and I/O errors are retried while the shared time counter lasts, and after that the callback gets
 * the sentence plus a fixed suffix. Once resetLink is set, retries, failure replies and a waiting
 * onOpen all stop, and Syll with the Error enum reads per-syllable error codes out of such XML.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using System.Globalization;
using System.Text;
using System.Net.WebSockets;
using System.Threading;
using System.IO;
using System.Threading.Tasks;
using AssemblyCSharp.Assets.MVC;

namespace AssemblyCSharp.Assets.Tool
{
    /// <summary>
    /// 发音评测
    /// </summary>
    public class EvaluatingAudio :DDOLSingleton<EvaluatingAudio>
    {
        /// <summary>
        /// 第一帧必须发送
        /// </summary>
        public const int StatusFirstFrame = 0;
        /// <summary>
        /// 中间帧状态，可能有多个
        /// </summary>
        public const int StatusContinueFrame = 1;
        /// <summary>
        /// 最后一帧必须发送
        /// </summary>
        public const int StatusLastFrame = 2;
        /// <summary>
        /// 连接对象
        /// </summary>
        private ClientWebSocket ws;
        /// <summary>
        /// 连接状态
        /// </summary>
        private CancellationToken ct;
        /// <summary>
        /// 是否socket连接成功
        /// </summary>
        private bool isSocket;
        /// <summary>
        /// 评测文本
        /// </summary>
        private string evaluatingText;
        /// <summary>
        /// 音频的路径
        /// </summary>
        private string AudioPath;
        /// <summary>
        /// 回调
        /// </summary>
        public Action<string> CallBackevaluatingAudio;
        /// <summary>
        /// 是否已重置连接
        /// </summary>
        private bool resetLink;
        /// <summary>
        /// 重新连接
        /// </summary>
        private int time;
        /// <summary>
        /// 回调拼接
        /// </summary>
        private StringBuilder _json;
        /// <summary>
        /// 状态
        /// </summary>
        private bool _last;

        private Dictionary<string, string> Overall;

        private List<TxtData> wroingList;

        #region private Property

        /// <summary>
        /// 流增强路径
        /// </summary>
        private string xmlPath => Application.streamingAssetsPath + "/StreamPlus.xml";

        /// <summary>
        /// 外网的授权路径
        /// </summary>
        private string hostUrl = "wss://ise-api.xfyun.cn/v2/open-ise";

        /// <summary>
        /// APPID goes into common.app_id of the setup message, while APIKey and APISecret only feed
        /// getAuthUrl.
        /// </summary>
        private string APPID = "YOUR_APP_ID";

        private string APISecret = "YOUR_API_SECRET";

        private string APIKey = "YOUR_API_KEY";

        /// <summary>
        /// sub, ent, category and rst are copied as they stand into the business block that ssb
        /// sends.
        /// </summary>
        private string sub = "ise";

        private string ent = "en_vip";

        private string rst = "entirety";

        private string category = "read_sentence";
        #endregion

        /// <summary>
        /// Runs on the caller's thread until its first await, so Link regains control while
        /// ConnectAsync is pending. isSocket turning true is what releases onOpen. The receive loop
        /// ends on its own once onMessage aborts the socket, or goes through the catch when an
        /// abort interrupts a pending receive.
        /// </summary>
        public async void WebSocket()
        {
            print("连接剩余次数:" + time);
            try
            {
                // Each attempt builds a new socket, so a reconnect never reuses an aborted one; a
                // default CancellationToken can never be cancelled.
                ws = new ClientWebSocket();
                ct = new CancellationToken();
                //连接socket。 
                string url = getAuthUrl(hostUrl, APIKey, APISecret);
                // The signed URL is rebuilt on every attempt, so each reconnect carries the
                // current date in its signature.
                Uri uri = new Uri(url);
                await ws.ConnectAsync(uri, ct);
                // Set only after the handshake completes; onOpen polls this flag every 10 ms
                // before it sends anything.
                isSocket = true;
                while (ws.State == WebSocketState.Open)
                {
                    Debug.Log(ws.State);
                    // The whole 1024-byte buffer is decoded however many bytes arrived, so the
                    // string ends in '\0' padding, and a longer reply comes in several pieces;
                    // onMessage strips the padding and joins the pieces.
                    byte[] result = new byte[1024];
                    await ws.ReceiveAsync(new ArraySegment<byte>(result), new CancellationToken());
                    string str = Encoding.UTF8.GetString(result);
                    onMessage(str);
                }
                Debug.Log(ws.State);
            }
            catch (Exception ex)
            {
                // A deliberate abort by ResetLink neither reconnects nor is reported as a failure.
                if (time > 0 && !resetLink)
                {
                    // The new attempt is started before time is decremented. With time at 3 from
                    // Link and no other decrements, three failures each start a new attempt, and
                    // the fourth failure is the one reported.
                    ws.Abort();
                    WebSocket();
                    time--;
                }
                else if(!resetLink)
                {
                    // The failure reply is the sentence plus a fixed suffix. The link is then over,
                    // so a waiting onOpen stops.
                    CallBackevaluatingAudio(evaluatingText + "小鹿走神了！");
                    resetLink = true;
                }
                Debug.Log(ex.Message);
            }
        }

        /// <summary>
        /// Resets the retry count and flags, then starts the connection and the sender. Both are
        /// async void, so Link returns once each reaches its first await, and the result arrives
        /// later through CallBackevaluatingAudio.
        /// </summary>
        public void Link(string txtStr, string pathStr)
        {
            time = 3;
            isSocket = false;
            resetLink = false;
            evaluatingText = txtStr;
            AudioPath = pathStr;
            WebSocket();
            // Non-breaking spaces become plain spaces only in the text sent for scoring;
            // evaluatingText, used in failure replies, keeps the original.
            if (txtStr.Contains("\u00A0"))
            {
                txtStr = txtStr.Replace("\u00A0", " ");
            }
            onOpen(txtStr, pathStr);
        }

        /// <summary>
        /// 开始连接
        /// </summary>
        /// <param name="text">评测文本</param>
        /// <param name="pathStr">音频路径</param>
        public async void onOpen(string text,string pathStr)
        {
            // At the 16-bit, 16000 Hz format that ssb declares, one channel of 2560 bytes is 80 ms
            // of audio.
            int frameSize = 1280*2;//每一帧的音频大小
            int pcmCount = 0;//发送计数器
            int pcmSize = 0;//文件大小
            // Used both as the poll interval while waiting for the link and as the pause between
            // frames.
            int intervel = 10;
            int status = 0;  // 音频的状态
            string SavePathTemp = pathStr;//路径
            try
            {

                 // Cleared so that onMessage starts a fresh reply buffer for this run.
                 _last = false;
                //连接成功继续发送文本
                while (!isSocket)
                {
                    // Every connection attempt failed or the link was reset: nothing is sent.
                    if (resetLink)
                        return;
                    await Task.Delay(intervel);
                }

                // The file is read before the setup message, so a retry after a read error does
                // not send that message twice.
                byte[] arr = File.ReadAllBytes(SavePathTemp);
                //发送
                ssb(text);
                //发送音频
                if (arr == null)
                    return;
                pcmSize = arr.Length;
                //开始发送
                string str = Convert.ToBase64String(arr);
                // Frames of 2560 bytes go out until at most 5120 bytes remain, and those all go in
                // one last frame. For example, 6000 bytes send 2560 as the first frame and 3440 as
                // the last, and the next pass finds 0 left and stops. A file of 5120 bytes or
                // fewer sends only a last frame, and an empty file sends nothing after the setup
                // message.
                while (true)
                {
                    //最后一帧
                    if (pcmSize <= 2 * frameSize)
                    {
                        frameSize = pcmSize;
                        status = StatusLastFrame;
                    }
                    // Reached on the pass after the last frame, when pcmSize and therefore
                    // frameSize are 0.
                    if (frameSize <= 0)
                        break;
                    byte[] buffer = new byte[frameSize];
                    Array.Copy(arr, pcmCount, buffer, 0, frameSize);
                    pcmCount += frameSize;
                    pcmSize -= frameSize;

                    // Each status maps to an aus and a data.status: the first frame sends 1 and 1,
                    // middle frames 2 and 1, and the last frame 4 and 2.
                    switch (status)
                    {
                        case StatusFirstFrame:
                            send(1, 1, Convert.ToBase64String(buffer));
                            status = StatusContinueFrame;
                            break;
                        case StatusContinueFrame:
                            send(2, 1, Convert.ToBase64String(buffer));
                            break;
                        case StatusLastFrame:
                            send(4, 2, Convert.ToBase64String(buffer));
                            break;
                    }
                    // onSend has already waited for each frame, so this spaces frames about 10 ms
                    // apart.
                    await Task.Delay(intervel);
                }
            }
            catch (FileNotFoundException)
            {
                // FileNotFoundException derives from IOException, so this catch must stay above
                // that one, or a missing file would be retried. The failure is reported unless
                // the link was already reset, then the link is reset.
                if (!resetLink)
                {
                    CallBackevaluatingAudio(evaluatingText + "小鹿走神了！");
                }
                ResetLink();
            }
            catch (IOException)
            {
                // Other I/O errors restart the whole send while retries are left, then fail like
                // the other errors.
                if (time-- > 0)
                {
                    // The check uses the value from before the decrement, so a count of 1 still
                    // allows one more full resend; the retry also clears _last again.
                    onOpen(text, pathStr);
                }
                else
                {
                    if (!resetLink)
                    {
                        CallBackevaluatingAudio(evaluatingText + "小鹿走神了！");
                    }
                    ResetLink();
                }
            }
            catch (Exception)
            {
                // Any other error ends the run without a retry.
                if (!resetLink)
                {
                    CallBackevaluatingAudio(evaluatingText + "小鹿走神了！");
                }
                ResetLink();
            }
        }
        //发送消息
        private void ssb(string text)
        {
            //发送字符串
            Root root = new Root()
            {
                common = new Common() { app_id = APPID },
                business = new Business() { sub = sub, ent = ent, category = category, aue = "raw", auf = "audio/L16;rate=16000", rstcd = "utf8", cmd = "ssb", text = text, tte = "utf-8", ttp_skip = true,rst=rst,ise_unite="1" },
                data = new Data() { status = 0 }
            };
            // LitJson serializes the public properties, so the message carries common.app_id, the
            // business settings with cmd ssb and the sentence, and data.status 0.
            string json = JsonMapper.ToJson(root);
            Debug.Log(json);
            onSend(json);
        }

        //发送音频数据
        public void send(int aus, int status, string data)
        {
            // Built by hand rather than through Root. Base64 uses only letters, digits, '+', '/'
            // and '=', so data needs no JSON escaping.
            string json = "{\"business\": {\"cmd\": \"auw\", \"aus\":" + aus + " },\"data\":{\"status\": " + status + ",\"data\":\"" + data + "\"}}";
            onSend(json);
        }

        private void onSend(string json)
        {
            // Waits for the send, since a socket takes one send at a time; a failure reaches onOpen's catch.
            ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(json)), WebSocketMessageType.Binary, true, ct).Wait();
        }


        // 生成url
        public string getAuthUrl(string hostUrl, string apiKey, string apiSecret)
        {
            // Signs the handshake. The text "host: H", "date: D" and "GET P HTTP/1.1", joined by
            // newlines from the URL's host H, the current RFC 1123 date D and its path P, is
            // hashed with HMAC-SHA256 keyed by apiSecret. The base64 hash goes into an
            // authorization text, which is base64-encoded again and passed as a query parameter
            // next to date and host.
            Uri url = new Uri(hostUrl);
            TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            long milliseconds = (long)t.TotalMilliseconds;
            string date;
            StringBuilder builder;
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(apiSecret)))
            {
                // The en-US culture makes day and month names English; the same date string is
                // used in the signed text and in the query.
                date = DateTime.UtcNow.ToUniversalTime().ToString(CultureInfo.CurrentCulture.DateTimeFormat.RFC1123Pattern, new CultureInfo("en-us"));
                builder = new StringBuilder("host: ").Append(url.Host).Append("\n").Append("date: ").Append(date).Append("\n").Append("GET ").Append(url.LocalPath).Append(" HTTP/1.1");
                string sha = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(builder.ToString())));
                string authorization = String.Format("hmac username=\"{0}\", algorithm=\"{1}\", headers=\"{2}\", signature=\"{3}\"",
                apiKey, "hmac-sha256", "host date request-line", sha);
                // The result is hostUrl followed by ?authorization=, the encoded text, &date=, the
                // date, &host= and the host; only the local parameter changes, not the hostUrl
                // field.
                hostUrl = hostUrl + "?" + "authorization" + "=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(authorization)) + "&" + "date" + "=" + date + "&" + "host" + "=" + url.Host;
            }
            return hostUrl;
        }

        /// <summary>
        /// 接收听见的回调
        /// </summary>
        /// <param name="json">返回的json</param>
        private void onMessage(string json)
        {
            Debug.Log(json);
            // While a reply is open (_last), pieces without '{' count as continuation and are
            // appended. This check comes before the start check, so a piece that opens a reply is
            // not added twice.
            if(_last && !json.Contains("{"))
            {
                _json.Append(json);
            }

            // With no reply open, a piece containing "null" is skipped and any other piece starts
            // a new buffer.
            if (!_last && !json.Contains("null"))
            {
                _json = new StringBuilder(json);
                _last = true;
            }

            // Once the buffer holds "}}", the end of the nested data object, it is parsed; _last
            // is cleared afterwards for the next reply.
            if (_last && _json.ToString().Contains("}}"))
            {
                // Removes the '\0' padding of every 1024-byte read before parsing.
                _json.Replace("\0", "");
                json = _json.ToString();

                IseNewResponseData result = JsonUtility.FromJson<IseNewResponseData>(json);
                //服务器返回的状态码不为0，服务器异常
                if (result.code != 0)
                {
                    // A nonzero code is only logged, and the status check below still runs.
                    Debug.LogError(json);
                }

                ///
                ///服务器的状态码为2时，说明评测已结束
                /// 
                if (result.data.status == 2)
                {
                    //返回数据编码为base64
                    byte[] data = Convert.FromBase64String(result.data.data);
                    //将xml转为行的字符串
                    string TxtReult = Encoding.UTF8.GetString(data);
                    Debug.Log(TxtReult);
                    // Unlike the failure paths, this call checks for a missing callback.
                    if (CallBackevaluatingAudio != null)
                    {
                        CallBackevaluatingAudio(TxtReult);
                    }
                    // Aborting ends the exchange; the receive loop in WebSocket then sees the
                    // socket is no longer Open and exits without reaching its catch.
                    ws.Abort();
                }
                // Cleared whether or not the status is 2, so each complete reply, final or not, is
                // handled once.
                _last = false;
            }
        }

        /// <summary>
        /// 重置连接
        /// </summary>
        public void ResetLink()
        {
            // Set before Abort so that the WebSocket catch neither reconnects nor sends the failure
            // reply.
            resetLink = true;
            ws.Abort();
        }

        //音频评测得到的数据
        [Serializable]
        public class IseNewResponseData
        {
            /// <summary>
            /// Public fields rather than properties, because Unity's JsonUtility fills only fields;
            /// onMessage reads code, data.status and data.data.
            /// </summary>
            public int code;
            public string message;
            public string sid;
            public ResPonseData data;
        }

        [Serializable]
        public class ResPonseData
        {
            /// <summary>
            /// Status 2 marks the final reply, and data then holds the base64 of the XML result.
            /// </summary>
            public int status;
            public string data;
        }

        //播报的json对象
        [Serializable]
        public class Root
        {
            /// <summary>
            /// Only built and serialized by ssb, through LitJson.
            /// </summary>
            public Common common { get; set; }
            public Business business { get; set; }
            public Data data { get; set; }
        }
        [Serializable]
        public class Common
        {
            public string app_id { get; set; }
        }
        [Serializable]
        public class Business
        {
            public string sub { get; set; }
            public string ent { get; set; }
            public string category { get; set; }
            public string cmd { get; set; }
            public string text { get; set; }
            public string tte { get; set; }
            public bool ttp_skip { get; set; }
            public string aue { get; set; }
            public string auf { get; set; }
            public string rstcd { get; set; }
            public string rst { get; set; }
            public string ise_unite { get; set; }
        }
        [Serializable]
        public class Data
        {
            public int status { get; set; }
        }

        /// <summary>
        /// 解析返回的xml后的数据对象
        /// </summary>
        public struct TxtData
        {
            //读的内容
            public string content;
            //符号
            public string symbol;
            //该音素的发音错误信息
            public Error perr_msg;
            //该音素调型是否错误
            public Error tone_perr_msg;
        }

        /// <summary>
        /// Reads one syllable's result from XML by plain string splitting, not an XML parser. The
        /// text is cut at each '&gt;' and the first three pieces holding time_len are read as
        /// attribute lists: the first gives content and symbol, the second gives perr_msg, and the
        /// third's perr_msg becomes tone_perr_msg. Fewer than three such pieces, or a missing key,
        /// throws.
        /// </summary>
        public class Syll
        {
            public TxtData txtData;
            #region 构造函数
            public Syll(string xml)
            {
                Dictionary<string, string> left_tone = new Dictionary<string, string>();
                Dictionary<string, string> left_perr = new Dictionary<string, string>();
                Dictionary<string, string> left_content = new Dictionary<string, string>();
                //<syll beg_pos="220" content="em" dp_message="0" end_pos="250" is_key="0" raw_score="-950942180273.200" serr_msg="0" tone_perr="" tone_perr_msg="0" total_score="56.47" word_stress="0" time_len="30" word_pos="0">
                List<string> str = new List<string>();
                string[] xmlList = xml.Split('>');
                for (int i = 0; i < xmlList.Length; i++)
                {
                    if (xmlList[i].Contains("time_len"))
                    {
                        str.Add(xmlList[i]);
                    }
                }
                //<syll beg_pos="220" content="em" dp_message="0" end_pos="250" is_key="0" raw_score="-950942180273.200" serr_msg="0" tone_perr="" tone_perr_msg="0" total_score="56.47" word_stress="0" time_len="30" word_pos="0
                SetDic(str[0].Split(' '), left_tone);
                SetDic(str[1].Split(' '), left_perr);
                SetDic(str[2].Split(' '), left_content);
                txtData.content = left_tone["content"];
                txtData.symbol = left_tone["symbol"];
                // int.Parse then a cast accepts any integer, even one with no named Error value,
                // and a value that is not a number throws FormatException.
                txtData.perr_msg = (Error)int.Parse(left_perr["perr_msg"]);
                txtData.tone_perr_msg = (Error)int.Parse(left_content["perr_msg"]);
            }
            #endregion

            #region 给单词的字典赋值
            /// <summary>
            /// Splits a start tag on spaces and adds each name=value token with its quotes removed.
            /// For example, content="em" becomes content to em, tone_perr="" becomes tone_perr to
            /// an empty string, and &lt;syll has no '=' and is skipped. A value with a space keeps
            /// only its first word, one with '=' is cut there, and a repeated name makes
            /// Dictionary.Add throw.
            /// </summary>
            public static void SetDic(string[] strs, Dictionary<string, string> dic)
            {
                for (int i = 0; i < strs.Length; i++)
                {
                    if (strs[i].Contains("="))
                    {
                        string[] left_ = strs[i].Split('=');
                        dic.Add(left_[0].Replace("\"", string.Empty), left_[1].Replace("\"", string.Empty));
                    }
                }
            }
            #endregion
            /// <summary>
            /// True only when both codes are Correct (0); any other value, named or not, counts as
            /// an error.
            /// </summary>
            public bool IsCorrect
            {
                get
                {
                    if (txtData.perr_msg != Error.Correct || txtData.tone_perr_msg != Error.Correct)
                    {
                        return false;
                    }
                    return true;
                }
            }
        }


        #region 评测错误枚举
        /// <summary>
        /// The error kinds use single bits 16 to 128 and the tone kinds use 1 and 2, so
        /// UnisonPattern is 1 | 2 = 3.
        /// </summary>
        public enum Error : int
        {
            Correct = 0,
            //漏读
            ReadMiss = 16,
            //添读
            AddRead = 32,
            //回读
            BackwardRead = 64,
            //错误发音
            Replace = 128,
            //该音素调型是错误的------调型的-----声调
            Unison = 1,
            //该音素调型是声调过缓或者声调过急
            Pattern = 2,
            //声调错误且错误发音
            UnisonPattern = Error.Unison | Error.Pattern
        } 
        #endregion
    }
}
