/*
 * Shows one user's submitted class works as a scrolling list, and sets that user's head image from
 * the local cache or from the web. Awake subscribes to two model events: RowsChange resizes the
 * list container and UserImgChange loads the image. Update runs every frame and compares each
 * row's offset with the list's current vertical position. Rows inside the visible band get a
 * pooled button from WorkAdd, and rows outside it are hidden. The model's addGameList maps each
 * row index to the object currently showing it.
 */
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class ClassUserWorkToolView : MonoBehaviour
{
    private ClassUserWorkToolModel classUserWorkToolModel;

    private void Awake()
    {
        classUserWorkToolModel = GetComponent<ClassUserWorkToolModel>();
        // These handlers are added in Awake and removed in OnDestroy, so the view never sees model
        // changes made before Awake runs.
        classUserWorkToolModel.userImgChange += UserImgChange;
        classUserWorkToolModel.rowsChange += RowsChange;
    }

    private void UserImgChange(string _url)
    {
        // The cache path is the user-image download directory plus the file name; when the file is
        // missing, WebImage downloads it into that directory and the callback loads it from the
        // same path.
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url))
        {
            classUserWorkToolModel.userHeadImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url, 120, 120);
        }
        else
        {
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + _url, ResourcePool.GetBDUserImg(), 120, 120, null, (_file, error) =>
            {
                // The download finishes later, and the image component may have been destroyed by
                // then; Unity's overloaded null check catches that case.
                if (classUserWorkToolModel.userHeadImg != null)
                {
                    classUserWorkToolModel.userHeadImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url, 120, 120);
                }
            });
        }
    }

    private void RowsChange(List<ClassWorkData.ClassWorkInfo> _rows)
    {
        // Each row takes 150 units and 60 more are added as padding; for example, 10 rows give a
        // height of 1560.
        classUserWorkToolModel.list.GetComponent<RectTransform>().sizeDelta = new Vector2(750, _rows.Count * 150 + 60);
    }

    //id=item的id=第几个
    private void WorkAdd(int _id)
    {
        // This takes one pooled WorkListBtn and stores it under _id, replacing the null
        // placeholder that Update added.
        GameObject game = Singleton<ObjectPool>.Instance.Add(ResType.WorkListBtn, 1)[0];
        classUserWorkToolModel.addGameList[_id] = game;
        game.transform.SetParent(classUserWorkToolModel.list.transform, false);
        // Row i is placed at y = -150i - 20 (row 3 sits at -470), matching the 150-per-row height
        // set in RowsChange.
        game.transform.localPosition = new Vector2(0, -_id * 150 - 20);
        game.transform.Find("id/Text").GetComponent<Text>().text = "NO:" + classUserWorkToolModel.rows[_id].worksId;
        game.transform.Find("Text").GetComponent<Text>().text = "Lv." + ResourcePool.GetCourse(classUserWorkToolModel.rows[_id].taskReadNumber).readLevel + " Unit-" + ResourcePool.GetCourse(classUserWorkToolModel.rows[_id].taskReadNumber).readUnit + " " + classUserWorkToolModel.rows[_id].readCnName;
        // createTime is split on "T" (matched case-insensitively) and the two parts are joined
        // with a space; a value with no T gives a one-element array, and time[1] then throws.
        string[] time = Regex.Split(classUserWorkToolModel.rows[_id].createTime, "T", RegexOptions.IgnoreCase);
        game.transform.Find("time").GetComponent<Text>().text = time[0] + " " + time[1];
        // Both icons are hidden first because a pooled object may still show one from an earlier
        // use; the switch below turns on at most one, and any other readType leaves both hidden.
        game.transform.Find("book").gameObject.SetActive(false);
        game.transform.Find("song").gameObject.SetActive(false);
        game.transform.Find("CommentBtn").GetComponent<Image>().enabled = false;
        // A commentStatus of 0 shows the orange pending-review label; every other value shows the
        // reviewed label.
        if (classUserWorkToolModel.rows[_id].commentStatus == 0)
        {
            game.transform.Find("CommentBtn/Text").GetComponent<Text>().text = "<color='#EB6E41'>待点评</color>";
        }
        else
        {
            game.transform.Find("CommentBtn/Text").GetComponent<Text>().text = "已点评";
        }
        switch ((CourseType)ResourcePool.GetCourse(classUserWorkToolModel.rows[_id].taskReadNumber).readType)
        {
            case CourseType.book:
                game.transform.Find("book").gameObject.SetActive(true);
                break;

            case CourseType.song:
                game.transform.Find("song").gameObject.SetActive(true);
                break;
        }
        // The name holds the row index, and the click handler parses it again at click time, so a
        // reused object that already has its listener still opens the row it now shows.
        game.name = _id.ToString();
        // A Button and its listener are added only the first time a pooled object is used here, so
        // listeners don't pile up.
        if (!game.GetComponent<Button>())
        {
            game.AddComponent<Button>().onClick.AddListener(() =>
            {
                // isTeacher is true only when the current user's id appears in this row's
                // teacherIdList.
                bool isTeacher = false;
                for (int i = 0; i < classUserWorkToolModel.rows[int.Parse(game.name)].teacherIdList.Count; i++)
                {
                    if (DDOLSingleton<UserData>.Instance.user.userId == classUserWorkToolModel.rows[int.Parse(game.name)].teacherIdList[i])
                    {
                        isTeacher = true;
                        break;
                    }
                }
                // Null comment text and null audio are replaced with empty strings before being
                // passed to the detail UI.
                string commentText = "";
                if (classUserWorkToolModel.rows[int.Parse(game.name)].commentText != null)
                {
                    commentText = classUserWorkToolModel.rows[int.Parse(game.name)].commentText;
                }
                string commentAudio = "";
                if (classUserWorkToolModel.rows[int.Parse(game.name)].commentAudio != null)
                {
                    commentAudio = classUserWorkToolModel.rows[int.Parse(game.name)].commentAudio;
                }
                Singleton<UIManager>.Instance.OpenUI(UIType.Teacher_CommentDetail, classUserWorkToolModel.rows[int.Parse(game.name)].worksId, classUserWorkToolModel.rows[int.Parse(game.name)].listId, 1, false, isTeacher, commentText, commentAudio);
            });
        }
    }

    private void Update()
    {
        if (classUserWorkToolModel.rows != null)
        {
            for (int i = 0; i < classUserWorkToolModel.rows.Count; i++)
            {
                // A row is visible while listY - 150i lies between -screenHeight and
                // screenHeight/2. For example, with screenHeight 1334 and listY 0, rows 0 to 8 are
                // inside (row 8 gives -1200) and row 9 is outside (-1350).
                if (classUserWorkToolModel.list.transform.localPosition.y - i * 150 > -Global.screenHeight && classUserWorkToolModel.list.transform.localPosition.y - i * 150 < Global.screenHeight / 2f)
                {
                    if (!classUserWorkToolModel.addGameList.ContainsKey(i))
                    {
                        // The null placeholder marks the index as taken before WorkAdd fills in
                        // the real object.
                        classUserWorkToolModel.addGameList.Add(i, null);
                        WorkAdd(i);
                    }
                }
                else
                {
                    if (classUserWorkToolModel.addGameList.ContainsKey(i))
                    {
                        // A row that leaves the band is deactivated and its key removed, so coming
                        // back into view builds it again through WorkAdd.
                        classUserWorkToolModel.addGameList[i].SetActive(false);
                        classUserWorkToolModel.addGameList.Remove(i);
                    }
                }
            }
        }
    }

    private void OnDestroy()
    {
        classUserWorkToolModel.rowsChange -= RowsChange;
        classUserWorkToolModel.userImgChange -= UserImgChange;
    }
}
