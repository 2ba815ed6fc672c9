/*
 * Holds the detail screen's UI references and the current student record. Assigning studentData
 * stores the record and then raises studentDataChange with it, which StudentsDetailView uses to
 * redraw. This happens even when the same record or null is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class StudentsDetailModel : MonoBehaviour
{
    public Image userImg;
    public Text userName;
    public Text userMessage;
    public Text userPhone;
    public GameObject classBegins;
    public GameObject openLevel;
    public GameObject classEnd;
    public GameObject list;
    public GameObject EditName;
    public InputField NameInputField;
    public delegate void StudentDataChange(StudentFirmData.StudentFirmInfo _data);
    public event StudentDataChange studentDataChange;
    public StudentFirmData.StudentFirmInfo studentData
    {
        get
        {
            return _studentData;
        }
        set
        {
            _studentData = value;
            if (studentDataChange != null)
            {
                studentDataChange(_studentData);
            }
        }
    }
    StudentFirmData.StudentFirmInfo _studentData;
}
