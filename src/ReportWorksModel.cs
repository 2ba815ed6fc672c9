/*
 * Holds paging state and the rows of the works list. Assigning rows raises rowsChange with the new
 * list; changing the list's contents in place raises nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReportWorksModel : MonoBehaviour {
    public int page;
    public int size = 10;
    public GameObject workListGame;
    public Dictionary<int, GameObject> addGameList;
    public delegate void RowsChange(List<OrderData.RowData> _rows);
    public event RowsChange rowsChange;
    List<OrderData.RowData> _rows;
    public List<OrderData.RowData> rows
    {
        set
        {
            _rows = value;
            if (rowsChange != null)
                rowsChange(_rows);
        }
        get
        {
            return _rows;
        }
    }
}
