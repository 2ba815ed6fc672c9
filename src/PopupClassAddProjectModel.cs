/*
 * Holds the state of the add-plan popup: the list parent, the toggle objects the view creates, and
 * the unit, isLock and callback passed through from the caller. Assigning rowPlans raises
 * rowPlansChange so the view can rebuild.
 */
using AssemblyCSharp.Assets.Tool;
using System.Collections.Generic;
using UnityEngine;

public class PopupClassAddProjectModel : MonoBehaviour
{
    public delegate void RowPlansChange(List<ClassPlanData.ClassPlanInfo> _list);

    //课程列表
    public GameObject list;

    //课程节点
    [HideInInspector]
    public List<GameObject> objs;

    /// <summary>
    /// The callback receives the chosen plan, followed by the unit and isLock values exactly as
    /// they were stored.
    /// </summary>
    public System.Action<ClassPlanData.ClassPlanInfo, int, bool> returnAction;
    public bool isLock;

    public int unit;

    private List<ClassPlanData.ClassPlanInfo> _rowPlans;

    public event RowPlansChange rowPlansChange;

    public List<ClassPlanData.ClassPlanInfo> rowPlans
    {
        set
        {
            _rowPlans = value;
            if (rowPlansChange != null)
            {
                rowPlansChange(_rowPlans);
            }
        }
        get { return _rowPlans; }
    }
}
