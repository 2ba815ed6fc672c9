/*
 * Extends the basic player with a seek slider, pause-based stopping and a pair of play and stop
 * buttons that swap visibility. It keeps its own private copies of the shared list and the
 * callbacks, and its four-argument Init fills them. Play resumes from the slider's fraction of the
 * clip. While playing, a coroutine moves the slider and time labels each frame, and Slider only
 * relabels the times while the user drags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioToolSlider : AudioTool
{
    public GameObject stopBtn;
    public UnityEngine.UI.Slider slider;
    public UnityEngine.UI.Text time;
    public UnityEngine.UI.Text allTime;
    private List<AudioTool> audioTools;
    private System.Action playAudio;
    private System.Action stopAudio;
    private System.Action<float> sliderAudio;

    public void Init(List<AudioTool> _tool, System.Action _playAction = null, System.Action _stopAction = null,
        System.Action<float> _sliderAction = null)
    {
        playAudio = _playAction;
        stopAudio = _stopAction;
        sliderAudio = _sliderAction;

        _tool.Add(this);
        audioTools = _tool;
        if (time != null)
        {
            // Labels here use this class's getTime, so a 125-second clip first reads "00:00 /
            // 02:05".
            time.text = "00:00 / " +getTime(audio.clip.length);
        }
        if (playTime != null)
        {
            playTime.text = "00:00";
        }
        if (allTime!=null)
        {
            allTime.text = getTime(audio.clip.length);
        }   
        if (isStartPlay)
        {
            audio.time = 0f;
            // With isStartPlay set, slider, playBtn and stopBtn must all be assigned, because this
            // branch uses them without checks.
            slider.value = 0f; 
            audio.Play();
            StopCoroutine("AudioCoroutines");
            StartCoroutine("AudioCoroutines");
            playBtn.SetActive(false); 
            stopBtn.SetActive(true);
        }
    }

    public override void Play()
    {
        StopAll();
        // The slider value is a 0 to 1 fraction; 0.5 on a 120-second clip starts playback at 60
        // seconds.
        audio.time = slider.value * audio.clip.length;
        audio.Play();
        StopCoroutine("AudioCoroutines");
        StartCoroutine("AudioCoroutines");
        playBtn.SetActive(false);
        stopBtn.SetActive(true);
        if (playAudio != null)
        {
            playAudio();
        }
    }

    public override void Stop()
    {  
        // Pause keeps the source position, but Play overwrites it from the slider anyway.
        audio.Pause();
        StopCoroutine("AudioCoroutines");
        playBtn.SetActive(true);
        stopBtn.SetActive(false);
        if (stopAudio != null)
        {
            stopAudio();
        }
    }

    public void Slider(float _value)
    {
        if (audio != null && audio.clip != null)
        {
            if (time != null)
            {
                // Shows the position the slider points at without seeking; the audio moves there
                // only on the next Play.
                time.text = getTime(_value * audio.clip.length) +" / "+ getTime(audio.clip.length);
            }

            if (playTime != null)
            {
                playTime.text = getTime(_value * audio.clip.length);
            }
        }

        if (sliderAudio != null)
        {
            sliderAudio(_value);
        }
    }

    private IEnumerator AudioCoroutines()
    {
        while (audio.isPlaying)
        {
            // Multiplying and then dividing by 100 gives the same fraction as time divided by
            // length; at 30 of 120 seconds the slider reads 0.25.
            slider.value = (audio.time * 100 / audio.clip.length) / 100;
            if (time != null)
            { 
                time.text = getTime(audio.time) +" / "+ getTime(audio.clip.length);
            }

            if (playTime != null)
            { 
                playTime.text = getTime(audio.time);
            }

            yield return new WaitForEndOfFrame();
        }

        print(audio.isPlaying);
        // Stop ends the coroutine before it reaches this point, so a pause keeps the slider where
        // it is; only a finished clip resets it to 0, and the next Play then starts from the
        // beginning.
        slider.value = 0;
        stopBtn.SetActive(false);
        playBtn.SetActive(true);
    }

    private void StopAll()
    {
        for (int i = 0; i < audioTools.Count; i++)
        {
            audioTools[i].Stop();
        }
    }

    /// <summary>
    /// Truncates like the base version but joins minutes and seconds with a colon, e.g. "02:05".
    /// </summary>
    private string getTime(float len)
    {
        int mintue = (int) len / 60;

        int second = (int) len % 60;
        string min = mintue < 10 ? "0" + mintue : "" + mintue;
        string s = second < 10 ? "0" + second : second.ToString();
        return (min + ":" + s) ;
    }
}
