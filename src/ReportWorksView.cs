/*
 * Shows the works rows as pooled list items, creating only those near the visible part of
 * workListGame. RowsChange hides every shown item and sets the content height. Each frame, Update
 * adds items whose row falls within the load range and hides those outside it. Items are keyed by
 * row index in addGameList, which the controller also clears. Tapping an item opens the report
 * detail UI with that row's worksId and listId.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;
using DG.Tweening;
using AssemblyCSharp.Assets.Tool;
using System.Text.RegularExpressions;

public class ReportWorksView : MonoBehaviour {
    private ReportWorksModel reportWorksModel;
    private void Awake()
    {
        reportWorksModel = GetComponent<ReportWorksModel>();
        reportWorksModel.rowsChange += RowsChange;
        transform.Find("Message/TeacherId").GetComponent<Text>().text = "教师ID:" + DDOLSingleton<UserData>.Instance.user.userId;
    }
    //更新列表
    private void RowsChange(List<OrderData.RowData> _rows)
    {
        // The shown items belong to the rows before the change, so they go back to the pool and
        // Update builds them again from the new rows.
        foreach (GameObject obj in reportWorksModel.addGameList.Values)
            obj.SetActive(false);
        reportWorksModel.addGameList.Clear();
        // Each row is 150 tall plus a 60 margin. For example, 10 rows give 1560 and no rows give
        // 60.
        reportWorksModel.workListGame.GetComponent<RectTransform>().sizeDelta = new Vector2(750,_rows.Count<=0?60:(_rows.Count * 150+60));
    }
    private void OnDestroy()
    {
        reportWorksModel.rowsChange -= RowsChange;
    }

    //添加作品列表
    private void CommentWorksAdd(int _id)
    {
        GameObject obj = Singleton<ObjectPool>.Instance.Add(ResType.WorkListBtn, 1)[0];
        // Replaces the null placeholder that Update put in the dictionary before calling this
        // method.
        reportWorksModel.addGameList[_id] = obj;
        obj.transform.SetParent(reportWorksModel.workListGame.transform, false);
        // Row i sits at -150i - 20; for example, row 3 is at -470.
        obj.transform.localPosition = new Vector2(0, -_id * 150 - 20);
        obj.transform.Find("id/Text").GetComponent<Text>().text = "NO:"+ reportWorksModel.rows[_id].worksId;
        if (reportWorksModel.rows[_id].readUnit != null)
            obj.transform.Find("Text").GetComponent<Text>().text = "Lv." + reportWorksModel.rows[_id].readLevel + " Unit-" + reportWorksModel.rows[_id].readUnit + " " + reportWorksModel.rows[_id].readCnName;
        else
            obj.transform.Find("Text").GetComponent<Text>().text = "album " + reportWorksModel.rows[_id].readCnName;
        // The parts of createTime before and after the "T" are shown joined with a space.
        string[] date = Regex.Split(reportWorksModel.rows[_id].createTime,"T",RegexOptions.IgnoreCase);
        obj.transform.Find("time").GetComponent<Text>().text = date[0] +" "+ date[1];
        obj.transform.Find("book").gameObject.SetActive(false);
        obj.transform.Find("song").gameObject.SetActive(false);
        switch (reportWorksModel.rows[_id].courseType)
        {
            case CourseType.book:
                obj.transform.Find("book").gameObject.SetActive(true);
                break;
            case CourseType.song:
                obj.transform.Find("song").gameObject.SetActive(true);
                break;
        }
        // The name carries the row index. A pooled item keeps its single listener, so reading the
        // name at tap time opens the item's current row.
        obj.name = _id.ToString();
        if (!obj.GetComponent<Button>())
        {
            obj.AddComponent<Button>().onClick.AddListener(() => {
               Singleton<UIManager>.Instance.OpenUI(UIType.Teacher_ReportDetail, reportWorksModel.rows[int.Parse(obj.name)].worksId, reportWorksModel.rows[int.Parse(obj.name)].listId);
            });
        }
    }

    private void Update()
    {
        if(reportWorksModel.rows != null)
        {
            for (int i = 0; i < reportWorksModel.rows.Count; i++)
            {
                //加载范围
                if (reportWorksModel.workListGame.transform.localPosition.y - i * 150 > -Global.screenHeight && reportWorksModel.workListGame.transform.localPosition.y - i * 150 < Global.screenHeight / 2)
                {
                    if (!reportWorksModel.addGameList.ContainsKey(i))
                    {
                        // The placeholder marks the index as taken before the item is built.
                        reportWorksModel.addGameList.Add(i, null);
                        CommentWorksAdd(i);
                    }

                }
                else {//移除范围
                    if (reportWorksModel.addGameList.ContainsKey(i))
                    {
                        reportWorksModel.addGameList[i].SetActive(false);
                        reportWorksModel.addGameList.Remove(i);
                    }
                }
            }
        }
    }
}
