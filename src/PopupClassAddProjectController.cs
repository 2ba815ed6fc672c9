/*
 * Controls a popup for choosing a plan item for a unit. The choice is either one of the course
 * toggles the view builds from rowPlans, or a custom text entry. A toggle counts as selected when
 * its "type" child is active. On confirm, the chosen plan is sent to returnAction together with
 * the unit and isLock values passed in when the popup opened. The background and cancel buttons
 * close the popup without calling back.
 */
using AssemblyCSharp.Assets.MVC;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupClassAddProjectController : BaseUI<UIType>
{
    private PopupClassAddProjectModel popupClassAddProjectModel;

    public override UIType GetUIType()
    {
        return UIType.PopupClassAddProject;
    }

    public override void Receipt(string eventName, params object[] data)
    {
    }

    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if (_btn.name == "bg")
        {
            Singleton<UIManager>.Instance.CloseUI(GetUIType(), 0);
        }
        else if (_btn.name == "trueBtn")
        {
            // The first toggle with an active marker wins; its name is the index into rowPlans
            // that the view gave it.
            for (int i = 0; i < popupClassAddProjectModel.objs.Count; i++)
            {
                if (popupClassAddProjectModel.objs[i].transform.Find("type").gameObject.activeSelf)
                {
                    // The ?. call lets the popup close normally when no callback was supplied.
                    popupClassAddProjectModel.returnAction?.Invoke(popupClassAddProjectModel.rowPlans[int.Parse(popupClassAddProjectModel.objs[i].name)], popupClassAddProjectModel.unit, popupClassAddProjectModel.isLock);
                    Singleton<UIManager>.Instance.CloseUI(GetUIType(), 0);
                    return;
                }
            }
            // The custom entry is checked only when no list toggle was selected. A non-empty entry
            // produces a new plan with id null, planType "text" and taskReadNumber "".
            if(transform.Find("Popup/list/ToggleInputField/type").gameObject.activeSelf)
            {
                if(!string.IsNullOrEmpty(transform.Find("Popup/list/ToggleInputField/InputField").GetComponent<InputField>().text))
                {
                    popupClassAddProjectModel.returnAction?.Invoke(new ClassPlanData.ClassPlanInfo { id = null, planType = "text", planText = transform.Find("Popup/list/ToggleInputField/InputField").GetComponent<InputField>().text,taskReadNumber = "" },popupClassAddProjectModel.unit, popupClassAddProjectModel.isLock);
                }
                else
                {
                    // An empty custom entry opens a hint popup, and the popup then closes anyway.
                    Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp,"请填写自定义内容");
                }
            }
            // This is also reached when nothing is selected, which closes the popup without
            // invoking the callback.
            Singleton<UIManager>.Instance.CloseUI(GetUIType(), 0);
        }
        else if (_btn.name == "falseBtn")
        {
            Singleton<UIManager>.Instance.CloseUI(GetUIType(), 0);
        }
        else if (_btn.name == "ToggleInputField")
        {

            // Selecting the custom entry clears every toggle's marker; the view's toggle listener
            // does the reverse, so at most one marker is active.
            transform.Find("Popup/list/ToggleInputField/type").gameObject.SetActive(true);
            for (int i = 0; i < popupClassAddProjectModel.objs.Count; i++)
            {
                popupClassAddProjectModel.objs[i].transform.Find("type").gameObject.SetActive(false);
            }
        }
    }

    protected override void SetUI(params object[] _uiParams)
    {
        // The parameters are optional and positional: plans, unit, isLock, then callback. Any
        // trailing ones left out keep their earlier model values, and a wrong type for unit or
        // isLock throws on the direct cast.
        if (_uiParams.Length > 0)
        {
            // Assigning rowPlans fires rowPlansChange, which makes the view rebuild its toggles at
            // once.
            popupClassAddProjectModel.rowPlans = _uiParams[0] as List<ClassPlanData.ClassPlanInfo>;
            if (_uiParams.Length > 1)
            {
                popupClassAddProjectModel.unit = (int)_uiParams[1];
                if (_uiParams.Length > 2)
                {
                    popupClassAddProjectModel.isLock = (bool)_uiParams[2];
                    if (_uiParams.Length > 3)
                    {
                        popupClassAddProjectModel.returnAction = _uiParams[3] as System.Action<ClassPlanData.ClassPlanInfo, int, bool>;
                    }
                }
            }
        }
    }

    protected override void OnAwake()
    {
        popupClassAddProjectModel = GetComponent<PopupClassAddProjectModel>();
    }

    protected override void OnLoadData() { }
}
