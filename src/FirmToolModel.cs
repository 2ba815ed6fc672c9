/*
 * Stores the organization rows and raises rowsChange with the same list on every assignment, so
 * listeners rebuild even when the list is unchanged; List is the container the view parents rows
 * under.
 */
using System.Collections.Generic;
using UnityEngine;

public class FirmToolModel : MonoBehaviour {
    public GameObject List;

    private List<FirmData.FirmInfo> _rows;

    public delegate void RowsChange(List<FirmData.FirmInfo> _rows);
    public event RowsChange rowsChange;
    public List<FirmData.FirmInfo> rows {
        set {
            _rows = value;
            if (rowsChange != null) {
                rowsChange(_rows);
            }
        }
        get {
            return _rows;
        }
    }
}
