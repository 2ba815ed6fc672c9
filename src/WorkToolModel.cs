/*
 * Shares the work list's state between WorkToolController and WorkToolView; only assigning rows
 * raises rowsChange, so adding to or clearing the list itself notifies no one, and size sets the
 * page size sent with each request.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorkToolModel : MonoBehaviour
{
    public int page;

    public GameObject list;

    public Dictionary<int, GameObject> addGameList;

    public delegate void RowsChange(List<WorkRecheckData.WorkRecheckInfo> _rows);
    public event RowsChange rowsChange;
    private List<WorkRecheckData.WorkRecheckInfo> _rows;
    public List<WorkRecheckData.WorkRecheckInfo> rows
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

    public int size = 10;
}
