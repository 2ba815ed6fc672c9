/*
 * Holds the class edit form's state and the UI elements it appears in, shared by the controller
 * that fills it and the view that draws its member lists. The four string properties store a value
 * and copy it into their Text or InputField when that reference is set, so assigning one updates
 * the screen. The teacher and student list properties raise an event on each assignment, including
 * reassigning the same list, which is how callers ask for a redraw after changing a list in place.
 */
using System.Collections.Generic;
using AssemblyCSharp.Assets.MVC;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 添加班级界面数据模型
/// </summary>
public class ClassDetailEditModel : MonoBehaviour {

    /// <summary>
    /// 班级名
    /// </summary>
    public InputField className;

    /// <summary>
    /// 班级等级
    /// </summary>
    public Text classLevel;

    /// <summary>
    /// 开始时间
    /// </summary>
    public Text classStartTime;

    /// <summary>
    /// 结束时间
    /// </summary>
    public Text classEndTime;


    /// <summary>
    /// 下拉框
    /// </summary>
    public Dropdown classLevelDropDown;

    /// <summary>
    /// 时间选择器
    /// </summary>
    public AllControl timeTool;

    /// <summary>
    /// 添加老师
    /// </summary>
    public GameObject addTeacherBtn;

    /// <summary>
    /// 添加学生
    /// </summary>
    public GameObject addStudentBtn;

    /// <summary>
    /// 教师栏
    /// </summary>
    public GameObject Teachers;

    /// <summary>
    /// 学生栏
    /// </summary>
    public GameObject Students;

    #region 属性

    /// <summary>
    /// Backing value; the UI InputField is only written from it, so typed edits are read from
    /// className.text rather than from here.
    /// </summary>
    private string _classNameStr;
    public string classNameStr
    {
        get
        {
            return _classNameStr;
        }
        set
        {
            _classNameStr = value;
            if (className != null)
            {
                className.text = _classNameStr;
            }
        }
    }



    /// <summary>
    /// Stored without prefix; only the displayed text gets "Lv.".
    /// </summary>
    private string _classLevelStr;
    public string classLevelStr
    {
        get
        {
            return _classLevelStr;
        }
        set
        {
            _classLevelStr = value;
            if (classLevel != null)
            {
                // Level 3 is shown as "Lv.3".
                classLevel.text = "Lv."+_classLevelStr;
            }
        }
    }


    private string _classStartTimeStr;
    public string classStartTimeStr
    {
        get
        {
            return _classStartTimeStr;
        }
        set
        {
            _classStartTimeStr = value;
            if (classStartTime != null)
            {
                classStartTime.text = _classStartTimeStr;
            }
        }
    }


    private string _classEndTimeStr;
    public string classEndTimeStr
    {
        get
        {
            return _classEndTimeStr;
        }
        set
        {
            _classEndTimeStr = value;
            if (classEndTime != null)
            {
                classEndTime.text = _classEndTimeStr;
            }
        }
    }



    public delegate void RowsTeacherChange(List<TeacherData.TeacherInfo> _list);
    public event RowsTeacherChange rowsTeacherChange;
    /// <summary>
    /// Starts as an empty list, so Count checks work before anything is assigned.
    /// </summary>
    private List<TeacherData.TeacherInfo> _rowsTeacher = new List<TeacherData.TeacherInfo>();
    public List<TeacherData.TeacherInfo> rowsTeacher
    {
        get
        {
            return _rowsTeacher;
        }
        set
        {
            // No equality check: the same list assigned again still raises the event.
            _rowsTeacher = value;
            // Listeners receive the list itself, so handlers see later in-place changes too.
            if (rowsTeacherChange != null)
            {
                rowsTeacherChange(_rowsTeacher);
            }
        }
    }



    public delegate void RowsStudentsChange(List<StudentData.StudentInfo> _list);
    public event RowsStudentsChange rowsStudentsChange;
    /// <summary>
    /// Starts empty like the teacher list.
    /// </summary>
    private List<StudentData.StudentInfo> _rowsStudents = new List<StudentData.StudentInfo>();
    public List<StudentData.StudentInfo> rowsStudents
    {
        get
        {
            return _rowsStudents;
        }
        set
        {
            // Raised on each assignment, same list or not, so in-place edits followed by
            // reassignment trigger a redraw.
            _rowsStudents = value;
            if (rowsStudentsChange != null)
            {
                rowsStudentsChange(_rowsStudents);
            }
        }
    }
    #endregion
}
