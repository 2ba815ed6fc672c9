/*
 * Holds the list container and the work being shown; every assignment to work, even of the same
 * object, raises workChange with the new value so subscribed views redraw.
 */
using UnityEngine;

public class StudentsWorkToolModel : MonoBehaviour {
    #region 查看值
    public GameObject userListGame;
    #endregion

    #region 设置值
    ClassWorkList.WorkListData _work;
    public ClassWorkList.WorkListData work {
        set {
            _work = value;
            if(workChange != null) {
                workChange(_work);
            }
        }
        get {
            return _work;
        }
    }

    public delegate void WorkChange(ClassWorkList.WorkListData _data);
    public event WorkChange workChange;
    #endregion
}
