/*
 * Plays audio on three channels, one AudioSource per MuseType, each created lazily on the
 * GameObject that hosts CoroutineController. A sound comes either from Resources by Music value,
 * or from a disk path loaded in a coroutine after SystemIO.Decrypt. Each channel records its
 * running load and web request, so a newer Open can stop the older one first. PreloadAudioClips
 * fills a path-keyed clip cache that LoadMusic and GetAudioClip read. Play starts a timer
 * coroutine that calls the virtual OnComplete after one clip length.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using AssemblyCSharp.Assets.Tool.DownLoad;
using AssemblyCSharp.Assets.Tool;

namespace AssemblyCSharp.Assets.MVC
{
    public class BaseMusic : Singleton<BaseMusic>
    {
        const string audioKey = Global.fileKey;
        /// <summary>
        /// One musicData per channel, added on first GetAudio and never removed.
        /// </summary>
        Dictionary<MuseType, musicData> audios = new Dictionary<MuseType, musicData>();
        /// <summary>
        /// Clips from PreloadAudioClips, keyed by the exact path string; LoadMusic reads this cache
        /// but never adds to it.
        /// </summary>
        Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();
        IEnumerator preLoadAction;
        /// <summary>
        /// One watcher shared by all channels: a new Play overwrites it without stopping the old
        /// one, and Pause or Stop on any channel stops whichever is stored.
        /// </summary>
        IEnumerator playComplete;


        /// <summary>
        /// 根据ID获取AudioSource
        /// </summary>
        /// <param name="_museType"></param>
        /// <returns></returns>
        public AudioSource GetAudio(MuseType _museType)
        {
            musicData _data;
            // A channel's AudioSource is added to CoroutineController's GameObject once and then
            // reused; only bg loops, and none plays on awake.
            if (!audios.TryGetValue(_museType, out _data))
            {
                _data = new musicData();
                _data.audioSource = CoroutineController.Instance.gameObject.AddComponent<AudioSource>();
                if (_museType == MuseType.bg)
                {
                    _data.audioSource.loop = true;
                }
                else
                {
                    _data.audioSource.loop = false;
                }
                _data.audioSource.playOnAwake = false;
                audios.Add(_museType, _data);
            }
            return _data.audioSource;
        }

        /// <summary>
        /// 设置声音路径播放背景音乐
        /// </summary>
        /// <param name="_museType"></param>
        /// <param name="_music"></param>
        public void Open(MuseType _museType, Music _music)
        {
            //先把前一个加载任务停掉
            CloseLoadMusic(_museType);

            // Stopping the pending load first keeps a file load still in flight on this channel
            // from later replacing the clip set here.
            AudioSource _Audio = GetAudio(_museType);
            // Loads synchronously from Resources at the path ResourcePool.GetMusic gives; a
            // missing clip is only logged, and the channel's old clip stays.
            AudioClip _Clip = Resources.Load(ResourcePool.GetMusic(_music)) as AudioClip;

            if (_Clip != null && !string.IsNullOrEmpty(ResourcePool.GetMusic(_music)))
            {
                _Clip.name = ResourcePool.GetMusic(_music);
            }

            if (_Clip != null)
            {
                _Audio.clip = _Clip;
                _Audio.Play();
            }
            else
            {
                Debug.Log(_museType.ToString() + "设置的音频文件不存在");
            }
        }

        /// <summary>
        /// 设置声音路径播放
        /// </summary>
        /// <param name="_museType"></param>
        /// <param name="_File"></param>
        /// <param name="isDefaultPlay">默认播放，如果否，则有AudioSource播放组件播放</param>
        public void Open(MuseType _museType, string _File,bool isDefaultPlay=true)
        {
            // A null or empty path returns before CloseLoadMusic, so a load already running keeps
            // going.
            if (string.IsNullOrEmpty(_File))
            {
                return;
            }    
            //先把前一个加载任务停掉
            CloseLoadMusic(_museType);
            AudioSource _Audio = GetAudio(_museType);

            //启动新的加载任务
            audios[_museType].IEAction = LoadMusic(_museType, _File, isDefaultPlay);
            // The enumerator is stored before it starts so CloseLoadMusic can hand the same object
            // to StopCoroutine.
            CoroutineController.Instance.StartCoroutine(audios[_museType].IEAction);
        }

        /// <summary>
        /// 协程方式加载音频
        /// </summary>
        IEnumerator LoadMusic(MuseType _museType, string filepath,bool isDefaultPlay)
        {
            AudioSource _Audio = GetAudio(_museType);
            // A preloaded path is served from the cache without touching disk.
            if (audioClips.ContainsKey(filepath))
            {
                _Audio.clip = audioClips[filepath];
                if (isDefaultPlay)
                {
                    _Audio.Play();
                }
                yield break;
            }

            // Decrypt gets the path plus temp as its target; when it returns true the request
            // reads that path, otherwise it reads the original file.
            bool _isEncry = SystemIO.Decrypt(audioKey, filepath, filepath + "temp");
            // The last four characters pick the type: .wav loads as WAV, and any other ending
            // loads as MPEG; a path under four characters makes Substring throw.
            if (filepath.Substring(filepath.Length - 4, 4) == ".wav")
            {
                if (_isEncry)
                {
                    audios[_museType].web = UnityWebRequestMultimedia.GetAudioClip("file://" + filepath + "temp", AudioType.WAV);
                }
                else
                {
                    audios[_museType].web = UnityWebRequestMultimedia.GetAudioClip("file://" + filepath, AudioType.WAV);
                }
            }
            else
            {
                if (_isEncry)
                {
                    audios[_museType].web = UnityWebRequestMultimedia.GetAudioClip("file://" + filepath + "temp", AudioType.MPEG);
                }
                else
                {
                    audios[_museType].web = UnityWebRequestMultimedia.GetAudioClip("file://" + filepath, AudioType.MPEG);
                }
            }
            // The request sits on the channel so a newer Open can dispose it mid-load; it stays
            // there until the next CloseLoadMusic.
            yield return audios[_museType].web.SendWebRequest();
            // The temporary path is removed whether the request succeeded or not.
            SystemIO.RemoveFile(filepath + "temp");
            if (audios[_museType].web.isNetworkError)
            {
                Debug.Log(audios[_museType].web.error);
            }
            else
            {
                try
                {
                    // GetContent can throw on data it cannot decode; the error is logged and the
                    // channel keeps its previous clip.
                    AudioClip clip = DownloadHandlerAudioClip.GetContent(audios[_museType].web);
                    clip.name = filepath;
                    _Audio.clip = clip;
                    if (isDefaultPlay)
                    {
                        _Audio.Play();
                    }
                }
                catch (System.Exception e)
                {
                    Debug.Log(e.Message);
                }
            }
        }

        void CloseLoadMusic(MuseType _museType)
        {
            // A channel that was never opened has no entry and is skipped.
            if (audios != null && audios.ContainsKey(_museType))
            {
                if (audios[_museType].IEAction != null)//如果有加载任务，则终止任务
                {
                    CoroutineController.Instance.StopCoroutine(audios[_museType].IEAction);
                    audios[_museType].IEAction = null;
                }
                if (audios[_museType].web != null)
                {
                    audios[_museType].web.Dispose();
                }
                audios[_museType].web = null;
            }


        }

        /// <summary>
        /// 播放背景音乐
        /// </summary>
        public void Play(MuseType _museType)
        {
            // OnComplete is scheduled one clip length later. WaitForSeconds follows
            // Time.timeScale, so the wait halts while CoroutineController sets it to 0.
            GetAudio(_museType).Play();
            //检查播放完成
            playComplete = MusicPlayComplete(_museType);
            CoroutineController.Instance.StartCoroutine(playComplete);
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        public void Pause(MuseType _museType)
        {
            AudioSource _Audio = GetAudio(_museType);
            if (_Audio == null)
                return;
            _Audio.Pause();
            // Stopping the watcher keeps OnComplete from firing during the pause; a later Play
            // starts a fresh full-length wait.
            if (playComplete != null)
            {
                CoroutineController.Instance.StopCoroutine(playComplete);
                playComplete = null;
            }
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        public void Stop(MuseType _museType)
        {
            AudioSource _Audio = GetAudio(_museType);
            if (_Audio == null)
                return;
            _Audio.Stop();
            if (playComplete != null)
            {
                CoroutineController.Instance.StopCoroutine(playComplete);
                playComplete = null;
            }
        }


        #region 播放完成
        /// <summary>
        /// 音频播放时间
        /// </summary>
        IEnumerator MusicPlayComplete(MuseType _museType)
        {
            float TimeLength = 0;
            // With no clip the wait is zero seconds, and completion is still reported.
            if (GetAudio(_museType).clip != null)
            {
                TimeLength = GetAudio(_museType).clip.length;
            }
            // Length is read once, ignoring the playback position and looping, so bg reports
            // completion once, after one pass.
            yield return new WaitForSeconds(TimeLength);
            OnComplete(_museType);
        }

        /// <summary>
        /// 播放完成
        /// </summary>
        /// <param name="_museType"></param>
        public virtual void OnComplete(MuseType _museType)
        {
            // Virtual so a subclass can react to completion; the base only logs.
            Debug.Log(_museType.ToString() + "播放完成");
        }


        #endregion


        #region 音频资源预加载

        /// <summary>
        /// 音频资源预加载
        /// </summary>
        public void PreloadAudioClips(List<string> _Files, System.Action callback)
        {
            // An empty list runs callback at once, without starting a coroutine.
            if (_Files.Count < 1)
            {
                callback();
                return;
            }
            preLoadAction = LoadAllClips(_Files, callback);
            CoroutineController.Instance.StartCoroutine(preLoadAction);

        }

        IEnumerator LoadAllClips(List<string> _Files, System.Action callback)
        {
            // Files load one at a time; a failed file is logged and skipped, and callback runs
            // once after the whole list.
            for (int i = 0; i < _Files.Count; i++)
            {
                bool _isEncry = SystemIO.Decrypt(audioKey, _Files[i], _Files[i] + "temp");
                UnityWebRequest web;
                if (_Files[i].Substring(_Files[i].Length - 4, 4) == ".wav")
                {
                    if (_isEncry)
                    {
                        web = UnityWebRequestMultimedia.GetAudioClip("file://" + _Files[i] + "temp", AudioType.WAV);
                    }
                    else
                    {
                        web = UnityWebRequestMultimedia.GetAudioClip("file://" + _Files[i], AudioType.WAV);
                    }
                }
                else
                {
                    if (_isEncry)
                    {
                        web = UnityWebRequestMultimedia.GetAudioClip("file://" + _Files[i] + "temp", AudioType.MPEG);
                    }
                    else
                    {
                        web = UnityWebRequestMultimedia.GetAudioClip("file://" + _Files[i], AudioType.MPEG);
                    }
                }

                yield return web.SendWebRequest();
                SystemIO.RemoveFile(_Files[i] + "temp");
                if (web.isNetworkError)
                {
                    Debug.Log(web.error);
                }
                else
                {
                    try
                    {
                        var clip = DownloadHandlerAudioClip.GetContent(web);
                        clip.name = _Files[i];
                        // A duplicate path keeps its first clip.
                        if (!audioClips.ContainsKey(_Files[i]))
                        {
                            audioClips.Add(_Files[i], clip);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                }
                web.Dispose();
            }
            callback();
        }

        public AudioClip GetAudioClip(string _url)
        {
            // Throws KeyNotFoundException for a path not preloaded under exactly this string.
            return audioClips[_url];
        }
        #endregion

        /// <summary>
        /// Per-channel state: its AudioSource plus the coroutine and request of its latest load,
        /// both cleared by CloseLoadMusic.
        /// </summary>
        private class musicData
        {

            public IEnumerator IEAction { get; set; }
            public UnityWebRequest web { get; set; }
            public AudioSource audioSource { get; set; }


        }
    }
}
