/*
 * Renders the work list from CommentWorksModel. It listens to rowsChange to size the scroll
 * content, and each frame it creates pooled row buttons for rows near the screen and hides those
 * that scroll away. Shown objects live in the model's addGameList, keyed by row index, which is
 * the same dictionary the controller clears on reload. Each row shows its number, a level/unit or
 * album title, its creation time and a book or song icon, and opens the detail screen when
 * clicked.
 */
using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.MVC;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class CommentWorksView : MonoBehaviour
{
    private CommentWorksModel commentWorksModel;

    void Awake()
    {
        commentWorksModel = GetComponent<CommentWorksModel>();
        commentWorksModel.rowsChange += RowsChange;

        transform.Find("Message/TeacherId").GetComponent<Text>().text = "教师ID:" + DDOLSingleton<UserData>.Instance.user.userId;
    }

    void RowsChange(List<OrderData.RowData> _rows)
    {
        // Each row takes 150 units plus 60 of padding, so 10 rows give a height of 1560.
        commentWorksModel.workListGame.GetComponent<RectTransform>().sizeDelta = new Vector2(750, _rows.Count * 150 + 60);
    }

    void OnDestroy()
    {
        commentWorksModel.rowsChange -= RowsChange;
    }

    private void CommentWorksAdd(int _id)
    {
        GameObject wordListGame = Singleton<ObjectPool>.Instance.Add(ResType.WorkListBtn, 1)[0];
        commentWorksModel.addGameList[_id] = wordListGame;
        wordListGame.transform.SetParent(commentWorksModel.workListGame.transform, false);
        // Rows stack downward 150 apart with an offset of 20, matching the 150 spacing used in
        // RowsChange and Update.
        wordListGame.transform.localPosition = new Vector2(0, -_id * 150 - 20);
        wordListGame.transform.Find("id/Text").GetComponent<Text>().text = "NO:" + commentWorksModel.rows[_id].worksId;
        // Rows with a unit show their level and unit; all others are labelled as an album.
        if (commentWorksModel.rows[_id].readUnit!=null)
        {
            wordListGame.transform.Find("Text").GetComponent<Text>().text = "Lv." + commentWorksModel.rows[_id].readLevel + " Unit-" + commentWorksModel.rows[_id].readUnit + " " + commentWorksModel.rows[_id].readCnName;
        }
        else
        {
            wordListGame.transform.Find("Text").GetComponent<Text>().text = "album " + commentWorksModel.rows[_id].readCnName;
        }
       
        // createTime must contain a T, matched case-insensitively, that splits the date from the
        // time; otherwise reading the second part fails.
        string[] _l_array = Regex.Split(commentWorksModel.rows[_id].createTime, "T", RegexOptions.IgnoreCase);
        wordListGame.transform.Find("time").GetComponent<Text>().text = _l_array[0] + " " + _l_array[1];
        // Both icons are hidden first because a pooled object may keep an icon from an earlier
        // row; course types other than book and song show neither.
        wordListGame.transform.Find("book").gameObject.SetActive(false);
        wordListGame.transform.Find("song").gameObject.SetActive(false);
        switch (commentWorksModel.rows[_id].courseType)
        {
            case CourseType.book:
                wordListGame.transform.Find("book").gameObject.SetActive(true);
                break;
            case CourseType.song:
                wordListGame.transform.Find("song").gameObject.SetActive(true);
                break;
        }
        // The object's name stores its row index. The click listener reads the name at click time,
        // so a reused pooled object opens the row it currently shows.
        wordListGame.name = _id.ToString();
        // A pooled object that already has a Button keeps its first listener, which is why that
        // listener looks up the row through the name.
        if (!wordListGame.GetComponent<Button>())
        {
            wordListGame.AddComponent<Button>().onClick.AddListener(() =>
            {
                Singleton<UIManager>.Instance.OpenUI(UIType.Teacher_CommentDetail, commentWorksModel.rows[int.Parse(wordListGame.name)].worksId, commentWorksModel.rows[int.Parse(wordListGame.name)].listId);
            });
        }
    }

    void Update()
    {
        if (commentWorksModel.rows != null)
        {
            for (int i = 0; i < commentWorksModel.rows.Count; i++)
            {
                // Row i is kept when list y minus 150·i lies between -screenHeight and
                // screenHeight/2. Example: with y 600 and screenHeight 1000, rows 1 to 10 are
                // kept.
                if (commentWorksModel.workListGame.transform.localPosition.y - i * 150 > -Global.screenHeight && commentWorksModel.workListGame.transform.localPosition.y - i * 150 < Global.screenHeight / 2)
                {
                    if (!commentWorksModel.addGameList.ContainsKey(i))
                    {
                        // A null placeholder is added first; CommentWorksAdd then stores the real
                        // object under the same key.
                        commentWorksModel.addGameList.Add(i, null);
                        CommentWorksAdd(i);
                    }
                }
                else
                {
                    if (commentWorksModel.addGameList.ContainsKey(i))
                    {
                        commentWorksModel.addGameList[i].SetActive(false);
                        commentWorksModel.addGameList.Remove(i);
                    }
                }
            }
        }
    }

}
