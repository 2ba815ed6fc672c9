/*
 * Records microphone audio into a clip, trims it to what was captured and writes it out as a WAV
 * file. StartRecord asks for the record permission if it is not yet granted, then starts a
 * coroutine on the shared CoroutineController that opens the default device and advances a timer
 * each frame. StopRecord runs a second coroutine that ends capture, checks the elapsed time and
 * passes the saved file's path to the callback. The isRecording flag and recordTimer tie the two
 * coroutines together, so StopRecord saves only after StartRecord has begun.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssemblyCSharp.Assets.MVC;
using UnityEngine;
using UnityEngine.Android;

namespace AssemblyCSharp.Assets.Tool
{
    public class VoiceChat
    {
        public enum AudioRecordResultState
        {
            Success,
            NoMicrophone,
            TooShort
        }

        [HideInInspector] public bool isRecording;
        /// <summary>
        /// Number of samples GetLevelMax reads back; at 16000 Hz, 128 samples cover 8 ms.
        /// </summary>
        private int _sampleWindow = 128;
        private AudioClip recordedClip;
        /// <summary>
        /// Seconds since recording began; reset when capture starts and advanced only while
        /// isRecording is set.
        /// </summary>
        private float recordTimer;
        private IEnumerator<AudioRecordResultState> stopRecordIE;
        private IEnumerator<AudioRecordResultState> startRecordIE;
        private string thisWord = "";


        /// <summary>
        /// Called only from the recording coroutine's loop, once per frame.
        /// </summary>
        private void Update()
        {
            if (isRecording)
            {
                recordTimer += Time.deltaTime;
            }
        }

        public void StartRecord(int _time)
        {
            if (!Permission.HasUserAuthorizedPermission("android.permission.RECORD_AUDIO"))
                Permission.RequestUserPermission("android.permission.RECORD_AUDIO");
            startRecordIE = StartRecordIr(_time);
            DDOLSingleton<CoroutineController>.Instance.StartCoroutine(startRecordIE);
        }

        public void StopRecord(Action<string> _action = null)
        {
            stopRecordIE = StopRecordIr(_action);
            DDOLSingleton<CoroutineController>.Instance.StartCoroutine(stopRecordIE);
        }

        /// <summary>
        /// maxClipLength is in seconds; the clip does not loop, so capture stops filling once that
        /// length is reached.
        /// </summary>
        private IEnumerator<AudioRecordResultState> StartRecordIr(int maxClipLength)
        {
            Debug.Log("麦克风数量:" + Microphone.devices.Length);
            if (Microphone.devices.Length == 0)
            {
                yield return AudioRecordResultState.NoMicrophone;
            }
            else
            {
                recordTimer = 0;
                //开始录制音频
                recordedClip = Microphone.Start(null,
                    false, maxClipLength, 16000);
                //表示正在录制
                isRecording = true;

                yield return AudioRecordResultState.Success;
                // VoiceChat is no behaviour, so this coroutine runs Update each frame while recording.
                while (isRecording)
                {
                    Update();
                    yield return AudioRecordResultState.Success;
                }
            }
        }

        public float GetLevelMax()
        {
            var levelMax = 0f;
            var waveData = new float[_sampleWindow];
            // Reads the 128 samples just behind the write position: at position 1000 this reads
            // samples 871 to 998. It returns 0 until at least 129 samples exist, and it needs a
            // clip from a started recording.
            var micPosition = Microphone.GetPosition(null) - (_sampleWindow + 1);
            if (micPosition < 0) return 0;
            recordedClip.GetData(waveData, micPosition);
            for (var i = 0; i < _sampleWindow; ++i)
            {
                var wavePeak = waveData[i];
                if (levelMax < wavePeak) levelMax = wavePeak;
            }

            // Only positive peaks count, and a full-scale sample of 1.0 yields 99.
            return levelMax * 99;
        }

        private IEnumerator<AudioRecordResultState> StopRecordIr(Action<string> _action = null)
        {
            if (!isRecording)
            {
                yield return AudioRecordResultState.NoMicrophone;
            }
            else
            {
                // Clearing the flag also ends StartRecordIr's loop on its next frame.
                isRecording = false;
                // A recording under half a second is dropped: nothing is saved or called back.
                if (recordTimer < 0.5f)
                {
                    Microphone.End(null);
                    yield return AudioRecordResultState.TooShort;
                    yield break;
                }
                // Read before Microphone.End; this is the count of samples per channel captured so
                // far.
                var position = Microphone.GetPosition(null);

                var soundData = new float[recordedClip.samples * recordedClip.channels];
                recordedClip.GetData(soundData, 0);
                //缩剪裁
                var newData = new float[position * recordedClip.channels];

                // For example, 2.5 s of mono audio at 16000 Hz keeps the first 40000 samples.
                for (var i = 0; i < newData.Length; i++) newData[i] = soundData[i];

                // At position 0 the full-length clip is kept unchanged.
                if (position > 0)
                {
                    recordedClip = AudioClip.Create(recordedClip.name, position,
                        recordedClip.channels, recordedClip.frequency, false);
                    recordedClip.SetData(newData, 0);
                }

                Microphone.End(null);

                // filepath comes back through the out parameter and is handed to the callback.
                WavUtility.FromAudioClip(recordedClip, out var filepath, true,
                    "recordings");
                _action?.Invoke(filepath);
                yield return AudioRecordResultState.Success;
            }
        }

        /// <summary>
        /// Only the coroutines are stopped; the microphone and isRecording are left as they are.
        /// </summary>
        public void OnClose()
        {
            if (startRecordIE != null)
                DDOLSingleton<CoroutineController>.Instance.StopCoroutine(startRecordIE);
            if (stopRecordIE != null)
                DDOLSingleton<CoroutineController>.Instance.StopCoroutine(stopRecordIE);
        }
    }
}
