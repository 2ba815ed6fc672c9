/*
 * Drives the teacher's paged list of works to comment on. OnLoad requests one page at a time from
 * the orders endpoint and appends the rows to CommentWorksModel, whose rows setter lets the view
 * resize the list and build the visible rows. Dragging past the bottom loads the next page, while
 * a pull-down release or an "UpData" event resets to page zero and reloads. The isload flag blocks
 * overlapping requests and also stops paging once a short page arrives. On load it may also reopen
 * a detail screen saved in PlayerPrefs for the current user.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using LitJson;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.MVC;
using UnityEngine.UI;

public class CommentWorksController : BaseUI<UIType>
{
    private CommentWorksModel commentWorksModel;
    /// <summary>
    /// True while a request is in flight or after the last page has arrived; OnLoad does nothing
    /// while it is set.
    /// </summary>
    private bool isload;//是否加载

    /// <summary>
    /// A copy of the dictionary keys, so entries can be removed while looping over them.
    /// </summary>
    private List<int> listKeys;

    public override UIType GetUIType()
    {
        return UIType.Teacher_CommentWorks;
    }

    public override void Receipt(string eventName, params object[] data)
    {
        // Performs the same reset as the pull-down in Update: rows, shown objects, flag and page
        // all go back, so OnLoad fetches page 1.
        if (eventName == "UpData")
        {
            print(eventName);
            if (commentWorksModel.rows != null)
            {
                commentWorksModel.rows.Clear();
            }
            ClearWork();
            isload = false;
            commentWorksModel.page = 0;
            OnLoad();
        }
    }

    protected override void OnAwake()
    {
        commentWorksModel = GetComponent<CommentWorksModel>();
        commentWorksModel.addGameList = new Dictionary<int, GameObject>();
    }
    protected override void OnLoadData()
    {
        isload = false;
        OnLoad();

        // Four per-user keys, each suffixed with the user id, hold a saved work id, a list id, a
        // save time and a lifetime in seconds.
        string _workIdTime = PlayerPrefs.GetString("workId_Time:" + DDOLSingleton<UserData>.Instance.user.userId, "");
        if (!string.IsNullOrEmpty(_workIdTime))
        {
            // Duration makes the age absolute, so a saved time in the future is measured by its
            // distance from now.
            TimeSpan _l_time = DateTime.Now.Subtract(DateTime.Parse(_workIdTime)).Duration();
            // Example: if the time was saved 100 seconds ago with a ttl of 300, the detail screen
            // reopens; at 400 seconds the else branch clears all four keys instead.
            if (_l_time.TotalSeconds < int.Parse(PlayerPrefs.GetString("workId_ttl:" + DDOLSingleton<UserData>.Instance.user.userId, "")))
            {
                if (!string.IsNullOrEmpty(PlayerPrefs.GetString("workId_UserId:" + DDOLSingleton<UserData>.Instance.user.userId, "")) && !string.IsNullOrEmpty(PlayerPrefs.GetString("listId_UserId:" + DDOLSingleton<UserData>.Instance.user.userId, "")))
                {
                    Singleton<UIManager>.Instance.OpenUI(UIType.Teacher_CommentDetail, int.Parse(PlayerPrefs.GetString("workId_UserId:" + DDOLSingleton<UserData>.Instance.user.userId, "")), PlayerPrefs.GetString("listId_UserId:" + DDOLSingleton<UserData>.Instance.user.userId, ""));
                }
            }
            else
            {
                PlayerPrefs.SetString("workId_UserId:" + DDOLSingleton<UserData>.Instance.user.userId, "");
                PlayerPrefs.SetString("workId_ttl:" + DDOLSingleton<UserData>.Instance.user.userId, "");
                PlayerPrefs.SetString("workId_Time:" + DDOLSingleton<UserData>.Instance.user.userId, "");
                PlayerPrefs.SetString("listId_UserId:" + DDOLSingleton<UserData>.Instance.user.userId, "");
            }
        }
    }

    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if (_btn.name == "LevelBtn")
        {
            Singleton<UIManager>.Instance.OpenUI(UIType.PopupCommentLevel);
        }
        else if (_btn.name == "returnBtn")
        {
            Singleton<UIManager>.Instance.OpenUICloseOther(UIType.Main);
        }
    }

    void OnLoad()
    {
        if (isload)
            return;
        isload = true;

        // The page is advanced before the response arrives; a refused request puts it back.
        commentWorksModel.page++;
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        Singleton<WWWJson>.Instance.WWWGetJson<OrderData>(GetUIType(), NetWork.Orders,
         "listType=0" + "&pageNum="+ commentWorksModel.page + "&pageSize="+ commentWorksModel.size, (OrderData json) =>
         {
             Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0f);
             if (json.code == 200)
             {
                 // A non-empty page removes every shown row object, so the view rebuilds them from
                 // the merged list. It also releases the flag so the next page can load.
                 if (json.rows.Count > 0)
                 {
                     isload = false;
                     ClearWork();
                     commentWorksModel.addGameList.Clear();
                 }
                 // A short page means there is no more data, so isload stays true and drags stop
                 // requesting until a reset. Example: with size 10, a page of 4 rows ends paging.
                 if (json.rows.Count < commentWorksModel.size)
                 {
                     isload = true;
                 }
                 if (commentWorksModel.rows == null)
                 {
                     commentWorksModel.rows = new List<OrderData.RowData>();
                 }
                 for (int i = 0; i < json.rows.Count; i++)
                 {
                     commentWorksModel.rows.Add(json.rows[i]);
                 }
                 // Reassigning the same list runs the setter, which raises rowsChange so the view
                 // resizes the list content.
                 commentWorksModel.rows = commentWorksModel.rows;

             }
             else
             {
                 commentWorksModel.page--;
                 isload = false;
                 Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
             }
         });
    }

    void ClearWork()
    {
        // Hides each pooled row object and removes its entry. The keys are copied first because a
        // dictionary can't change while it is being enumerated.
        if (commentWorksModel.addGameList != null)
        {
            listKeys = new List<int>(commentWorksModel.addGameList.Keys);
            for (int i = 0; i < listKeys.Count; i++)
            {
                commentWorksModel.addGameList[listKeys[i]].SetActive(false);
                commentWorksModel.addGameList.Remove(listKeys[i]);
            }
        }
    }

    public void OnBeginDrag(Vector2 pos)
    {
        // Loads the next page only when the content is taller than screen height minus 376 and its
        // y position is past content height minus that amount. Example: height 1560 with
        // screenHeight 1000 gives 624, so a y above 936 triggers a load.
        if (commentWorksModel.workListGame.GetComponent<RectTransform>().sizeDelta.y > (Global.screenHeight - 376) && commentWorksModel.workListGame.transform.localPosition.y > commentWorksModel.workListGame.GetComponent<RectTransform>().sizeDelta.y - (Global.screenHeight - 376))
        {
            OnLoad();
        }
    }

    void Update()
    {
        // On release, a list pulled down below y = -50 is refreshed from page 1.
        if (Input.GetMouseButtonUp(0))
        {
            if (commentWorksModel.workListGame.transform.localPosition.y < -50)
            {
                commentWorksModel.page = 0;
                isload = false;
                if (commentWorksModel.rows != null)
                {
                    commentWorksModel.rows.Clear();
                }
                // The shown rows go with the old list.
                ClearWork();
                OnLoad();
            }
        }
    }
}
