/*
 * Holds the level-choice popup's data: the item objects, the callback that receives the chosen
 * level, and the level list. Every assignment to levelList raises levelListChange with the new
 * value, including null or the same list again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupChooseLevelModel : MonoBehaviour
{
    public GameObject list;
    public System.Action<int> returnUnLockLevel;
    public List<GameObject> objs;
    private List<int> _levelList;

    public delegate void LevelListChange(List<int> _list);
    public event LevelListChange levelListChange;
    public List<int> levelList
    {
        get
        {
            return _levelList;
        }
        set
        {
            _levelList = value;
            if (levelListChange!=null)
            {
                levelListChange(_levelList);
            }
        }
    }
}
