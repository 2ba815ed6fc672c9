/*
 * Drives a paged list of refund applications: it asks the server for pages of ChargebackModel.size
 * items, appends each page to the model's rows, and lets ChargebackView build the visible rows
 * from them. The model is shared state: page counts requested pages, rows holds every loaded item,
 * and addGameList holds the row objects on screen. The isload flag gates OnLoad so that one
 * request runs at a time and no page is asked for after a short one. A reload from the "UpData"
 * event, a pull-down, or a finished agree or reject call resets page to 0, empties rows and the
 * shown rows, then loads page 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using LitJson;

public class ChargebackController : BaseUI<UIType>
{
    private ChargebackModel chargebackModel;
    /// <summary>
    /// True while a request is in flight or after a page shorter than size came back; OnLoad does
    /// nothing while it is set.
    /// </summary>
    private bool isload;

    /// <summary>
    /// Scratch copy of addGameList's keys made by Clear.
    /// </summary>
    private List<int> listKeys;

    /// <summary>
    /// 获取UI类型
    /// </summary>
    /// <returns></returns>
    public override UIType GetUIType()
    {
        return UIType.Admin_Chargeback;
    }
    public override void Receipt(string eventName, params object[] data)
    {
        switch (eventName)
        {
            case "UpData":
                // rows is emptied before page is reset to 0, so the next OnLoad fetches page 1
                // into an empty list instead of appending to old data.
                if (chargebackModel.rows != null)
                {
                    chargebackModel.rows.Clear();
                }
                Clear();
                isload = false;
                chargebackModel.page = 0;
                OnLoad();
                break;
        }
    }
    protected override void OnAwake()
    {
        chargebackModel = GetComponent<ChargebackModel>();
        // Created here, before any load, because the view's Update adds row objects to it as soon
        // as rows exist.
        chargebackModel.addGameList = new Dictionary<int, GameObject>();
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
        // Blocks overlapping requests and further paging after the last page; a reset sets isload
        // back to false first.
        if (isload) return;

        isload = true;
        // page starts at 0, so the first call asks for pageNum=1, the next for pageNum=2, and so
        // on.
        chargebackModel.page++;
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        Singleton<WWWJson>.Instance.WWWGetJson<ChargebackData>(GetUIType(), NetWork.QueryOrganizationOrderApply, "organizationId=&status=0&pageNum=" + chargebackModel.page + "&pageSize=" + chargebackModel.size, (json) =>
        {
            Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0f);
            //处理回调信息
            if (json.code == 200)
            {
                // A non-empty page frees the gate and drops the shown rows so the view rebuilds
                // them from the merged list; an empty page leaves isload true.
                if (json.rows.Count > 0)
                {
                    isload = false;
                    Clear();
                    chargebackModel.addGameList.Clear();
                }

                // With size 10, a page of 7 items marks the end: isload stays true and later
                // scroll calls return at once until a reload.
                if(json.rows.Count < chargebackModel.size) isload = true;
                if (chargebackModel.rows == null) chargebackModel.rows = new List<ChargebackData.ChargebackInfo>();
                for (int i = 0; i < json.rows.Count; i++)
                {
                    chargebackModel.rows.Add(json.rows[i]);
                }
                // Reassigning the same list fires rowsChange, which resizes the list content; Add
                // alone does not raise the event.
                chargebackModel.rows = chargebackModel.rows;


            }
            else
            {
                //json.msg为返回的错误信息 自行处理UI显示
                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
            }
        });
    }
    /// <summary>
    /// 订单退款
    /// </summary>
    /// <param name="_data"></param>
    public void ChargeBackReturn(ChargebackData.ChargebackInfo _data,bool _bool)
    {
        // Agree and reject differ only in status and message: true sends 1 and 订单已同意退款, false
        // sends 2 and 订单已拒绝退款; on success both reload from page 1.
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        if(_bool)
        {
            JsonData postObj = new JsonData();
            postObj["applicantId"] = _data.applicantId;
            postObj["chargeBackCause"] = "";
            postObj["id"] = _data.id;
            postObj["orderNumber"] = _data.orderNumber;
            postObj["status"] = 1;
            print(postObj.ToJson());
            Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(GetUIType(), NetWork.UpdateOrderApplyStatus, postObj, (json) =>
            {
                Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0f);
                //处理回调信息
                if (json.code == 200)
                {
                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "订单已同意退款");
                    if (chargebackModel.rows != null)
                    {
                        chargebackModel.rows.Clear();
                    }
                    Clear();
                    isload = false;
                    chargebackModel.page = 0;
                    OnLoad();
                }
                else
                {
                    //json.msg为返回的错误信息 自行处理UI显示
                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                }
            });
        }
        else
        {
            JsonData postObj = new JsonData();
            postObj["applicantId"] = _data.applicantId;
            postObj["chargeBackCause"] = "";
            postObj["id"] = _data.id;
            postObj["orderNumber"] = _data.orderNumber;
            postObj["status"] = 2;
            Singleton<WWWJson>.Instance.WWWPostJson<BaseData>(GetUIType(), NetWork.UpdateOrderApplyStatus, postObj, (json) =>
            {
                Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0f);
                //处理回调信息
                if (json.code == 200)
                {
                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "订单已拒绝退款");
                    if (chargebackModel.rows != null)
                    {
                        chargebackModel.rows.Clear();
                    }
                    Clear();
                    isload = false;
                    chargebackModel.page = 0;
                    OnLoad();
                }
                else
                {
                    //json.msg为返回的错误信息 自行处理UI显示
                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
                }
            });
        }
    }
    private void Clear()
    {
        // The keys are copied to a list first because removing from a Dictionary while enumerating
        // its Keys throws.
        if (chargebackModel.addGameList != null)
        {
            listKeys = new List<int>(chargebackModel.addGameList.Keys);
            for (int i = 0; i < listKeys.Count; i++)
            {
                // Each shown row object is hidden and its index dropped, so the view's Update
                // treats that index as not yet built.
                chargebackModel.addGameList[listKeys[i]].SetActive(false);
                chargebackModel.addGameList.Remove(listKeys[i]);
            }
        }
    }

    /// <summary>
    /// 拖动到底部时加载下一页
    /// </summary>
    /// <param name="pos"></param>
    public void OnBeginDrag(Vector2 pos)
    {
        // Loads the next page only when the content is taller than the visible area (screenHeight
        // minus 280) and scrolled past its end; e.g. with screenHeight 1200 and 5 rows the content
        // is 1960 high and the area 920, so loading starts once localPosition.y passes 1040.
        if (chargebackModel.list.GetComponent<RectTransform>().sizeDelta.y > Global.screenHeight - 280 && chargebackModel.list.transform.localPosition.y > chargebackModel.list.GetComponent<RectTransform>().sizeDelta.y - (Global.screenHeight - 280))
        {       
            OnLoad();  
        }
    }

    /// <summary>
    /// 下拉超过边界时刷新数据
    /// </summary>
    private void Update()
    {
        // A release with the list pulled more than 50 units below its top counts as
        // pull-to-refresh.
        if (Input.GetMouseButtonUp(0) && chargebackModel.list.transform.localPosition.y < -50)
        {
            chargebackModel.page = 0;
            isload = false;
            if (chargebackModel.rows != null)
            {
                chargebackModel.rows.Clear();
            }
            // The shown rows go with the old list.
            Clear();
            OnLoad();
        }
    }
    
}
