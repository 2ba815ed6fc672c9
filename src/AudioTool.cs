/*
 * Plays one audio clip per instance and keeps a list of sibling players shared with them, so
 * starting any one first stops every player in the list, itself included. Init must run before
 * Play, because it adds the instance to the caller's list and stores the optional play and stop
 * callbacks. While the source plays, a coroutine refreshes the elapsed-time text each frame and
 * calls Stop when playback ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioTool : MonoBehaviour
{
    public AudioSource audio;
    public GameObject playBtn;
    public UnityEngine.UI.Text playTime;
    public bool isStartPlay;
    private List<AudioTool> audioTools;
    private System.Action playAudio;
    private System.Action stopAudio;
    private bool isPlay;

    public void Init(List<AudioTool> _tool, System.Action _playAction = null, System.Action _stopAction = null)
    {
        playAudio = _playAction;
        stopAudio = _stopAction;

        _tool.Add(this);
        audioTools = _tool;
        if (playTime != null)
        {
            // Before playback the label shows the clip's full length; a 125-second clip gives
            // "02分05秒".
            playTime.text = getTime(audio.clip.length);
        }

        if (isStartPlay)
        {
            audio.time = 0f;
            audio.Play();
            isPlay = true;
            // Stopping by name first keeps only one refresh loop running; both calls find the
            // coroutine by its string name, so renaming AudioCoroutines breaks them.
            StopCoroutine("AudioCoroutines");
            StartCoroutine("AudioCoroutines");
        }
    }

    public virtual void Play()
    {
        // StopAll also calls Stop on this instance, so its own stop callback fires before the play
        // callback.
        StopAll();
        audio.Play();
        isPlay = true;
        StopCoroutine("AudioCoroutines");
        StartCoroutine("AudioCoroutines");
        if (playAudio != null)
        {
            playAudio();
        }
    }

    public virtual void Stop()
    {
        audio.Stop();
        isPlay = false;
        StopCoroutine("AudioCoroutines");
        if (stopAudio != null)
        {
            stopAudio();
        }
    }

    public void OnClick()
    {
        if (isPlay)
        {
            Stop();
        }
        else
        {
            Play();
        }
    }


    private IEnumerator AudioCoroutines()
    {
        while (audio.isPlaying)
        {
            if (playTime != null)
            {
                playTime.text = getTime(audio.time);
            }

            yield return new WaitForEndOfFrame();
        }

        // Runs once the source is no longer playing; resetting isPlay makes the next OnClick play
        // again.
        Stop();
    }

    private void StopAll()
    {
        for (int i = 0; i < audioTools.Count; i++)
        {
            audioTools[i].Stop();
        }
    }

    private string getTime(float len)
    {
        // Casting to int truncates the fraction, so 125.7 seconds gives 2 minutes and 5 seconds.
        int mintue = (int) len / 60;

        int second = (int) len % 60;
        string min = mintue < 10 ? "0" + mintue : "" + mintue;
        string s = second < 10 ? "0" + second : second.ToString();
        return (min + "分" + s + "秒");
    }
}
