/*
 * Shared state for the work list: the current page, a page size of 10, the fetched rows and the
 * scroll content object. Assigning rows raises rowsChange so the view can resize.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommentWorksModel : MonoBehaviour
{
    public delegate void RowsChange(List<OrderData.RowData> _rows);
    public event RowsChange rowsChange;

    public int page;
    public GameObject workListGame;
    private List<OrderData.RowData> _rows;
    public List<OrderData.RowData> rows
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

    /// <summary>
    /// Row objects keyed by row index; the view fills it and the controller empties it.
    /// </summary>
    public Dictionary<int, GameObject> addGameList;

}
