/*
 * Controller for the read-only class plan UI. SetUI puts the plan units and class info given on
 * opening into ClassProjectModel, and the model's setter makes the view build its rows. PostUnLock
 * asks the server to toggle one unit's lock. On a 200 reply it flips the unit's isLock, swaps that
 * row's on/off indicators and sends UpData to the class detail UI.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using DG.Tweening;

public class ClassProjectController : BaseUI<UIType>
{
    /// <summary>
    /// Fetched in OnAwake from the same GameObject, so SetUI and PostUnLock need OnAwake to have
    /// run first.
    /// </summary>
    private ClassProjectModel classProjectModel;

    public override UIType GetUIType()
    {
        return UIType.ClassData_project;
    }

    public override void Receipt(string eventName, params object[] data)
    {
    }

    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if (_btn.name == "returnBtn")
        {
            Singleton<UIManager>.Instance.CloseUI(GetUIType());
        }
    }

    protected override void OnAwake()
    {
        classProjectModel = GetComponent<ClassProjectModel>();
    }

    protected override void SetUI(params object[] _uiParams)
    {
        // Assigning rowUnitPlan raises the model's change event at once, so handlers see the
        // classInfo from before this call.
        classProjectModel.rowUnitPlan = _uiParams[0] as List<ClassPlanData.ClassPlanUnit>;
        classProjectModel.classInfo = _uiParams[1] as ClassDataInfo.DataInfo;
    }

    public void PostUnLock(ClassPlanData.ClassPlanUnit _data,GameObject _obj)
    {
        // The request sends the opposite of the current isLock, which C# writes as True or False.
        // Local state changes only on a 200 reply, so a failed call leaves the row as it was.
        Singleton<WWWJson>.Instance.WWWGetJson<BaseData>(GetUIType(), NetWork.UnLockUnitStudyPlan,
            "classId=" + classProjectModel.classInfo.id + "&" +
            "isLock=" + (!_data.isLock) + "&" +
            "planUnit=" + (_data.planUnit), json =>
            {
                if (json.code == 200)
                {
                    _data.isLock = !_data.isLock;
                    _obj.transform.Find("openBtn/on").gameObject.SetActive(!_data.isLock);
                    _obj.transform.Find("openBtn/off").gameObject.SetActive(_data.isLock);
                    Send(UIType.ClassData_Detail, "UpData",true);
                }
            });
    }
}
