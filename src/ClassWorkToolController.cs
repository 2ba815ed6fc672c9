/*
 * Runs the class work screen by passing work-list rows to the model, either as the first open
 * parameter or with an "UpData" event. Before an update, Clear deactivates and forgets every row
 * object, so the view's Update rebuilds the visible rows from the new data. The return button
 * closes the screen.
 */
using AssemblyCSharp.Assets.MVC;
using System.Collections.Generic;
using UnityEngine;

public class ClassWorkToolController : BaseUI<UIType>
{
    private ClassWorkToolModel classWorkToolModel;

    public override UIType GetUIType()
    {
        return UIType.ClassData_Work;
    }

    public override void Receipt(string eventName, params object[] data)
    {
        if (eventName == "UpData")
        {
            // Clearing must come before the new rows are set; otherwise Update would find the old
            // indices already in the dictionary and keep showing stale rows.
            Clear();
            classWorkToolModel.rows = data[0] as List<ClassWorkList.WorkListData>;
        }
    }

    protected override void SetUI(params object[] _uiParams)
    {
        classWorkToolModel.rows = _uiParams[0] as List<ClassWorkList.WorkListData>;
    }

    protected override void OnAwake()
    {
        classWorkToolModel = GetComponent<ClassWorkToolModel>();
    }

    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if (_btn.name == "returnBtn")
        {
            Singleton<UIManager>.Instance.CloseUI(GetUIType(), 0);
        }
    }

    private List<int> listKeys;

    private void Clear()
    {
        if (classWorkToolModel.addGameList != null)
        {
            // The keys are copied first because removing entries from a Dictionary while
            // enumerating its Keys throws.
            listKeys = new List<int>(classWorkToolModel.addGameList.Keys);
            for (int i = 0; i < listKeys.Count; i++)
            {
                classWorkToolModel.addGameList[listKeys[i]].SetActive(false);
                classWorkToolModel.addGameList.Remove(listKeys[i]);
            }
        }
    }
}
