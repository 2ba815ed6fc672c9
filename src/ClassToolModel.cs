/*
 * Holds the class list's state shared by ClassToolController and ClassToolView: paging counters,
 * search text, scene references, the index-to-object map of shown rows, and the row list whose
 * setter raises rowsChange.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;

public class ClassToolModel : MonoBehaviour
{
    //页数
    public int page;
    //显示条数
    public int size = 10;
    //搜索
    public string searchString;

    public InputField searchInputField;

    public GameObject classListGame;

    public Dictionary<int, GameObject> addGameList;

    private List<ClassData.ClassInfo> _rows;
    public List<ClassData.ClassInfo> rows
    {
        get { return _rows; }
        // The event fires on every assignment, even of the same list, which the controller uses to
        // signal an appended page.
        set
        {
            _rows = value;
            if (rowsChange != null)
            {
                rowsChange(_rows);
            }
        }
    }
    public delegate void RowsChange(List<ClassData.ClassInfo> _rows);
    public event RowsChange rowsChange;
}
