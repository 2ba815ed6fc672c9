/*
 * Holds the class work rows and the dictionary of row objects that the controller and view share.
 * Every assignment to rows raises rowsChange with the new list, including the same list again or
 * null.
 */
using System.Collections.Generic;
using UnityEngine;

public class ClassWorkToolModel : MonoBehaviour
{
    public GameObject workListGame;

    //用于存储表格内容
    public Dictionary<int, GameObject> addGameList;

    public delegate void RowsChange(List<ClassWorkList.WorkListData> _rows);

    private List<ClassWorkList.WorkListData> _rows;

    public event RowsChange rowsChange;

    public List<ClassWorkList.WorkListData> rows
    {
        set
        {
            _rows = value;
            if (rowsChange != null)
            {
                rowsChange(_rows);
            }
        }
        get
        {
            return _rows;
        }
    }
}
