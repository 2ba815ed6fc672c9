/*
 * Holds the class detail screen's widget references and values, and turns each assignment into UI
 * changes. Most setters write formatted text or toggle objects, checking most references for null
 * first. The controller fills it after each class detail response. The teacher and student list
 * setters only raise events, which the view on the same object handles to rebuild the rows. Some
 * setters depend on others having run first: classState reads classInfo, and the view's student
 * layout reads rowsTeacher and the Teachers position that isEditProject sets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ClassDetailModel : MonoBehaviour
{
    public Text className;
    public Text classLevel;
    public Text classCreateTime;
    public Text classTime;
    public Text classMessage;

    public Text workNum;
    /// <summary>
    /// Last plan response, kept for the project screens the controller opens.
    /// </summary>
    public ClassPlanData classPlan;
    /// <summary>
    /// Class record from the last detail response; it must be set before classState, which reads
    /// its schedule.
    /// </summary>
    public ClassDataInfo.DataInfo classInfo;

    public GameObject workBtn;
    public GameObject classMessageBtn;
    public GameObject workMesage;

    public GameObject Teachers;
    public GameObject Students;

    public GameObject project;//项目

    public GameObject StartClassBtn;
    public GameObject EndClassBtn;

    public GameObject EditBtn;

    /// <summary>
    /// Progress bar whose width follows classJd.
    /// </summary>
    public GameObject jd;
    public Text jdText;
    private int _classJd = 0;
    /// <summary>
    /// Stored value is a percentage; the bar width is 2.8 units per point at height 20, so 50 gives
    /// 140 and 100 gives 280. Bar and label update only when jd is assigned, and jdText must then
    /// be assigned too.
    /// </summary>
    public int classJd
    {
        set
        {
            _classJd = value;
            if (jd != null)
            {
                jd.GetComponent<RectTransform>().sizeDelta = new Vector2(2.8f * _classJd, 20);
                jdText.text = "进度：" + _classJd + "%";
            }
        }
        get
        {
            return _classJd;
        }
    }

    private bool _isEditInfo;
    public bool isEditInfo//编辑按钮
    {
        set
        {
            _isEditInfo = value;
            if (EditBtn != null)
            {
                EditBtn.gameObject.SetActive(_isEditInfo);
            }
        }
        get
        {
            return _isEditInfo;
        }
    }

    private bool _isEditProject;
    /// <summary>
    /// Shows or hides the project panel and shifts the blocks below it. Hidden puts Teachers at y
    /// -719 and the homework message at -569; shown puts both 81 units lower, at -800 and -650.
    /// workMesage must be assigned whenever Teachers is.
    /// </summary>
    public bool isEditProject//项目
    {
        set
        {
            _isEditProject = value;
            if(project != null)
            {
                project.SetActive(_isEditProject);
                if (Teachers != null)
                {
                    if(_isEditProject == false)
                    {
                        Teachers.transform.localPosition = new Vector2(0, -719);
                        workMesage.transform.localPosition = new Vector2(-299, -569);
                    }else
                    {
                        Teachers.transform.localPosition = new Vector2(0, -800);
                        workMesage.transform.localPosition = new Vector2(-299, -650);
                    }
                }
            }
        }
        get
        {
            return _isEditProject;
        }
    }

    private string _classNameStr;
    public string classNameStr
    {
        set
        {
            _classNameStr = value;
            if (className != null)
            {
                className.text = _classNameStr;
            }
        }
        get
        {
            return _classNameStr;
        }
    }

    private string _classLevelStr;
    /// <summary>
    /// Shown with an "Lv." prefix, so level 3 becomes Lv.3.
    /// </summary>
    public string classLevelStr
    {
        set
        {
            _classLevelStr = value;
            if (classLevel != null)
            {
                classLevel.text = "Lv." + _classLevelStr;
            }
        }
        get
        {
            return _classLevelStr;
        }
    }

    private string _classTimeStr;
    public string classTimeStr
    {
        set
        {
            _classTimeStr = value;
            if (classTime != null)
            {
                classTime.text = "上课时间: <color='#959595'>" + _classTimeStr + "</color>";
            }
        }
        get
        {
            return _classTimeStr;
        }
    }
    private string _classCreateTimeStr;
    public string classCreateTimeStr
    {
        set
        {
            _classCreateTimeStr = value;
            if (classCreateTime != null)
            {
                classCreateTime.text = "创建时间: <color='#959595'>" + _classCreateTimeStr + "</color>";
            }
        }
        get
        {
            return _classCreateTimeStr;
        }
    }

    private int _classState;
    /// <summary>
    /// State 0 shows the start button; 1 hides it and shows the end button only when
    /// classInfo.classSchedule is 100, leaving it as it was below that; 2 hides both. Other values
    /// change nothing. StartClassBtn and EndClassBtn must be assigned, since only the label is
    /// null-checked.
    /// </summary>
    public int classState//班级状态 0,1,2 未开课，上课中，已结课
    {
        set
        {
            _classState = value;
            switch (_classState)
            {
                case 0:
                    if (classMessage != null)
                    {
                        classMessage.text = "<color='#F1551F'>未开课</color>";
                    }
                    StartClassBtn.SetActive(true);
                    EndClassBtn.SetActive(false);
                    break;
                case 1:
                    if (classMessage != null)
                    {
                        classMessage.text = "<color='#70CD58'>上课中</color>";
                    }
                    StartClassBtn.SetActive(false);
                    if (classInfo.classSchedule != null && int.Parse(classInfo.classSchedule.ToString()) == 100)
                    {
                        EndClassBtn.SetActive(true);
                    }
                    break;
                case 2:
                    if (classMessage != null)
                    {
                        classMessage.text = "<color='#959595'>已结课</color>";
                    }
                    StartClassBtn.SetActive(false);
                    EndClassBtn.SetActive(false);
                    break;
            }
        }
        get
        {
            return _classState;
        }
    }

    private List<TeacherData.TeacherInfo> _rowsTeacher;

    /// <summary>
    /// Setting the list raises this event with the new list; the view uses it to rebuild the
    /// teacher rows.
    /// </summary>
    public delegate void RowsTeacherChange(List<TeacherData.TeacherInfo> _list);
    public event RowsTeacherChange rowsTeacherChange;
    public List<TeacherData.TeacherInfo> rowsTeacher
    {
        set
        {
            _rowsTeacher = value;
            if (rowsTeacherChange != null)
            {
                rowsTeacherChange(_rowsTeacher);
            }
        }
        get
        {
            return _rowsTeacher;
        }
    }

    private List<StudentData.StudentInfo> _rowsStudents;

    /// <summary>
    /// Same pattern for students. The view's handler also reads rowsTeacher, so the teacher list
    /// must be set first.
    /// </summary>
    public delegate void RowsStudentsChange(List<StudentData.StudentInfo> _list);
    public event RowsStudentsChange rowsStudentsChange;
    public List<StudentData.StudentInfo> rowsStudents
    {
        set
        {
            _rowsStudents = value;
            if (rowsStudentsChange != null)
            {
                rowsStudentsChange(_rowsStudents);
            }
        }
        get
        {
            return _rowsStudents;
        }
    }
}
