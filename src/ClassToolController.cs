/*
 * Drives a paged list of classes. It builds a query from the chosen start status, the search text
 * and the user's role, fetches one page at a time, and appends the results to the rows held in
 * ClassToolModel. Reassigning the model's rows raises its change event, so the view resizes the
 * list; the view itself creates row objects for visible indices. Every reset (server event,
 * search, status pick, pull-down) follows the same order: clear the rows, hide shown row objects,
 * clear isload, set page to 0, then call OnLoad. isload blocks a second request while one is
 * pending or after a short last page.
 */
using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp.Assets.Tool;
using System;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;
using DG.Tweening;

public class ClassToolController : BaseUI<UIType>
{

    /// <summary>
    /// Got from the same GameObject in OnAwake. The view reads the same component, so rows, page
    /// and addGameList are state shared between the two.
    /// </summary>
    ClassToolModel classToolModel;

    /// <summary>
    /// Endpoint and query string of the request. They are fields rather than locals, so for an
    /// identity the switch in OnLoad does not handle, they keep the values set by the previous
    /// call.
    /// </summary>
    NetWork _netWork;
    string _netWorkStr;
    /// <summary>
    /// True while a request is in flight or after the server returned fewer than size rows, and
    /// OnLoad returns early while it is set. It is cleared by resets, by a reply with at least one
    /// row, or by a failed reply.
    /// </summary>
    bool isload;

    /// <summary>
    /// Start-status filter sent as classStartsStatus: "" for all, or "0", "1" or "2". It also picks
    /// the breadcrumb and the dropdown label in OnLoad.
    /// </summary>
    string typeState = "";
    /// <summary>
    /// Second opening parameter. "Init1" forces the status filter to "1" in SetUI, and "ReadyEnd"
    /// keeps only rows whose classSchedule is 100 when a page arrives.
    /// </summary>
    string typeState2 = "";

    public override UIType GetUIType()
    {
        return UIType.ClassData_Tool;
    }

    /// <summary>
    /// 服务器传值
    /// </summary>
    public override void Receipt(string eventName, params object[] data)
    {
        // The "UpData" event reloads from page 1 with the current filters and search text.
        if (eventName == "UpData")
        {
            if (classToolModel.rows != null)
            {
                classToolModel.rows.Clear();
            }
            Clear();
            isload = false;
            classToolModel.page = 0;
            OnLoad();
        }
    }

    /// <summary>
    /// 传值
    /// </summary>
    protected override void SetUI(params object[] _uiParams)
    {
        // Parameters are optional; with none, both filters keep their current values.
        if (_uiParams.Length != 0)
        {
            typeState = _uiParams[0].ToString();
            if (typeState != "")
            {
                // A preset status fixes the filter, so the dropdown for changing it is hidden. The
                // add-class button is shown only to layout and admin teachers, and only for status
                // "0".
                transform.Find("title/TypeBtn").gameObject.SetActive(false);
                Identity identity = DDOLSingleton<UserData>.Instance.thisIdentity;
                switch (identity)
                {
                    case Identity.layoutteacher:
                        if (typeState == "0")
                        {
                            transform.Find("title/AddClassBtn").gameObject.SetActive(true);
                        }
                        break;
                    case Identity.adminteacher:
                        if (typeState == "0")
                        {
                            transform.Find("title/AddClassBtn").gameObject.SetActive(true);
                        }
                        break;
                }
            }
            if (_uiParams.Length > 1)
            {
                typeState2 = _uiParams[1].ToString();
                // This is checked after the first parameter, so "Init1" overrides whatever status
                // was passed. For example, ("0", "Init1") loads status "1", while the add button
                // already shown for "0" stays active.
                if (typeState2 == "Init1")
                {
                    typeState = "1";
                }
            }
        }
    }

    /// <summary>
    /// OnClick
    /// </summary>
    /// <param name="_btn"></param>
    public override void OnClick(GameObject _btn)
    {
        // Buttons are told apart by GameObject name. The checks are separate ifs, but the names
        // are distinct, so at most one branch runs.
        base.OnClick(Music.click);
        if (_btn.name == "returnBtn")
        {
            Singleton<UIManager>.Instance.OpenUICloseOther(UIType.Main);
        }
        //搜索
        if (_btn.name == "searchBtn")
        {
            if (classToolModel.rows != null)
            {
                classToolModel.rows.Clear();
            }
            Clear();
            isload = false;
            classToolModel.page = 0;
            // The search text is read from the input field only here and on a status pick, so
            // typing alone does not change the query.
            classToolModel.searchString = classToolModel.searchInputField.text;
            OnLoad();
        }
        if (_btn.name == "TypeBtn")
        {
            transform.Find("title/TypeList").gameObject.SetActive(true);
        }
        if (_btn.name == "bg")
        {
            transform.Find("title/TypeList").gameObject.SetActive(false);
        }
        // Each status button closes the dropdown and maps to a filter value: btn to all (""), btn0
        // to "0", btn1 to "1", btn2 to "2". The list then resets as it does for a search.
        if (_btn.name == "btn" || _btn.name == "btn0" || _btn.name == "btn1" || _btn.name == "btn2")
        {
            transform.Find("title/TypeList").gameObject.SetActive(false);
            switch (_btn.name)
            {
                case "btn":
                    typeState = "";
                    break;
                case "btn0":
                    typeState = "0";
                    break;
                case "btn1":
                    typeState = "1";
                    break;
                case "btn2":
                    typeState = "2";
                    break;
            }
            if (classToolModel.rows != null)
            {
                classToolModel.rows.Clear();
            }
            Clear();
            isload = false;
            classToolModel.page = 0;
            classToolModel.searchString = classToolModel.searchInputField.text;
            OnLoad();
        }
        if (_btn.name == "AddClassBtn")
        {
            Singleton<UIManager>.Instance.OpenUI(UIType.ClassData_DetailEdit);
        }
    }

    protected override void OnAwake()
    {
        classToolModel = GetComponent<ClassToolModel>();
        // The index-to-row-object dictionary is created here, before any load, because Clear and
        // the view's Update both use it.
        classToolModel.addGameList = new Dictionary<int, GameObject>();
    }

    /// <summary>
    /// 方法 - 重载
    /// </summary>
    protected override void OnLoadData()
    {
        OnLoad();
    }

    /// <summary>
    /// 加载
    /// </summary>
    void OnLoad()
    {
        // The breadcrumb and dropdown label are refreshed on every call, even when isload makes
        // the request return early. With a search, the last segment is the search text instead of
        // the word for all.
        if (string.IsNullOrEmpty(classToolModel.searchString))
        {
            switch (typeState)
            {
                case "":
                    transform.Find("icon/Text").GetComponent<Text>().text = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationName + ">班级列表>全部";
                    transform.Find("title/TypeBtn/Text").GetComponent<Text>().text = "全部";
                    break;
                case "0":
                    transform.Find("icon/Text").GetComponent<Text>().text = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationName + ">班级列表>未开课>全部";
                    transform.Find("title/TypeBtn/Text").GetComponent<Text>().text = "未开课";
                    break;
                case "1":
                    transform.Find("icon/Text").GetComponent<Text>().text = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationName + ">班级列表>已开课>全部";
                    transform.Find("title/TypeBtn/Text").GetComponent<Text>().text = "已开课";
                    break;
                case "2":
                    transform.Find("icon/Text").GetComponent<Text>().text = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationName + ">班级列表>已结课>全部";
                    transform.Find("title/TypeBtn/Text").GetComponent<Text>().text = "已结课";
                    break;
            }
        }
        else
        {
            switch (typeState)
            {
                case "":
                    transform.Find("icon/Text").GetComponent<Text>().text = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationName + ">班级列表>全部>" + classToolModel.searchString;
                    transform.Find("title/TypeBtn/Text").GetComponent<Text>().text = "全部";
                    break;
                case "0":
                    transform.Find("icon/Text").GetComponent<Text>().text = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationName + ">班级列表>未开课>" + classToolModel.searchString;
                    transform.Find("title/TypeBtn/Text").GetComponent<Text>().text = "未开课";
                    break;
                case "1":
                    transform.Find("icon/Text").GetComponent<Text>().text = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationName + ">班级列表>已开课>" + classToolModel.searchString;
                    transform.Find("title/TypeBtn/Text").GetComponent<Text>().text = "已开课";
                    break;
                case "2":
                    transform.Find("icon/Text").GetComponent<Text>().text = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationName + ">班级列表>已结课>" + classToolModel.searchString;
                    transform.Find("title/TypeBtn/Text").GetComponent<Text>().text = "已结课";
                    break;
            }
        }

        // Guards against overlapping requests and against paging past a short last page.
        if (isload)
        {
            return;
        }

        isload = true;
        // The page number goes up before the request is sent, so page 0 after a reset becomes page
        // 1 here; a failed reply takes it back down.
        classToolModel.page++;
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        // Admin and layout teachers query by organization and role; a plain teacher's query also
        // carries the user id.
        switch (DDOLSingleton<UserData>.Instance.thisIdentity)
        {
            case Identity.adminteacher:
                _netWork = NetWork.GetClassInfoListByParams;
                // typeState is sent as-is; an empty string asks for all statuses. searchString is
                // URL-encoded.
                _netWorkStr = "classStartsStatus=" + typeState + "&organizationId=" + DDOLSingleton<UserData>.Instance.thisFirmId + "&roleId=" + (int)DDOLSingleton<UserData>.Instance.thisIdentity + "&pageNum=" + classToolModel.page + "&pageSize=" + classToolModel.size + "&param=" + System.Uri.EscapeDataString(classToolModel.searchString ?? "");
                break;
            case Identity.layoutteacher:
                _netWork = NetWork.GetClassInfoListByParams;
                _netWorkStr = "classStartsStatus=" + typeState + "&organizationId=" + DDOLSingleton<UserData>.Instance.thisFirmId + "&roleId=" + (int)DDOLSingleton<UserData>.Instance.thisIdentity + "&pageNum=" + classToolModel.page + "&pageSize=" + classToolModel.size + "&param=" + System.Uri.EscapeDataString(classToolModel.searchString ?? "");
                break;
            case Identity.teacher:
                _netWork = NetWork.GetClassInfoListByParams;
                _netWorkStr = "classStartsStatus=" + typeState + "&organizationId=" + DDOLSingleton<UserData>.Instance.thisFirmId + "&userId=" + DDOLSingleton<UserData>.Instance.user.userId + "&roleId=" + (int)DDOLSingleton<UserData>.Instance.thisIdentity + "&pageNum=" + classToolModel.page + "&pageSize=" + classToolModel.size + "&param=" + System.Uri.EscapeDataString(classToolModel.searchString ?? "");
                break;
        }
        // The reply callback runs later. Rows are appended to the model's list, so pages
        // accumulate until the next reset.
        Singleton<WWWJson>.Instance.WWWGetJson<ClassData>(GetUIType(), _netWork, _netWorkStr, (ClassData json) =>
        {
            Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
            // Only a 200 code is treated as success; any other code shows the server message in a
            // popup and puts the rows and paging state back as they were.
            if (json.code == 200)
            {
                // A missing rows array is treated as an empty page.
                if (json.rows == null)
                {
                    json.rows = new List<ClassData.ClassInfo>();
                }
                // A non-empty page hides every shown row object and empties addGameList, so the
                // view's Update creates the visible rows again from the full, grown list.
                if (json.rows.Count > 0)
                {
                    isload = false;
                    Clear();
                    classToolModel.addGameList.Clear();
                }
                // A page shorter than size marks the end. With size 10, a reply of 4 rows sets
                // isload again, and further drags load nothing until a reset.
                if (json.rows.Count < classToolModel.size)
                {
                    isload = true;
                }
                if (classToolModel.rows == null)
                {
                    classToolModel.rows = new List<ClassData.ClassInfo>();
                }
                for (int i = 0; i < json.rows.Count; i++)
                {
                    // In "ReadyEnd" mode only rows with a schedule of 100 are kept, so a page may
                    // add fewer rows than it returned; the end check above still uses the returned
                    // count.
                    if (typeState2 == "ReadyEnd")
                    {
                        if (json.rows[i].classSchedule != null && int.Parse(json.rows[i].classSchedule.ToString()) == 100)
                        {
                            classToolModel.rows.Add(json.rows[i]);
                        }
                    }
                    else
                    {
                        classToolModel.rows.Add(json.rows[i]);
                    }
                }
                // Assigning the list to itself runs the model's setter, which raises rowsChange so
                // the view resizes the list for the new count.
                classToolModel.rows = classToolModel.rows;
            }
            else
            {
                // After this decrement the next OnLoad increments to the same page number, so a
                // later drag asks for that page again.
                classToolModel.page--;
                isload = false;
                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
            }
        });
    }

    List<int> listKeys;
    /// <summary>
    /// 清理老数据
    /// </summary>
    void Clear()
    {
        if (classToolModel.addGameList != null)
        {
            // The keys are copied first because removing entries while enumerating the
            // dictionary's Keys would throw.
            listKeys = new List<int>(classToolModel.addGameList.Keys);
            for (int i = 0; i < listKeys.Count; i++)
            {
                classToolModel.addGameList[listKeys[i]].SetActive(false);
                classToolModel.addGameList.Remove(listKeys[i]);
            }
        }
    }

    //拖动停止
    public void OnBeginDrag(Vector2 pos)
    {
        // Loads the next page only when the content is taller than screenHeight - 280 and has been
        // scrolled past that amount from its end. For example, with screenHeight 1334 and 10 rows
        // (height 3060), it fires once localPosition.y exceeds 3060 - 1054 = 2006.
        if (classToolModel.classListGame.GetComponent<RectTransform>().sizeDelta.y > Global.screenHeight - 280 && classToolModel.classListGame.transform.localPosition.y > classToolModel.classListGame.GetComponent<RectTransform>().sizeDelta.y - (Global.screenHeight - 280))
        {
            OnLoad();
        }
    }

    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            // Releasing the pointer while the content is pulled down more than 50 units reloads
            // from page 1.
            if (classToolModel.classListGame.transform.localPosition.y < -50)
            {
                classToolModel.page = 0;
                isload = false;
                if (classToolModel.rows != null)
                {
                    classToolModel.rows.Clear();
                }
                // The shown rows go with the old list.
                Clear();
                OnLoad();
            }
        }
    }
}
