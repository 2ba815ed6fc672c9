/*
 * Runs the teacher's paged works list. It requests pages of orders from the server and appends
 * them to ReportWorksModel.rows, whose setter notifies the view. isload acts as a gate: it is set
 * while a request is in flight, and it stays set after a page shorter than the page size. While it
 * is set, OnLoad does nothing until a refresh clears it. A refresh comes from the "UpData" event
 * or from releasing the list after pulling it down more than 50 units. Dragging near the bottom
 * asks for the next page.
 */
using System.Collections.Generic;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ReportWorksController : BaseUI<UIType>
{
    private ReportWorksModel reportWorksModel;
    /// <summary>
    /// 是否可再次请求，或是否加载完成
    /// </summary>
    private bool isload;
    /// <summary>
    /// 临时key，用于做存储永久
    /// </summary>
    private List<int> listKeys;
    public override UIType GetUIType()
    {
        return UIType.Teacher_ReportWorks;
    }
    public override void Receipt(string eventName, params object[] data)
    {
        // Resets to an empty list at page 0, then loads page 1.
        if(eventName == "UpData")
        {
            print(eventName);
            if (reportWorksModel.rows != null)
                reportWorksModel.rows.Clear();
            ClearWork();
            isload = false;
            reportWorksModel.page = 0;
            OnLoad();
        }
    }
    protected override void OnAwake()
    {
        reportWorksModel = GetComponent<ReportWorksModel>();
        reportWorksModel.addGameList = new Dictionary<int, GameObject>();
    }
    protected override void OnLoadData()
    {
        isload = false;
        OnLoad();
    }

    #region 点击事件
    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if(_btn.name == "LevelBtn")
        {
            Singleton<UIManager>.Instance.OpenUI(UIType.PopupCommentLevel);
        }
        if(_btn.name == "returnBtn")
        {
            Singleton<UIManager>.Instance.OpenUICloseOther(UIType.Main);
        }
    }
    #endregion


    /// <summary>
    /// 加载
    /// </summary>
    private void OnLoad()
    {
        if (isload)
            return;
        isload = true;
        // The page number goes up before the request is sent.
        reportWorksModel.page++;
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        // For example, page 2 with size 10 sends "listType=1&pageNum=2&pageSize=10".
        Singleton<WWWJson>.Instance.WWWGetJson<OrderData>(GetUIType(), NetWork.Orders, "listType=1&pageNum=" + reportWorksModel.page + "&pageSize=" + reportWorksModel.size, (json) => {
            Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
            if (json.code == 200)
            {
                // A non-empty page reopens the gate and hides the shown items; the view builds the
                // visible items again from the updated rows.
                if (json.rows.Count > 0)
                {
                    isload = false;
                    ClearWork();
                    reportWorksModel.addGameList.Clear();
                }
                // A short page marks the end. For example, size 10 and 4 rows keeps isload true,
                // as does an empty page.
                if (json.rows.Count < reportWorksModel.size)
                    isload = true;
                if (reportWorksModel.rows == null)
                    reportWorksModel.rows = new List<OrderData.RowData>();
                for (int i = 0; i < json.rows.Count; i++)
                {
                    reportWorksModel.rows.Add(json.rows[i]);
                }
                // Assigning the list to itself runs the setter, so rowsChange fires; the Add calls
                // above do not raise it.
                reportWorksModel.rows = reportWorksModel.rows;
            }
            else
            {
                // The page was not loaded, so paging goes back to where it was.
                reportWorksModel.page--;
                isload = false;
                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
            }
        }
        );
    }
    //清除作品
    private void ClearWork()
    {
        if (reportWorksModel.addGameList != null)
        {
            // The keys are copied first, since removing from a Dictionary while enumerating it
            // throws.
            listKeys = new List<int>(reportWorksModel.addGameList.Keys);
            for (int i = 0; i < listKeys.Count; i++)
            {
                reportWorksModel.addGameList[listKeys[i]].SetActive(false);
                reportWorksModel.addGameList.Remove(listKeys[i]);
            }
        }
    }

    public void OnBeginDrag(Vector2 pos)
    {
        // Loads the next page when the content is taller than the visible area (screenHeight -
        // 376) and is scrolled past content height minus that area. For example, a screen of 1334
        // and content of 1560 give a threshold of 1560 - 958 = 602.
        if (reportWorksModel.workListGame.GetComponent<RectTransform>().sizeDelta.y > Global.screenHeight -376 && reportWorksModel.workListGame.transform.localPosition.y > reportWorksModel.workListGame.GetComponent<RectTransform>().sizeDelta.y - (Global.screenHeight - 376))
            OnLoad();
    }

    private void Update()
    {
        // Pull to refresh: a mouse or touch release while the list is pulled down beyond 50
        // restarts from page 1.
        if(Input.GetMouseButtonUp(0) && reportWorksModel.workListGame.transform.localPosition.y < -50)
        {
            reportWorksModel.page = 0;
            isload = false;
            if (reportWorksModel.rows != null)
                reportWorksModel.rows.Clear();
            OnLoad();
        }
    }
}
