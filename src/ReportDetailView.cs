/*
 * Builds and lays out a list of expandable cards, one per audio entry, from events raised by
 * ReportDetailModel. Awake subscribes to the model's userImgChange and audioListChange events.
 * UserImgChange shows the user's head image, downloading it first when the local file is missing.
 * AudioListChange takes pooled card objects, fills in their text, audio clip and image, and wires
 * each title Button to flip that card's entry in model.isOpens. Every frame, Update reads isOpens
 * and model.audioList to show or hide content, place and size each card, stack the cards, and set
 * the scroll content height; OnDestroy removes both handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using DG.Tweening;

public class ReportDetailView : MonoBehaviour {
    /// <summary>
    /// Found on the same GameObject; besides raising the events, it holds isOpens, which this view
    /// writes and reads by card index.
    /// </summary>
    private ReportDetailModel reportDetailModel;
    /// <summary>
    /// Cards for the current list, in list order. Update reads model.audioList[i] and isOpens[i]
    /// for each index, so both must have at least objs.Count entries.
    /// </summary>
    private List<GameObject> objs;
    /// <summary>
    /// One entry per card, at (0, -(i*100+10)); for example the third card (i=2) gets (0,-210).
    /// </summary>
    private List<Vector2> pos;
    private List<float> heights;
    private void Awake()
    {
        // Subscribing in Awake means events raised after this point reach the view.
        reportDetailModel = GetComponent<ReportDetailModel>();
        reportDetailModel.userImgChange += UserImgChange;
        reportDetailModel.audioListChange += AudioListChange;
    }
    /// <summary>
    /// _url is a file name, joined both to the local download directory and to the web head-image
    /// base. A local copy is loaded at 120x120; otherwise the file is downloaded into the same
    /// directory and loaded from there in the callback.
    /// </summary>
    private void UserImgChange(string _url)
    {
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url))
        {
            reportDetailModel.userImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url,120,120);
        }
        else
        {
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + _url, ResourcePool.GetBDUserImg(), 120, 120, null, (_file, error) =>
            {
                // The check is needed because a destroyed Unity object compares equal to null, and
                // the download can finish after the image is gone.
                if(reportDetailModel.userImg != null)
                    reportDetailModel.userImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url, 120, 120);
            });
        }
    }
    /// <summary>
    /// Replaces all per-card state (pos, heights, isOpens) and takes _list.Count new objects from
    /// the pool, so indices restart at 0.
    /// </summary>
    private void AudioListChange(List<AudioData> _list)
    {
        pos = new List<Vector2>();
        heights = new List<float>();
        // Every card starts open.
        reportDetailModel.isOpens = new List<bool>();
        objs = Singleton<ObjectPool>.Instance.Add(ResType.CommentDetailListBtn, _list.Count);
        for (int i = 0; i < objs.Count; i++)
        {
            pos.Add(new Vector2(0,-(i * 100 + 10)));
            heights.Add(0);
            reportDetailModel.isOpens.Add(true);
            // Passing false keeps the prefab's local layout values under the list instead of
            // preserving its world position.
            objs[i].transform.SetParent(reportDetailModel.list.transform,false);
            objs[i].transform.Find("title/num").GetComponent<Text>().text = "NO."+(i+1);
            objs[i].transform.Find("title").GetComponent<Image>().sprite = reportDetailModel.typeBg;
            objs[i].transform.Find("title/type").gameObject.SetActive(false);
            // Rich text: a size-32 dark label before the Chinese text, a blank line, then a label
            // before the English text.
            objs[i].transform.Find("content/user/text/Text").GetComponent<Text>().text = "<size=32><color='#242424'>中文：</color></size>"+_list[i].cnText+ "\n\n<size=32><color='#242424'>英文：</color></size>" + _list[i].enText;
            objs[i].transform.Find("content/user/text/Text/AddTextBtn").gameObject.SetActive(false);
            objs[i].transform.Find("content/user/sound/AddSoundBtn").gameObject.SetActive(false);
            // The clip is loaded from the local works-audio directory using the entry's audio file
            // name.
            objs[i].transform.Find("content/user/sound").GetComponent<AudioTool>().audio.clip = Singleton<BaseMusic>.Instance.GetAudioClip(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserWorksAudio()) + _list[i].audio);
            objs[i].transform.Find("content/user/sound").GetComponent<AudioTool>().Init(reportDetailModel.audios);
            // Copies i so that each closure below captures its own card index; capturing i itself
            // would give every closure the loop's final value.
            int num = i;
            //头像
            if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + reportDetailModel.data.userInfo.userHeadImg))
            {
                // Sets the head image as the sprite of the card's sound block.
                objs[num].transform.Find("content/user/sound").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + reportDetailModel.data.userInfo.userHeadImg, 120, 120);
            }
            else
            {
                Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + reportDetailModel.data.userInfo.userHeadImg, ResourcePool.GetBDUserImg(), 120, 120, null, (_file, error) =>
                {
                    // Find returns null once the card's hierarchy is gone, so the late callback
                    // does nothing then.
                    if(objs[num].transform.Find("content/user/sound") != null)
                        objs[num].transform.Find("content/user/sound").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + reportDetailModel.data.userInfo.userHeadImg, 120, 120);
                });
            }

            // Pooled objects keep their Button from an earlier use, so only one Button is added;
            // with a second Button each tap would toggle twice and cancel out. The earlier use's
            // listener, with its index, is replaced with this card's.
            if (!objs[i].transform.Find("title").GetComponent<Button>())
            {
                objs[i].transform.Find("title").gameObject.AddComponent<Button>();
            }
            objs[i].transform.Find("title").GetComponent<Button>().onClick.RemoveAllListeners();
            objs[i].transform.Find("title").GetComponent<Button>().onClick.AddListener(() => {
                // Only the flag changes here; Update applies the new open or closed layout on the
                // next frame.
                if (reportDetailModel.isOpens[num])
                    reportDetailModel.isOpens[num] = false;
                else
                    reportDetailModel.isOpens[num] = true;
            });
        }
    }
    /// <summary>
    /// Lays out every card again each frame, in index order, because each card's position depends
    /// on the previous card's background height set earlier in the same pass.
    /// </summary>
    private void Update() {
        if (objs != null)
        {
            for (int i = 0; i < objs.Count; i++)
            {
                if (reportDetailModel.isOpens[i])
                {
                    objs[i].transform.Find("title/OnOrOffBtn/Text").GetComponent<Text>().text = "收起";
                    // The sound block sits 140 below the bottom of the text: text.y - text height
                    // - 140. For example, text at -50 with height 200 puts it at -390.
                    objs[i].transform.Find("content/user/sound").transform.localPosition = new Vector2(objs[i].transform.Find("content/user/sound").transform.localPosition.x, objs[i].transform.Find("content/user/text").transform.localPosition.y - objs[i].transform.Find("content/user/text/Text").GetComponent<RectTransform>().sizeDelta.y - 140);

                    // The teacher block is shown when the entry has reply text, a reply recording,
                    // or both. Each of the three cases below sets its own background height.
                    if (!string.IsNullOrEmpty(reportDetailModel.audioList[i].text) || !string.IsNullOrEmpty(reportDetailModel.audioList[i].recordWav))
                    {
                        objs[i].transform.Find("content/teacher").gameObject.SetActive(true);
                        // Placed 80 below the user's sound block.
                        objs[i].transform.Find("content/teacher").transform.localPosition = new Vector2(objs[i].transform.Find("content/teacher").transform.localPosition.x, objs[i].transform.Find("content/user/sound").transform.localPosition.y - 80);
                        //教师回复喔
                        #region
                        if (!string.IsNullOrEmpty(reportDetailModel.audioList[i].text) && !string.IsNullOrEmpty(reportDetailModel.audioList[i].recordWav))
                        {
                            objs[i].transform.Find("content/teacher/CommentText").gameObject.SetActive(true);
                            objs[i].transform.Find("content/teacher/sound").gameObject.SetActive(true);
                            objs[i].transform.Find("content/teacher/CommentText").GetComponent<Text>().text = reportDetailModel.audioList[i].text;
                            objs[i].transform.Find("content/teacher/sound").transform.localPosition = new Vector2(objs[i].transform.Find("content/teacher/sound").transform.localPosition.x, objs[i].transform.Find("content/teacher/CommentText").transform.localPosition.y - objs[i].transform.Find("content/teacher/CommentText").transform.GetComponent<RectTransform>().sizeDelta.y -100);
                            // Background height is |sound.y + teacherSound.y - 210|. With sound at
                            // -390 and teacher sound at -250: -390 - 250 - 210 = -850, giving 850.
                            objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta = new Vector2(objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta.x, Mathf.Abs(objs[i].transform.Find("content/user/sound").transform.localPosition.y + objs[i].transform.Find("content/teacher/sound").transform.localPosition.y - 210));
                        }
                        if (!string.IsNullOrEmpty(reportDetailModel.audioList[i].text) && string.IsNullOrEmpty(reportDetailModel.audioList[i].recordWav))
                        {
                            objs[i].transform.Find("content/teacher/CommentText").gameObject.SetActive(true);
                            objs[i].transform.Find("content/teacher/sound").gameObject.SetActive(false);
                            objs[i].transform.Find("content/teacher/CommentText").GetComponent<Text>().text = reportDetailModel.audioList[i].text;
                            // Text-only reply: the height adds the comment text's height to its
                            // offset, with a margin of 160.
                            objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta = new Vector2(objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta.x, Mathf.Abs(objs[i].transform.Find("content/user/sound").transform.localPosition.y + objs[i].transform.Find("content/teacher/CommentText").transform.localPosition.y - objs[i].transform.Find("content/teacher/CommentText").transform.GetComponent<RectTransform>().sizeDelta.y - 160));
                        }
                        if(string.IsNullOrEmpty(reportDetailModel.audioList[i].text) && !string.IsNullOrEmpty(reportDetailModel.audioList[i].recordWav))
                        {
                            objs[i].transform.Find("content/teacher/CommentText").gameObject.SetActive(false);
                            objs[i].transform.Find("content/teacher/sound").gameObject.SetActive(true);
                            // Recording-only reply: the teacher sound sits at a fixed -129 and the
                            // height is |sound.y - 310|. For example, sound at -390 gives 700.
                            objs[i].transform.Find("content/teacher/sound").transform.localPosition = new Vector2(objs[i].transform.Find("content/teacher/sound").transform.localPosition.x, -129);
                            objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta = new Vector2(objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta.x, Mathf.Abs(objs[i].transform.Find("content/user/sound").transform.localPosition.y - 310));
                        }
                        #endregion
                    }
                    else
                    {
                        objs[i].transform.Find("content/teacher").gameObject.SetActive(false);
                        // With no reply the height is |sound.y - 110|. For example, sound at -390
                        // gives 500.
                        objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta = new Vector2(objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta.x, Mathf.Abs(objs[i].transform.Find("content/user/sound").transform.localPosition.y - 110));
                    }
                    // Checking activeSelf avoids calling SetActive on every frame.
                    if (!objs[i].transform.Find("content").gameObject.activeSelf)
                        objs[i].transform.Find("content").gameObject.SetActive(true);
                }
                else
                {
                    objs[i].transform.Find("title/OnOrOffBtn/Text").GetComponent<Text>().text = "展开";
                    // A closed card is 75 tall.
                    objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta = new Vector2(objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta.x, 75);
                    if (objs[i].transform.Find("content").gameObject.activeSelf)
                        objs[i].transform.Find("content").gameObject.SetActive(false);
                }
                // Each card sits 20 below the bottom of the previous card's background. A previous
                // card at y 0 with height 400 puts the next one at -420.
                if (i > 0)
                    objs[i].transform.localPosition = new Vector2(0, objs[i - 1].transform.localPosition.y - objs[i - 1].transform.Find("bg").GetComponent<RectTransform>().sizeDelta.y -20);
                else
                    objs[i].transform.localPosition = Vector2.zero;
            }
            // The model's isOpen flag chooses the label of the shared button under Message.
            if (reportDetailModel.isOpen)
                transform.Find("Message/OnOrOffBtn").transform.Find("Text").GetComponent<Text>().text = "收起全部";
            else
                transform.Find("Message/OnOrOffBtn").transform.Find("Text").GetComponent<Text>().text = "展开全部";
            // Content height for the scroll view: bottom of the last card plus 100 px margin,
            // when there is a card.
            if (objs.Count > 0)
                reportDetailModel.list.GetComponent<RectTransform>().sizeDelta = new Vector2(750, Mathf.Abs(objs[objs.Count-1].transform.localPosition.y - objs[objs.Count-1].transform.Find("bg").GetComponent<RectTransform>().sizeDelta.y) + 100);
        }
    }
    /// <summary>
    /// Removing the handlers stops the model from calling into a destroyed view.
    /// </summary>
    private void OnDestroy()
    {
        reportDetailModel.userImgChange -= UserImgChange;
        reportDetailModel.audioListChange -= AudioListChange;
    }
}
