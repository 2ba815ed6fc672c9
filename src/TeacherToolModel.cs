/*
 * Holds the state shared by the teacher list controller and view: paging, search text, choose
 * mode, the fetched rows, and the pooled items shown for row indexes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TeacherToolModel : MonoBehaviour
{
    //页码
    public int page;

    //搜索内容
    public string searchString;

    public InputField searchInputField;

    //机构列表游戏物体
    public GameObject userListGame;

    /// <summary>
    /// Maps a row index to the pooled item showing it; only rows currently in view have an entry.
    /// </summary>
    public Dictionary<int, GameObject> addGameList;
    //是否选择教师
    public bool isChoose;
    //返回事件
    public System.Action<TeacherData.TeacherInfo> returnAction;
    public delegate void RowsChange(List<TeacherData.TeacherInfo> _rows);
    public event RowsChange rowsChange;

    private List<TeacherData.TeacherInfo> _rows;
    //数据源
    public List<TeacherData.TeacherInfo> rows
    {
        get { return _rows; }
        // Only assignment raises rowsChange; adding to the same list does not.
        set
        {
            _rows = value;
            if (rowsChange != null)
                rowsChange(_rows);
        }
    }

    //每页显示个数
    public int size = 10;
}
