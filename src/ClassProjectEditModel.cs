/*
 * Holds the edit UI's state: class info, label strings and the plan unit list. Each string setter
 * also writes its Text label when one is assigned. The rowUnitPlan setter raises rowUnitPlanChange
 * so that subscribed views rebuild.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClassProjectEditModel : MonoBehaviour
{
    public delegate void RowUnitPlanChange(List<ClassPlanData.ClassPlanUnit> _list);
    /// <summary>
    /// Raised on every rowUnitPlan assignment, including null or the same list.
    /// </summary>
    public event RowUnitPlanChange rowUnitPlanChange;
    /// <summary>
    /// Hidden in the Inspector; the edit view parents its unit rows under it and sets the height of
    /// its RectTransform.
    /// </summary>
    [HideInInspector] public GameObject list /*末班*/;
    public Text level /*课程级别*/,
        unitNum /*课程单元*/,
        content /*课程内容*/;
    public ClassDataInfo.DataInfo classInfo /*课程数据*/;

    private string _levelStr /*课程级别*/,
        _unitNumStr /*课程单元*/,
        _contentStr /*课程内容*/;
    /// <summary>
    /// The label is written only when level is set, but the string is stored either way.
    /// </summary>
    public string levelStr
    {
        get { return _levelStr; }
        set
        {
            _levelStr = value;
            if (level != null)
            {
                level.text = _levelStr;
            }
        }
    }

    public string unitNumStr
    {
        get { return _unitNumStr; }
        set
        {
            _unitNumStr = value;
            if (unitNum != null)
            {
                unitNum.text = _unitNumStr;
            }
        }
    }

    public string contentStr
    {
        get { return _contentStr; }
        set
        {
            _contentStr = value;
            if (content != null)
            {
                content.text = _contentStr;
            }
        }
    }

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
