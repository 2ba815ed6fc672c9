/*
 * Shows a paged, searchable student list whose endpoint depends on the user's identity. OnLoadData
 * picks the endpoint and calls OnLoad, which asks for the next page and appends its rows to the
 * model. Reassigning the model's rows raises its rowsChange event for whatever draws them. A
 * search, the "UpData" message, or pulling the list down past its top resets paging and reloads
 * from page 1, while dragging past the bottom loads the next page. The isload flag both blocks
 * overlapping requests and, once a short page arrives, stops further loading until a reset.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using static AssemblyCSharp.Assets.MVC.ParameterModel;

public class StudentsToolController : BaseUI<UIType>
{
    private StudentsToolModel studentsToolModel;
    bool isload = false;
    private NetWork _netWork;
    private List<int> listKeys;
    private string _netWorkStr;
    /// <summary>
    /// Used only in the layoutteacher query, as the level filter.
    /// </summary>
    private string unlockLevel;
    public override UIType GetUIType()
    {
        return UIType.StudentData_Tool;
    }

    public override void Receipt(string eventName, params object[] data)
    {
        // Sent by StudentsDetailController after a remark name change. The list restarts from page
        // 1 and keeps the current search.
        if (eventName == "UpData")
        {
            if (studentsToolModel.rows != null)
            {
                studentsToolModel.rows.Clear();
            }
            Clear();
            isload = false;
            studentsToolModel.page = 0;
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
           
            if (studentsToolModel.rows != null)
            {
                studentsToolModel.rows.Clear();
            }
            Clear();
            isload = false;
            studentsToolModel.page = 0;
            // The search text is copied into the model here, so later page loads keep using it
            // until the next search.
            studentsToolModel.searchString = studentsToolModel.searchInputField.text;
            OnLoad();

        }else if(_btn.name == "AddStudentBtn")
        {
            Singleton<UIManager>.Instance.OpenUI(UIType.Firm_FirmStudentsAdd);
        }
    }

    protected override void SetUI(params object[] _uiParams)
    {
        // Parameters go by position, and each one is read only when all the ones before it are
        // present: level filter, choose mode, canvas sorting order, then the callback for a chosen
        // student.
        if (_uiParams.Length != 0)
        {
            unlockLevel = _uiParams[0].ToString();
            if (_uiParams.Length > 1)
            {
                studentsToolModel.isChoose = (bool)_uiParams[1];
                if (_uiParams.Length > 2)
                {
                    GetComponent<Canvas>().sortingOrder = int.Parse(_uiParams[2].ToString());
                    if (_uiParams.Length > 3)
                    {
                        // A value of another delegate type becomes null through as; it does not
                        // throw.
                        studentsToolModel.returnAction = _uiParams[3] as Action<StudentData.StudentInfo>;
                    }
                }
            }
          
        }
    }
    protected override void OnAwake()
    {
        studentsToolModel = GetComponent<StudentsToolModel>();
        studentsToolModel.addGameList = new Dictionary<int, GameObject>();
    }


    protected override void OnLoadData()
    {
        Identity _identity = DDOLSingleton<UserData>.Instance.thisIdentity;
        if (_identity == Identity.layoutteacher)
        {
            _netWork = NetWork.QueryStudentUnlockList;
        }
        else if (_identity == Identity.adminteacher)
        {
            transform.Find("title/AddStudentBtn").gameObject.SetActive(true);
            _netWork = NetWork.SelectStudentInfoByOrganizationId;
        }
        OnLoad();
    }

    void OnLoad()
    {
        if (isload)
        {
            return;
        }
        // The flag is set before the request, so a second drag or search cannot start another load
        // until the response clears it.
        isload = true;
        studentsToolModel.page += 1;
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        Identity _identity = DDOLSingleton<UserData>.Instance.thisIdentity;
        if (_identity == Identity.layoutteacher)
        {
            // A null search becomes an empty param value. EscapeDataString encodes the text so
            // that spaces or & in it cannot break the query string.
            _netWorkStr = "organizationId=" + DDOLSingleton<UserData>.Instance.thisFirmId + "&unlockLevel=" + unlockLevel + "&pageNum=" + studentsToolModel.page + "&pageSize=" + studentsToolModel.size + "&param=" + System.Uri.EscapeDataString(studentsToolModel.searchString ?? "");
        }
        else if (_identity == Identity.adminteacher)
        {
            _netWorkStr = "organizationId=" + DDOLSingleton<UserData>.Instance.thisFirmId + "&pageNum=" + studentsToolModel.page + "&pageSize=" + studentsToolModel.size + "&param=" + System.Uri.EscapeDataString(studentsToolModel.searchString ?? "");

        }
       
      
        Singleton<WWWJson>.Instance.WWWGetJson<StudentData>(GetUIType(), _netWork, _netWorkStr, (json) => {
           
            if (string.IsNullOrEmpty(studentsToolModel.searchString))
            {
                transform.Find("icon/Text").GetComponent<Text>().text = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationName + ">" + "学生列表" + ">全部";
            }
            else
            {
                transform.Find("icon/Text").GetComponent<Text>().text = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationName + ">" + "学生列表" + ">" + studentsToolModel.searchString;
            }
           
            Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
            if (json.code == 200)
            {
                // A page with rows hides the row objects now shown and empties their map before
                // the rows are redrawn.
                if (json.rows.Count > 0)
                {
                    isload = false;
                    Clear();
                    studentsToolModel.addGameList.Clear();
                }
                // A page shorter than size (10 by default) is taken as the last one. isload then
                // stays set, so further drags load nothing until a reset.
                if(json.rows.Count < studentsToolModel.size)
                {
                    isload = true;
                }
               
                if (studentsToolModel.rows == null)
                {
                    studentsToolModel.rows = new List<StudentData.StudentInfo>();
                }
                for (int i = 0; i < json.rows.Count; i++)
                {
                    studentsToolModel.rows.Add(json.rows[i]);
                }
                // Adding to the list does not raise rowsChange, so assigning the list to itself
                // raises it with the appended rows.
                studentsToolModel.rows = studentsToolModel.rows;
            }
            else
            {
                // The page was not loaded, so paging goes back to where it was.
                studentsToolModel.page -= 1;
                isload = false;
                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, json.msg);
            }
        });
    }

    void Clear()
    {
        if (studentsToolModel.addGameList != null)
        {
            // Keys are copied first, because removing entries while enumerating the dictionary's
            // Keys would throw InvalidOperationException.
            listKeys = new List<int>(studentsToolModel.addGameList.Keys);
            for (int i = 0; i < listKeys.Count; i++)
            {
                // Row objects are deactivated here, not destroyed.
                studentsToolModel.addGameList[listKeys[i]].SetActive(false);
                studentsToolModel.addGameList.Remove(listKeys[i]);
            }
        }
    }

    public void OnBeginDrag(Vector2 pos)
    {
        // Only a list taller than the visible area (Global.screenHeight minus 280) can load more,
        // and only when it is scrolled past its end. Example: screenHeight 1334 leaves 1054
        // visible, so a list 2000 high loads more once its y exceeds 946.
        if (studentsToolModel.userListGame.GetComponent<RectTransform>().sizeDelta.y > Global.screenHeight - 280)
        {
            if (studentsToolModel.userListGame.transform.localPosition.y > studentsToolModel.userListGame.GetComponent<RectTransform>().sizeDelta.y - (Global.screenHeight - 280))
            {
                OnLoad();
            }
        }

    }

    private void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            // Releasing while the list is pulled more than 50 below its top reloads the list from
            // page 1.
            if (studentsToolModel.userListGame.transform.localPosition.y < -50)
            {
                studentsToolModel.page = 0;
                isload = false;
                if (studentsToolModel.rows != null)
                {
                    studentsToolModel.rows.Clear();
                }
                // The shown rows go with the old list.
                Clear();
                OnLoad();
            }
        }
    }
}
