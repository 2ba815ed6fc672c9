/*
 * Drives a paged list of WorkRecheckData items requested from NetWork.QueryAppReportRecordList
 * with checkStatus=2. OnLoad fetches page after page into WorkToolModel.rows, WorkToolView builds
 * the rows on screen, and the "UpData" event or a pull-down resets page to 0, empties rows and the
 * shown rows and loads page 1. The isload flag lets one request run at a time and stops paging
 * once a page comes back shorter than size.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;

public class WorkToolController : BaseUI<UIType>
{
    private WorkToolModel workToolModel;
    private bool isload;

    private List<int> listKeys;

    /// <summary>
    /// 获取UI类型
    /// </summary>
    /// <returns></returns>
    public override UIType GetUIType()
    {
        return UIType.Admin_WorkTool;
    }
    public override void Receipt(string eventName, params object[] data)
    {
        switch (eventName)
        {
            case "UpData":

                if (workToolModel.rows != null)
                {
                    workToolModel.rows.Clear();
                }
                Clear();
                isload = false;
                workToolModel.page = 0;
                OnLoad();
                break;
        }
    }
    protected override void OnAwake()
    {
        workToolModel = GetComponent<WorkToolModel>();
        // Created before any load, since WorkToolView's Update adds row objects to it once rows
        // exist.
        workToolModel.addGameList = new Dictionary<int, GameObject>();
    }
    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if (_btn.name == "returnBtn")
        {
            Singleton<UIManager>.Instance.OpenUICloseOther(UIType.Main);
        }
    }

    /// <summary>
    /// 加载数据
    /// </summary>
    protected override void OnLoadData()
    {
        OnLoad();
    }

    /// <summary>
    /// 请求数据
    /// </summary>
    private void OnLoad()
    {
        // page is raised before the request, so from 0 the first call asks for pageNum=1.
        if (isload) return;

        isload = true;
        workToolModel.page++;
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        Singleton<WWWJson>.Instance.WWWGetJson<WorkRecheckData>(GetUIType(), NetWork.QueryAppReportRecordList, "checkStatus=2&pageNum=" + workToolModel.page + "&pageSize=" + workToolModel.size, (json) =>
        {
            Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0f);
            //处理回调信息
            if (json.code == 200)
            {
                

                // A non-empty page reopens the gate and drops the shown rows so the view rebuilds
                // them; with size 10, a page of 4 keeps isload true and ends paging until a reset.
                if (json.rows.Count > 0)
                {
                    isload = false;
                    Clear();
                    workToolModel.addGameList.Clear();
                }

                if(json.rows.Count < workToolModel.size) isload = true;
                if (workToolModel.rows == null) workToolModel.rows = new List<WorkRecheckData.WorkRecheckInfo>();
                for (int i = 0; i < json.rows.Count; i++)
                {
                    workToolModel.rows.Add(json.rows[i]);
                }
                // Reassigning the same list raises rowsChange so the view resizes the content to
                // the new count.
                workToolModel.rows = workToolModel.rows;




                
            }
            else
            {
                // The page was not loaded, so paging goes back to where it was.
                workToolModel.page--;
                isload = false;
                //json.msg为返回的错误信息 自行处理UI显示
                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
            }
        });
    }
    private void Clear()
    {
        if (workToolModel.addGameList != null)
        {
            // Keys are copied first because a Dictionary cannot be changed while its Keys are
            // being enumerated.
            listKeys = new List<int>(workToolModel.addGameList.Keys);
            for (int i = 0; i < listKeys.Count; i++)
            {
                workToolModel.addGameList[listKeys[i]].SetActive(false);
                workToolModel.addGameList.Remove(listKeys[i]);
            }
        }
    }

    /// <summary>
    /// 拖动到底部时加载下一页
    /// </summary>
    /// <param name="pos"></param>
    public void OnBeginDrag(Vector2 pos)
    {
        // Asks for the next page only when the content is taller than the area of screenHeight
        // minus 280 and has been scrolled past its end.
        if (workToolModel.list.GetComponent<RectTransform>().sizeDelta.y > Global.screenHeight - 280 && workToolModel.list.transform.localPosition.y > workToolModel.list.GetComponent<RectTransform>().sizeDelta.y - (Global.screenHeight - 280))
        {       
            OnLoad();  
        }
    }

    /// <summary>
    /// 下拉超过边界时刷新数据
    /// </summary>
    private void Update()
    {
        // Releasing the pointer with the list pulled more than 50 units past its top reloads from
        // page 1.
        if (Input.GetMouseButtonUp(0) && workToolModel.list.transform.localPosition.y < -50)
        {
            workToolModel.page = 0;
            isload = false;
            if (workToolModel.rows != null)
            {
                workToolModel.rows.Clear();
            }
            // The shown rows go with the old list.
            Clear();
            OnLoad();
        }
    }
    
}
