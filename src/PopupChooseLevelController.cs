/*
 * Drives a level-choice popup whose data lives on a PopupChooseLevelModel on the same object.
 * SetUI passes the level list and result callback to the model. A confirm click reports the level
 * of the first item whose "type" child is active, and then closes the popup. The background and
 * cancel buttons just close the popup, and other names only play the click sound.
 */
using AssemblyCSharp.Assets.MVC;
using System.Collections.Generic;
using UnityEngine;

public class PopupChooseLevelController : BaseUI<UIType>
{
    private PopupChooseLevelModel popupChooseLevelModel;

    public override UIType GetUIType()
    {
        return UIType.PopupChooseLevel;
    }

    public override void Receipt(string eventName, params object[] data)
    {
    }

    public override void OnClick(GameObject _btn)
    {
        base.OnClick(Music.click);
        if (_btn.name == "bg")
        {
            Singleton<UIManager>.Instance.CloseUI(GetUIType());
            return;
        }
        if (_btn.name == "trueBtn")
        {
            if (popupChooseLevelModel.returnUnLockLevel!=null)
            {
                for (int i = 0; i < popupChooseLevelModel.objs.Count; i++)
                {
                    // The selected item is the first one whose "type" child is active. Its
                    // GameObject name must be an integer string, or int.Parse throws.
                    if (popupChooseLevelModel.objs[i].transform.Find("type").gameObject.activeSelf)
                    {
                        popupChooseLevelModel.returnUnLockLevel.Invoke(int.Parse(popupChooseLevelModel.objs[i].name));
                        break;
                    }
                }
            }
            Singleton<UIManager>.Instance.CloseUI(GetUIType());
            return;
        }
        if (_btn.name == "falseBtn")
        {
            Singleton<UIManager>.Instance.CloseUI(GetUIType());
            return;
        }
    }

    protected override void OnAwake()
    {
        // The model is cached here, and both SetUI and OnClick rely on it being present.
        popupChooseLevelModel = GetComponent<PopupChooseLevelModel>();
    }

    protected override void SetUI(params object[] _uiParams)
    {
        if (_uiParams.Length>0)
        {
            // Assigning through the property raises the model's levelListChange event. The "as"
            // cast gives null for a parameter that is not a List<int>.
            popupChooseLevelModel.levelList = _uiParams[0] as List<int>;
            if (_uiParams.Length>1)
            {
                popupChooseLevelModel.returnUnLockLevel = _uiParams[1] as System.Action<int>;
            }
        }
    }
}
