/*
 * Drives a paged list of one student's tasks in one class, optionally filtered by comment status.
 * SetUI must run before OnLoadData: it stores the class and student, which OnLoadData uses to fill
 * the header fields in ClassUserWorkToolModel and every request uses for its query. Each page is
 * appended to the model's rows, and the list is reassigned to raise rowsChange. Resets clear the
 * rows, shown objects, isload and page, then load again. The next page comes from dragging past
 * the end; a full reload comes from pulling down.
 */
using System.Collections.Generic;
using UnityEngine;
using AssemblyCSharp.Assets.Tool;
using System;
using AssemblyCSharp.Assets.MVC;

public class ClassUserWorkToolController : BaseUI<UIType>
{

    ClassUserWorkToolModel classUserWorkToolModel;

    /// <summary>
    /// Set while a request is pending or after a page shorter than size; OnLoad does nothing while
    /// it is true.
    /// </summary>
    bool isload;

    public override UIType GetUIType()
    {
        return UIType.ClassData_WorkTool;
    }

    /// <summary>
    /// 服务器传值
    /// </summary>
    public override void Receipt(string eventName, params object[] data)
    {
        if (eventName == "UpData")
        {
            if (classUserWorkToolModel.rows != null)
            {
                classUserWorkToolModel.rows.Clear();
            }
            Clear();
            isload = false;
            classUserWorkToolModel.page = 0;
            OnLoad();
        }
    }

    /// <summary>
    /// OnClick
    /// </summary>
    /// <param name="_btn"></param>
    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if (_btn.name == "returnBtn")
        {
            // Closes only this panel.
            Singleton<UIManager>.Instance.CloseUI(GetUIType(), 0);
        }
        else if (_btn.name == "btn" || _btn.name == "btn0" || _btn.name == "btn1")
        {
            // Filter all / waiting (0) / commented (1), reloaded from page 1.
            classUserWorkToolModel.commentStatus = _btn.name.Substring(3);
            Receipt("UpData");
        }
    }

    protected override void OnAwake()
    {
        classUserWorkToolModel = GetComponent<ClassUserWorkToolModel>();
        classUserWorkToolModel.addGameList = new Dictionary<int, GameObject>();
    }

    /// <summary>
    /// 传值
    /// </summary>
    protected override void SetUI(params object[] _uiParams)
    {
        // Expects at least two parameters. The as casts give null when a value has another type,
        // and the class and student are read by every later request.
        classUserWorkToolModel.classInfo = _uiParams[0] as ClassDataInfo.DataInfo;
        classUserWorkToolModel.classStudentInfo = _uiParams[1] as StudentData.StudentInfo;
    }

    /// <summary>
    /// 方法 - 重载
    /// </summary>
    protected override void OnLoadData()
    {
        // Each assignment goes through a model property that copies the text into its Text
        // component, or raises the image event for the avatar URL.
        classUserWorkToolModel.userNameStr = classUserWorkToolModel.classStudentInfo.remarkName;
        classUserWorkToolModel.userMessageStr = "性别：" + classUserWorkToolModel.classStudentInfo.userSex + "  年龄：" + classUserWorkToolModel.classStudentInfo.userAge + "岁";
        classUserWorkToolModel.userImgUrl = classUserWorkToolModel.classStudentInfo.userHeadImg;
        OnLoad();
    }

    void OnLoad()
    {
        if (isload)
        {
            return;
        }

        isload = true;
        // With page 0 after a reset, the first request asks for page 1.
        classUserWorkToolModel.page++;
        Singleton<UIManager>.Instance.OpenUI(UIType.Loading);
        // The query carries the class id, the comment filter ("" for all), the student id and
        // paging; replies are appended to rows until a reset.
        Singleton<WWWJson>.Instance.WWWGetJson<ClassWorkData>(GetUIType(), NetWork.QueryStudentTaskList, "classId=" + classUserWorkToolModel.classInfo.id + "&commentStatus=" + classUserWorkToolModel.commentStatus + "&studentId=" + classUserWorkToolModel.classStudentInfo.id + "&pageNum=" + classUserWorkToolModel.page + "&pageSize=" + classUserWorkToolModel.size, (ClassWorkData json) =>
        {
            Singleton<UIManager>.Instance.CloseUI(UIType.Loading, 0);
            if (json.code == 200)
            {
                // A non-empty page hides all shown row objects and empties addGameList, so rows
                // are rebuilt from the grown list. A page under size (10 by default) ends paging.
                if (json.rows.Count > 0)
                {
                    isload = false;
                    Clear();
                    classUserWorkToolModel.addGameList.Clear();
                }
                if (json.rows.Count < classUserWorkToolModel.size)
                {
                    isload = true;
                }
                if (classUserWorkToolModel.rows == null)
                {
                    classUserWorkToolModel.rows = new List<ClassWorkData.ClassWorkInfo>();
                }
                for (int i = 0; i < json.rows.Count; i++)
                {
                    classUserWorkToolModel.rows.Add(json.rows[i]);
                }
                // Self-assignment runs the setter and raises rowsChange for the appended page.
                classUserWorkToolModel.rows = classUserWorkToolModel.rows;
            }
            else
            {
                // The page was not loaded, so paging goes back to where it was.
                classUserWorkToolModel.page--;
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
        if (classUserWorkToolModel.addGameList != null)
        {
            // Keys are copied first, since entries are removed during the loop.
            listKeys = new List<int>(classUserWorkToolModel.addGameList.Keys);
            for (int i = 0; i < listKeys.Count; i++)
            {
                classUserWorkToolModel.addGameList[listKeys[i]].SetActive(false);
                classUserWorkToolModel.addGameList.Remove(listKeys[i]);
            }
        }
    }

    //拖动停止
    public void OnBeginDrag(Vector2 pos)
    {
        // Uses the same threshold as the class list: it fires when the content is taller than
        // screenHeight - 280 and its y passes height - (screenHeight - 280).
        if (classUserWorkToolModel.list.GetComponent<RectTransform>().sizeDelta.y > Global.screenHeight - 280 && classUserWorkToolModel.list.transform.localPosition.y > classUserWorkToolModel.list.GetComponent<RectTransform>().sizeDelta.y - (Global.screenHeight - 280))
        {
            OnLoad();
        }
    }

    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            // A pull-down of more than 50 units on release reloads from page 1.
            if (classUserWorkToolModel.list.transform.localPosition.y < -50)
            {
                classUserWorkToolModel.page = 0;
                isload = false;
                if (classUserWorkToolModel.rows != null)
                {
                    classUserWorkToolModel.rows.Clear();
                }
                // The shown rows go with the old list.
                Clear();
                OnLoad();
            }
        }
    }
}
