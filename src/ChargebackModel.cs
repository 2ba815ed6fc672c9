/*
 * Holds the refund list's shared state; assigning rows raises rowsChange with the new list, while
 * Add or Clear on the list raise nothing, so callers reassign rows to notify listeners.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChargebackModel : MonoBehaviour
{
    public int page;

    public GameObject list;

    public Dictionary<int, GameObject> addGameList;

    public delegate void RowsChange(List<ChargebackData.ChargebackInfo> _rows);
    public event RowsChange rowsChange;
    private List<ChargebackData.ChargebackInfo> _rows;
    public List<ChargebackData.ChargebackInfo> rows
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
