/*
 * Holds the student list's paging state, search text, UI references and loaded rows. Assigning
 * rows raises rowsChange with the list, so StudentsToolController reassigns the list after
 * appending to it to trigger a redraw. size is the page size sent with each request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class StudentsToolModel : MonoBehaviour
{
    public int page;
    public int size = 10;
    public string searchString;
    public InputField searchInputField;
    public GameObject userListGame;
    public Dictionary<int, GameObject> addGameList;
    public delegate void RowsChange(List<StudentData.StudentInfo> _rows);
    public event RowsChange rowsChange;
    public bool isChoose;
    public Action<StudentData.StudentInfo> returnAction;
    public List<StudentData.StudentInfo> rows
    {
        get
        {
            return _rows;
        }
        set
        {
            _rows = value;
            if (rowsChange != null)
            {
                rowsChange(_rows);
            }
        }
    }
    private List<StudentData.StudentInfo> _rows;
}
