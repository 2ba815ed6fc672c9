/*
 * Holds the class info and plan units for the read-only plan UI; assigning rowUnitPlan raises
 * rowUnitPlanChange, which ClassProjectView handles by building its rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClassProjectModel : MonoBehaviour
{
    public delegate void RowUnitPlanChange(List<ClassPlanData.ClassPlanUnit> _list);
    public event RowUnitPlanChange rowUnitPlanChange;
    [HideInInspector] public GameObject list /*末班*/;
    public ClassDataInfo.DataInfo classInfo /*课程数据*/;

    private List<ClassPlanData.ClassPlanUnit> _rowUnitPlan /*课程列表*/;
    public List<ClassPlanData.ClassPlanUnit> rowUnitPlan
    {
        get { return _rowUnitPlan; }
        set
        {
            _rowUnitPlan = value;
            if (rowUnitPlanChange != null)
            {
                rowUnitPlanChange(_rowUnitPlan);
            }
        }
    }
}
