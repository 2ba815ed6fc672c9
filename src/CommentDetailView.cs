/*
 * Builds and lays out a list of comment rows for a set of audio entries, driven by events on the
 * sibling CommentDetailModel component. Awake subscribes to the model's user-image and audio-list
 * events, and OnDestroy removes those handlers. When the audio list changes, pooled row objects
 * are filled with text, audio clips and avatars. Each row's edit buttons get listeners that point
 * the model's edit fields at that row's entry. Update then runs every frame: it restyles each row
 * from the model's audioList and isOpens, sizes each row's background to its content, and stacks
 * the rows downward. objs, isOpens and audioList are indexed together, so they must keep matching
 * lengths.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;

/// <summary>
/// Expects a CommentDetailModel on the same GameObject, since Awake fetches it with GetComponent
/// and uses it without a null check.
/// </summary>
public class CommentDetailView : MonoBehaviour
{
    /// <summary>
    /// Sibling model that supplies data, sprites and flags, and receives the edit targets set by
    /// the row buttons; fetched once in Awake.
    /// </summary>
    CommentDetailModel commentDetailModel;

    /// <summary>
    /// Rows for the current audio list, in list order. It stays null until the first
    /// AudioListChange, and Update does nothing until then.
    /// </summary>
    List<GameObject> objs;
    List<Vector2> pos;
    List<float> heights;
    /// <summary>
    /// Recomputed each frame in Update; true when at least one row has a teacher text or recording,
    /// which decides whether the preview object may show.
    /// </summary>
    bool isPost;

    /// <summary>
    /// Handlers are attached here and detached in OnDestroy, so the model keeps no delegate to this
    /// view after it is destroyed.
    /// </summary>
    void Awake()
    {
        commentDetailModel = GetComponent<CommentDetailModel>();
        commentDetailModel.userImgChange += UserImgChange;
        commentDetailModel.audioListChange += AudioListChange;
    }

    /// <summary>
    /// Uses the cached file when it exists; otherwise downloads into the user-image folder and, in
    /// the callback, loads from the same cache path whatever the error argument holds. The null
    /// check on userImg covers a download that finishes after the image object is gone.
    /// </summary>
    private void UserImgChange(string _url)
    {
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url))
        {
            commentDetailModel.userImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url, 120, 120);
        }
        else
        {
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + _url, ResourcePool.GetBDUserImg(), 120, 120, null, (_file, error) =>
            {
                if (commentDetailModel.userImg != null)
                {
                    commentDetailModel.userImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url, 120, 120);
                }
            });
        }
    }

    /// <summary>
    /// Rebuilds every row for a new list. The pool is asked for _list.Count objects, and the loop
    /// runs over objs.Count while indexing _list, so both counts must match. The last row is
    /// labelled and filled differently from the rows before it.
    /// </summary>
    private void AudioListChange(List<AudioData> _list)
    {
        pos = new List<Vector2>();
        heights = new List<float>();
        // isOpens is replaced with one true per row, so every row starts expanded; the title
        // listener and Update both index it by row.
        commentDetailModel.isOpens = new List<bool>();
        objs = Singleton<ObjectPool>.Instance.Add(ResType.CommentDetailListBtn, _list.Count);
        for (int i = 0; i < objs.Count; i++)
        {
            // Starting offsets are 100 units apart from -10: row 0 gets (0, -10) and row 3 gets
            // (0, -310).
            pos.Add(new Vector2(0, -i * 100 - 10));
            heights.Add(0);
            commentDetailModel.isOpens.Add(true);
            // Passing false keeps the pooled row's local position, rotation and scale instead of
            // preserving its world placement under the new parent.
            objs[i].transform.SetParent(commentDetailModel.list.transform, false);
            // With 4 entries, rows 0 to 2 read NO.1, NO.2, NO.3, and row 3 gets the fixed label
            // instead of a number.
            if (i < objs.Count - 1)
            {
                objs[i].transform.Find("title/num").GetComponent<Text>().text = "NO." + (i + 1).ToString();
            }
            else
            {
                objs[i].transform.Find("title/num").GetComponent<Text>().text = "总  评";
            }
            // The status label set here depends on whether the entry has recordWav or text; Update
            // repeats the same test each frame, so the label follows later edits.
            if (!string.IsNullOrEmpty(_list[i].recordWav)||!string.IsNullOrEmpty(_list[i].text))
            {
                objs[i].transform.Find("title/type").GetComponent<Text>().text = "已点评";
            }
            else
            {
                objs[i].transform.Find("title/type").GetComponent<Text>().text = "未点评";
            }
            // Rows before the last show cnText and enText under two headings; the last row shows
            // the same two fields under different headings. The size and color rich-text tags
            // style only the headings.
            if (i < objs.Count - 1)
            {
                objs[i].transform.Find("content/user/text/Text").GetComponent<Text>().text = "<size=32><color='#242424'>中文：</color></size>" + _list[i].cnText
                + "\n\n<size=32><color='#242424'>英文：</color></size>" + _list[i].enText;
            }
            else
            {
                objs[i].transform.Find("content/user/text/Text").GetComponent<Text>().text = "<size=32><color='#242424'>总结：</color></size>" + _list[i].cnText
                + "\n\n<size=32><color='#242424'>总结音频：</color></size>" + _list[i].enText;
            }
            // Only entries with audio get a clip, loaded from the user-works-audio download
            // folder, and an AudioTool initialised with the model's shared audios.
            if (!string.IsNullOrEmpty(_list[i].audio))
            {
                // A pooled row may come back from an entry without audio, so the controls are shown again.
                objs[i].transform.Find("content/user/sound").GetComponent<Image>().enabled = true;
                objs[i].transform.Find("content/user/sound/soundPlayBtn").gameObject.SetActive(true);
                objs[i].transform.Find("content/user/sound").GetComponent<AudioTool>().audio.clip = Singleton<BaseMusic>.Instance.GetAudioClip(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserWorksAudio()) + _list[i].audio);
                objs[i].transform.Find("content/user/sound").GetComponent<AudioTool>().Init(commentDetailModel.audios);
            }
            else
            {
                // This title sprite is only a starting value, because Update assigns the title
                // sprite again on every frame.
                objs[i].transform.Find("title").GetComponent<Image>().sprite = commentDetailModel.zpTitlebg;
                objs[i].transform.Find("content/user/sound").GetComponent<Image>().enabled = false;
                objs[i].transform.Find("content/user/sound/soundPlayBtn").gameObject.SetActive(false);
            }
            // recordWav is passed to GetAudioClip as it is, unlike audio, which is joined to a
            // download directory.
            if (!string.IsNullOrEmpty(_list[i].recordWav))
            {
                objs[i].transform.Find("content/teacher/sound").GetComponent<AudioTool>().audio.clip = Singleton<BaseMusic>.Instance.GetAudioClip(_list[i].recordWav);
                objs[i].transform.Find("content/teacher/sound").GetComponent<AudioTool>().Init(commentDetailModel.audios);
            }
            // num copies i so that each lambda below captures this row's index; capturing i itself
            // would give every listener the loop's final value.
            int num = i;
            // The owning user's avatar is drawn on the user sound image, using the same
            // cache-then-download pattern as UserImgChange; the callback finds the child again in
            // case the row has changed meanwhile.
            if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + commentDetailModel.data.userInfo.userHeadImg))
            {
                objs[num].transform.Find("content/user/sound").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + commentDetailModel.data.userInfo.userHeadImg, 120, 120);
            }
            else
            {
                Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + commentDetailModel.data.userInfo.userHeadImg, ResourcePool.GetBDUserImg(), 120, 120, null, (_file, error) =>
                {
                    if (objs[num].transform.Find("content/user/sound") != null)
                    {
                        objs[num].transform.Find("content/user/sound").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + commentDetailModel.data.userInfo.userHeadImg, 120, 120);
                    }
                });
            }
            // The edit buttons are shown only when isEditor is set, but their listeners are
            // attached either way.
            objs[i].transform.Find("content/user/text/Text/AddTextBtn").gameObject.SetActive(commentDetailModel.isEditor);
            // Buttons are added only when missing, because pooled rows can come back with the
            // Button from an earlier fill; its listener from that fill is replaced with this one.
            if (!objs[i].transform.Find("content/user/text/Text/AddTextBtn").GetComponent<Button>())
            {
                objs[i].transform.Find("content/user/text/Text/AddTextBtn").gameObject.AddComponent<Button>();
            }
            objs[i].transform.Find("content/user/text/Text/AddTextBtn").GetComponent<Button>().onClick.RemoveAllListeners();
            // Switches the EditTool panel to text mode, points editAudioData at this entry and
            // editTextTool at the teacher comment Text, clears editAudioTool and prefills the
            // input. The panel height is screenHeight - 500, so a height of 1334 gives 834.
            objs[i].transform.Find("content/user/text/Text/AddTextBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                transform.Find("EditTool").gameObject.SetActive(true);
                transform.Find("EditTool/EditTool/Text").gameObject.SetActive(true);
                transform.Find("EditTool/EditTool/SoundBtn").gameObject.SetActive(false);
                commentDetailModel.editAudioData = _list[num];
                commentDetailModel.editTextTool = objs[num].transform.Find("content/teacher/CommentText").GetComponent<Text>();
                commentDetailModel.editTime = objs[num].transform.Find("content/teacher/message/time").GetComponent<Text>();
                commentDetailModel.editAudioTool = null;
                transform.Find("EditTool/EditTool/Text").GetComponent<InputField>().text = commentDetailModel.editTextTool.text;
                transform.Find("EditTool/EditTool").GetComponent<RectTransform>().sizeDelta = new Vector2(750, Global.screenHeight - 500);
            });
            // The user-side add-sound button opens the same panel in audio mode.
            objs[i].transform.Find("content/user/sound/AddSoundBtn").gameObject.SetActive(commentDetailModel.isEditor);
            if (!objs[i].transform.Find("content/user/sound/AddSoundBtn").GetComponent<Button>())
            {
                objs[i].transform.Find("content/user/sound/AddSoundBtn").gameObject.AddComponent<Button>();
            }
            objs[i].transform.Find("content/user/sound/AddSoundBtn").GetComponent<Button>().onClick.RemoveAllListeners();
            // Audio mode hides the input, sets editTextTool to null and editAudioTool to the
            // teacher sound AudioTool, and fixes the panel at 750 by 300. editTime points at the
            // row's time Text in both modes.
            objs[i].transform.Find("content/user/sound/AddSoundBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                transform.Find("EditTool").gameObject.SetActive(true);
                transform.Find("EditTool/EditTool/Text").gameObject.SetActive(false);
                transform.Find("EditTool/EditTool/SoundBtn").gameObject.SetActive(true);
                commentDetailModel.editAudioData = _list[num];
                commentDetailModel.editTextTool = null;
                commentDetailModel.editTime = objs[num].transform.Find("content/teacher/message/time").GetComponent<Text>();
                commentDetailModel.editAudioTool = objs[num].transform.Find("content/teacher/sound").GetComponent<AudioTool>();
                transform.Find("EditTool/EditTool").GetComponent<RectTransform>().sizeDelta =new Vector2(750, 300);
            });
            // The teacher sound's xgBtn is wired exactly like AddSoundBtn, so both lead to the
            // same audio-mode edit of this entry.
            objs[i].transform.Find("content/teacher/sound/xgBtn").gameObject.SetActive(commentDetailModel.isEditor);
            if (!objs[i].transform.Find("content/teacher/sound/xgBtn").GetComponent<Button>())
            {
                objs[i].transform.Find("content/teacher/sound/xgBtn").gameObject.AddComponent<Button>();
            }
            objs[i].transform.Find("content/teacher/sound/xgBtn").GetComponent<Button>().onClick.RemoveAllListeners();
            objs[i].transform.Find("content/teacher/sound/xgBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                transform.Find("EditTool").gameObject.SetActive(true);
                transform.Find("EditTool/EditTool/Text").gameObject.SetActive(false);
                transform.Find("EditTool/EditTool/SoundBtn").gameObject.SetActive(true);
                commentDetailModel.editAudioData = _list[num];
                commentDetailModel.editTextTool = null;
                commentDetailModel.editTime = objs[num].transform.Find("content/teacher/message/time").GetComponent<Text>();
                commentDetailModel.editAudioTool = objs[num].transform.Find("content/teacher/sound").GetComponent<AudioTool>();
                transform.Find("EditTool/EditTool").GetComponent<RectTransform>().sizeDelta = new Vector2(750, 300);
            });
            // The comment text's xgBtn is wired exactly like AddTextBtn and prefills the input
            // with the current comment.
            objs[i].transform.Find("content/teacher/CommentText/xgBtn").gameObject.SetActive(commentDetailModel.isEditor);
            if (!objs[i].transform.Find("content/teacher/CommentText/xgBtn").GetComponent<Button>())
            {
                objs[i].transform.Find("content/teacher/CommentText/xgBtn").gameObject.AddComponent<Button>();
            }
            objs[i].transform.Find("content/teacher/CommentText/xgBtn").GetComponent<Button>().onClick.RemoveAllListeners();
            objs[i].transform.Find("content/teacher/CommentText/xgBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                transform.Find("EditTool").gameObject.SetActive(true);
                transform.Find("EditTool/EditTool/Text").gameObject.SetActive(true);
                transform.Find("EditTool/EditTool/SoundBtn").gameObject.SetActive(false);
                commentDetailModel.editAudioData = _list[num];
                commentDetailModel.editTextTool = objs[num].transform.Find("content/teacher/CommentText").GetComponent<Text>();
                commentDetailModel.editTime = objs[num].transform.Find("content/teacher/message/time").GetComponent<Text>();
                commentDetailModel.editAudioTool = null;
                transform.Find("EditTool/EditTool/Text").GetComponent<InputField>().text = commentDetailModel.editTextTool.text;
                transform.Find("EditTool/EditTool").GetComponent<RectTransform>().sizeDelta = new Vector2(750, Global.screenHeight - 500);
            });
            // The teacher avatar comes from teacherBasic when present; otherwise the logged-in
            // user's avatar from UserData is used. Each source is cached or downloaded the same
            // way.
            if (commentDetailModel.data.teacherBasic != null)
            {
                if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + commentDetailModel.data.teacherBasic.avatar))
                {
                    objs[num].transform.Find("content/teacher/sound").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + commentDetailModel.data.teacherBasic.avatar, 120, 120);
                }
                else
                {
                    Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + commentDetailModel.data.teacherBasic.avatar, ResourcePool.GetBDUserImg(), 120, 120, null, (_file, error) =>
                    {
                        if (objs[num].transform.Find("content/teacher/sound") != null)
                        {
                            objs[num].transform.Find("content/teacher/sound").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + commentDetailModel.data.teacherBasic.avatar, 120, 120);
                        }
                    });
                }
            }
            else if(SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + DDOLSingleton<UserData>.Instance.user.avatar))
            {
                objs[num].transform.Find("content/teacher/sound").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + DDOLSingleton<UserData>.Instance.user.avatar, 120, 120);
            }
            else
            {
                Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + DDOLSingleton<UserData>.Instance.user.avatar, ResourcePool.GetBDUserImg(), 120, 120, null, (_file, error) =>
                {
                    if (objs[num].transform.Find("content/teacher/sound") != null)
                    {
                        objs[num].transform.Find("content/teacher/sound").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + DDOLSingleton<UserData>.Instance.user.avatar, 120, 120);
                    }
                });
            }
            // This Button also survives pooling, so its listener from an earlier fill, with that
            // fill's num, is replaced with this one.
            if(!objs[i].transform.Find("title").GetComponent<Button>())
            {
                objs[i].transform.Find("title").gameObject.AddComponent<Button>();
            }
            objs[i].transform.Find("title").GetComponent<Button>().onClick.RemoveAllListeners();
            // Clicking the title only flips isOpens[num]; Update collapses or expands the row on
            // the next frame.
            objs[i].transform.Find("title").GetComponent<Button>().onClick.AddListener(()=> 
            {
                if(commentDetailModel.isOpens[num])
                {
                    commentDetailModel.isOpens[num] = false;
                }
                else
                {
                    commentDetailModel.isOpens[num] = true;
                }
            });
        }
    }

    /// <summary>
    /// Relays out every row on each frame. Rows must be handled in order, because row i is placed
    /// using the position and background height that this same pass has just given row i-1.
    /// </summary>
    void Update()
    {
        if (objs != null)
        {
            isPost = false;
            for (int i = 0; i < objs.Count; i++)
            {
                // audioList is read by row index, so it needs at least objs.Count entries. A row
                // counts as commented when it has text or recordWav.
                if (!string.IsNullOrEmpty(commentDetailModel.audioList[i].text)|| !string.IsNullOrEmpty(commentDetailModel.audioList[i].recordWav))
                {
                    isPost = true;
                    objs[i].transform.Find("title/type").GetComponent<Text>().text = "已点评";
                    // Commented rows use Typebg, except the last, which uses zpTitlebg; rows
                    // without a comment use unTypebg.
                    if (i < objs.Count - 1)
                    {
                        objs[i].transform.Find("title").GetComponent<Image>().sprite = commentDetailModel.Typebg;
                    }
                    else
                    {
                        objs[i].transform.Find("title").GetComponent<Image>().sprite = commentDetailModel.zpTitlebg;
                    }
                }
                else
                {
                    objs[i].transform.Find("title/type").GetComponent<Text>().text = "未点评";
                    objs[i].transform.Find("title").GetComponent<Image>().sprite = commentDetailModel.unTypebg;
                }
                if(commentDetailModel.isOpens[i])
                {
                    objs[i].transform.Find("title/OnOrOffBtn/Text").GetComponent<Text>().text = "收起";
                    // The user sound sits 140 below the bottom of the user text: y = textY -
                    // textHeight - 140. For example, text at -60 with height 200 puts it at -400.
                    objs[i].transform.Find("content/user/sound").transform.localPosition = new Vector2(
                        objs[i].transform.Find("content/user/sound").transform.localPosition.x,
                        objs[i].transform.Find("content/user/text").transform.localPosition.y -
                        objs[i].transform.Find("content/user/text/Text").GetComponent<RectTransform>().sizeDelta.y - 140);
                    // The teacher block is shown only when the entry has a comment, and it is
                    // placed 80 below the user sound.
                    if (!string.IsNullOrEmpty(commentDetailModel.audioList[i].text) || !string.IsNullOrEmpty(commentDetailModel.audioList[i].recordWav))
                    {
                        objs[i].transform.Find("content/teacher").gameObject.SetActive(true);
                        objs[i].transform.Find("content/teacher").transform.localPosition = new Vector2(objs[i].transform.Find("content/teacher").transform.localPosition.x,
                            objs[i].transform.Find("content/user/sound").transform.localPosition.y - 80);
                        // With both text and recording, the sound goes 100 below the comment text.
                        // The background height is |userSoundY + teacherSoundY - 210|, so -400 and
                        // -300 give 910.
                        if (!string.IsNullOrEmpty(commentDetailModel.audioList[i].text) && !string.IsNullOrEmpty(commentDetailModel.audioList[i].recordWav))
                        {
                            objs[i].transform.Find("content/teacher/CommentText").gameObject.SetActive(true);
                            objs[i].transform.Find("content/teacher/sound").gameObject.SetActive(true);
                            objs[i].transform.Find("content/teacher/CommentText").GetComponent<Text>().text = commentDetailModel.audioList[i].text;
                            objs[i].transform.Find("content/teacher/sound").transform.localPosition = new Vector2(
                                objs[i].transform.Find("content/teacher/sound").transform.localPosition.x,
                                objs[i].transform.Find("content/teacher/CommentText").transform.localPosition.y -
                                objs[i].transform.Find("content/teacher/CommentText").transform.GetComponent<RectTransform>().sizeDelta.y - 100);
                            objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta = new Vector2(
                                objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta.x,
                                Mathf.Abs(objs[i].transform.Find("content/user/sound").transform.localPosition.y +
                                objs[i].transform.Find("content/teacher/sound").transform.localPosition.y - 210));
                        }
                        else if (!string.IsNullOrEmpty(commentDetailModel.audioList[i].text))
                        {
                            objs[i].transform.Find("content/teacher/CommentText").gameObject.SetActive(true);
                            objs[i].transform.Find("content/teacher/sound").gameObject.SetActive(false);
                            objs[i].transform.Find("content/teacher/CommentText").GetComponent<Text>().text = commentDetailModel.audioList[i].text;
                            objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta = new Vector2(
                                objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta.x,
                                Mathf.Abs(objs[i].transform.Find("content/user/sound").transform.localPosition.y +
                                objs[i].transform.Find("content/teacher/CommentText").transform.localPosition.y -
                                objs[i].transform.Find("content/teacher/CommentText").GetComponent<RectTransform>().sizeDelta.y - 160));
                        }
                        else
                        {
                            objs[i].transform.Find("content/teacher/CommentText").gameObject.SetActive(false);
                            objs[i].transform.Find("content/teacher/sound").gameObject.SetActive(true);
                            objs[i].transform.Find("content/teacher/sound").transform.localPosition = new Vector2(objs[i].transform.Find("content/teacher/sound").transform.localPosition.x, -129);
                            objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta = new Vector2(
                                objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta.x,
                                Mathf.Abs(objs[i].transform.Find("content/user/sound").transform.localPosition.y -310));
                        }
                    }
                    else
                    {
                        objs[i].transform.Find("content/teacher").gameObject.SetActive(false);
                        objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta = new Vector2(
                            objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta.x,
                            Mathf.Abs(objs[i].transform.Find("content/user/sound").transform.localPosition.y - 110));    
                    }
                    // SetActive is called only when the state differs, instead of on every frame.
                    if (!objs[i].transform.Find("content").gameObject.activeSelf)
                    {
                        objs[i].transform.Find("content").gameObject.SetActive(true);
                    }
                }
                else
                {
                    // A collapsed row shrinks its background to 75 and hides content, leaving only
                    // the title.
                    objs[i].transform.Find("title/OnOrOffBtn/Text").GetComponent<Text>().text = "展开";
                    objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta = new Vector2(
                        objs[i].transform.Find("bg").GetComponent<RectTransform>().sizeDelta.x, 75);
                    if (objs[i].transform.Find("content").gameObject.activeSelf)
                    {
                        objs[i].transform.Find("content").gameObject.SetActive(false);
                    }
                }
                // Each row sits 20 below the bottom of the previous row's background: y_i =
                // y_{i-1} - h_{i-1} - 20. Row 0 at 0 with height 75 puts row 1 at -95.
                if (i > 0)
                {
                    objs[i].transform.localPosition = new Vector2(0, objs[i - 1].transform.localPosition.y -
                        objs[i - 1].transform.Find("bg").GetComponent<RectTransform>().sizeDelta.y - 20);
                }
                else
                {
                    objs[i].transform.localPosition = Vector2.zero;
                }
            }
            // Only the header button label follows isOpen; the flag itself is not changed in this
            // view.
            if(commentDetailModel.isOpen)
            {
                transform.Find("Message/OnOrOffBtn").transform.Find("Text").GetComponent<Text>().text = "收起全部";
            }
            else
            {
                transform.Find("Message/OnOrOffBtn").transform.Find("Text").GetComponent<Text>().text = "展开全部";
            }
            // The preview is shown only when some row has a comment and isEditor is set, and it is
            // hidden when no row has one. With comments but no editor, its state is left
            // unchanged.
            if (isPost)
            {
                if (commentDetailModel.isEditor)
                {
                    transform.Find("preview").gameObject.SetActive(true);
                }
            }
            else
            {
                transform.Find("preview").gameObject.SetActive(false);
            }
            // The list height is |lastY - lastHeight| + 100, so a last row at -95 with height 75
            // gives 270. The width is fixed at 750.
            commentDetailModel.list.GetComponent<RectTransform>().sizeDelta = new Vector2(750,
                Mathf.Abs(objs[objs.Count-1].transform.localPosition.y - objs[objs.Count - 1].transform.Find("bg").GetComponent<RectTransform>().sizeDelta.y)+100);
        }
    }

    /// <summary>
    /// Unsubscribes the same handlers that Awake attached.
    /// </summary>
    private void OnDestroy()
    {
        commentDetailModel.userImgChange -= UserImgChange;
        commentDetailModel.audioListChange -= AudioListChange;
    }
}
