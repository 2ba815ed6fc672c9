/*
 * Drives the teacher list screen: it builds paged list queries, loads them through WWWJson and
 * appends the returned rows to TeacherToolModel. Assigning the rows raises the model's change
 * event, and TeacherToolView then resizes the list and shows the visible items. A search, an
 * "upData" receipt or pulling the list down resets the page and the shown items before loading
 * again. Dragging past the end loads the next page. The isload flag blocks further loads while a
 * request is running, and after a page that was not full.
 */
using System.Collections.Generic;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using UnityEngine;
using UnityEngine.UI;

public class TeacherToolController : BaseUI<UIType>
{
    private TeacherToolModel teacherToolModel;

    private NetWork _netWork;
    private string _netWorkStr;
    private bool isload = false;

    List<int> listKeys;

    public override UIType GetUIType()
    {
        return UIType.TeacherData_Tool;
    }

    /// <summary>
    /// An "upData" event reloads the list from the first page and keeps the current search text.
    /// </summary>
    public override void Receipt(string eventName, params object[] data)
    {
        if (eventName == "upData")
        {
            if (teacherToolModel.rows != null)
                teacherToolModel.rows.Clear();
            Clear();
            isload = false;
            teacherToolModel.page = 0;
            OnLoad();
        }
    }

    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if (_btn.name == "returnBtn")
        {
            Singleton<UIManager>.Instance.OpenUICloseOther(UIType.Main);
        }
        else if (_btn.name == "searchBtn")
        {
            // A search empties the rows and shown items and resets page to 0. OnLoad then raises
            // it to 1 before the request.
            if (teacherToolModel.rows != null)
                teacherToolModel.rows.Clear();
            Clear();
            isload = false;
            teacherToolModel.page = 0;
            teacherToolModel.searchString = teacherToolModel.searchInputField.text;
            OnLoad();
        }
        else if (_btn.name == "AddTeacherBtn")
        {
            Singleton<UIManager>.Instance.OpenUI(UIType.TeacherData_Edit);
        }
    }

    protected override void SetUI(params object[] _uiParams)
    {
        // Optional parameters, in order: [0] a bool that turns on choose mode, [1] a canvas
        // sorting order, [2] the action that receives the chosen teacher. Passing any parameter
        // hides the add button.
        if (_uiParams.Length != 0)
        {
            transform.Find("title/AddTeacherBtn").gameObject.SetActive(false);
            teacherToolModel.isChoose = (bool)_uiParams[0];
            if (_uiParams.Length > 1)
            {
                GetComponent<Canvas>().sortingOrder = int.Parse(_uiParams[1].ToString());
                if (_uiParams.Length > 2)
                    teacherToolModel.returnAction = _uiParams[2] as System.Action<TeacherData.TeacherInfo>;
            }
        }
    }

    protected override void OnAwake()
    {
        teacherToolModel = GetComponent<TeacherToolModel>();
        teacherToolModel.addGameList = new Dictionary<int, GameObject>();
    }

    protected override void OnLoadData()
    {
        // Each listed identity hides the add button; for any other identity it stays as the prefab
        // has it.
        switch (DDOLSingleton<UserData>.Instance.thisIdentity)
        {
            case Identity.admin:        //管理员
                transform.Find("title/AddTeacherBtn").gameObject.SetActive(false);
                break;
            case Identity.layoutteacher:        //负责人
                transform.Find("title/AddTeacherBtn").gameObject.SetActive(false);
                break;
            case Identity.teacher:  //教师    
                transform.Find("title/AddTeacherBtn").gameObject.SetActive(false);
                break;
        }
        OnLoad();
    }

    /// <summary>
    /// 加载方法
    /// </summary>
    private void OnLoad()
    {
        // isload is set before the request and cleared only when another page may follow, so drags
        // that repeat during a request send nothing.
        if (isload == true)
            return;
        isload = true;
        teacherToolModel.page++;
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);

        // Admins query without organizationId, so the list is not limited to one organization.
        // Everyone else is restricted to the current firm id.
        if (DDOLSingleton<UserData>.Instance.thisIdentity == Identity.admin)//根据身份判断是否走查询别人的机构列表方法
        {
            _netWork = NetWork.GetTeacherInfoListByParams;
            _netWorkStr = "roleId=" + (int)DDOLSingleton<UserData>.Instance.thisIdentity +
                          "&pageNum=" + teacherToolModel.page +
                          "&pageSize=" + teacherToolModel.size +
                          "&param=" + System.Uri.EscapeDataString(teacherToolModel.searchString ?? "");
        }
        else
        {
            _netWork = NetWork.GetTeacherInfoListByParams;
            _netWorkStr = "organizationId=" + DDOLSingleton<UserData>.Instance.thisFirmId
                          + "&roleId=" + (int)DDOLSingleton<UserData>.Instance.thisIdentity +
                          "&pageNum=" + teacherToolModel.page +
                          "&pageSize=" + teacherToolModel.size +
                          "&param=" + System.Uri.EscapeDataString(teacherToolModel.searchString ?? "");
        }
        Singleton<WWWJson>.Instance.WWWGetJson<TeacherData>(GetUIType(), _netWork, _netWorkStr, (json) =>
        {

            if (DDOLSingleton<UserData>.Instance.thisIdentity == Identity.admin)
            {
                transform.Find("icon").GetComponent<Image>().enabled = false;
                if (string.IsNullOrEmpty(teacherToolModel.searchString))
                    transform.Find("icon/Text").GetComponent<Text>().text = "教师列表>全部";
                else
                    transform.Find("icon/Text").GetComponent<Text>().text = "教师列表>" + teacherToolModel.searchString;
            }
            else
            {
                if (string.IsNullOrEmpty(teacherToolModel.searchString))
                    transform.Find("icon/Text").GetComponent<Text>().text = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationName + ">教师列表>全部";
                else
                    transform.Find("icon/Text").GetComponent<Text>().text = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationName + ">教师列表>" + teacherToolModel.searchString;
            }
            Singleton<UIManager>.Instance.CloseUI(UIType.Loading);

            if (json.code == 200)
            {
                // A non-empty page clears the shown items, so the view rebuilds them from the
                // whole rows list at their indexes.
                if (json.rows.Count > 0)
                {
                    isload = false;
                    Clear();
                    teacherToolModel.addGameList.Clear();
                }
                // A short page means there is no next one. With size 10, a page of 4 rows leaves
                // isload true, and further drags load nothing until a reset.
                if (json.rows.Count < teacherToolModel.size)
                    isload = true;

                if (teacherToolModel.rows == null)
                    teacherToolModel.rows = new List<TeacherData.TeacherInfo>();
                for (int i = 0; i < json.rows.Count; i++)
                {
                    teacherToolModel.rows.Add(json.rows[i]);
                }
                // Adding to the list does not raise rowsChange, so the list is assigned to itself
                // to run the property setter.
                teacherToolModel.rows = teacherToolModel.rows;
            }
            else
            {
                // The page was not loaded, so paging goes back to where it was.
                teacherToolModel.page--;
                isload = false;
                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
            }
        });
    }

    /// <summary>
    /// 清空用户列表
    /// </summary>
    private void Clear()
    {
        if (teacherToolModel.addGameList != null)
        {
            // The keys are copied first because removing entries while enumerating the
            // dictionary's Keys would throw.
            listKeys = new List<int>(teacherToolModel.addGameList.Keys);
            for (int i = 0; i < listKeys.Count; i++)
            {
                teacherToolModel.addGameList[listKeys[i]].SetActive(false);
                teacherToolModel.addGameList.Remove(listKeys[i]);
            }
        }
    }

    /// <summary>
    /// 开始拖拽的时候搜索列表
    /// </summary>
    /// <param name="pos"></param>
    public void OnBeginDrag(Vector2 pos)
    {
        // 280 is taken off the screen height as the visible list area. With screen height 1334
        // that area is 1054, and 10 rows (1560 tall) load the next page once the list's y passes
        // 506.
        if (teacherToolModel.userListGame.GetComponent<RectTransform>().sizeDelta.y > Global.screenHeight - 280 && teacherToolModel.userListGame.transform.localPosition.y > teacherToolModel.userListGame.GetComponent<RectTransform>().sizeDelta.y - (Global.screenHeight - 280))
        {
            OnLoad();
        }

    }

    private void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            // Releasing the pointer while the list is pulled more than 50 units below its start
            // reloads from the first page.
            if (teacherToolModel.userListGame.transform.localPosition.y < -50)
            {
                teacherToolModel.page = 0;
                isload = false;
                if (teacherToolModel.rows != null)
                    teacherToolModel.rows.Clear();
                // The shown rows go with the old list.
                Clear();
                OnLoad();
            }

        }

    }
}
