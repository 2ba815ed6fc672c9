/*
 * Rebuilds the popup's course toggles whenever the model's rowPlans changes. It places one pooled
 * toggle per plan in two columns of eight and labels each from its course. Each toggle's name is
 * its index into rowPlans, which the controller reads on confirm. The custom text entry is moved
 * to the slot after the last toggle.
 */
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class PopupClassAddProjectView : MonoBehaviour
{
    private PopupClassAddProjectModel popupClassAddProjectModel;

    private void Awake()
    {
        popupClassAddProjectModel = GetComponent<PopupClassAddProjectModel>();
        popupClassAddProjectModel.rowPlansChange += RowPlansChange;
    }

    /// <summary>
    /// 当数据改变则调用刷新
    /// </summary>
    private void RowPlansChange(List<ClassPlanData.ClassPlanInfo> _list)
    {
        // The new pooled objects replace the model's objs list, and the controller reads them
        // later.
        popupClassAddProjectModel.objs = Singleton<ObjectPool>.Instance.Add(ResType.PopupToggle, _list.Count);

        for (int i = 0; i < popupClassAddProjectModel.objs.Count; i++)
        {
            popupClassAddProjectModel.objs[i].transform.SetParent(popupClassAddProjectModel.list.transform, false);
            // Indices 0–7 go in the left column at x 0 and later ones at x 300, 70 units apart;
            // for example, index 9 lands at (300, -90).
            if (i > 7)
            {
                popupClassAddProjectModel.objs[i].transform.localPosition = new Vector2(300, -(i - 8) * 70 - 20);
            }
            else
            {
                popupClassAddProjectModel.objs[i].transform.localPosition = new Vector2(0, -i * 70 - 20);
            }
            popupClassAddProjectModel.objs[i].name = i.ToString();
            // A per-iteration copy is captured because every lambda would otherwise share the
            // single for-loop variable i.
            int index = i;
            popupClassAddProjectModel.objs[i].transform.Find("type").gameObject.SetActive(false);
            // The label is the course's readSystemName up to its first underscore.
            popupClassAddProjectModel.objs[i].transform.Find("Label").GetComponent<Text>().text = Regex.Split(ResourcePool.GetCourse(_list[i].taskReadNumber).readSystemName, "_", RegexOptions.IgnoreCase)[0];
            // A pooled toggle keeps its Button, so its earlier listener is replaced with this one.
            if (!popupClassAddProjectModel.objs[i].GetComponent<Button>())
            {
                popupClassAddProjectModel.objs[i].gameObject.AddComponent<Button>();
            }
            // Clearing the listeners first stops a reused toggle from also running a listener from
            // an earlier build.
            popupClassAddProjectModel.objs[i].GetComponent<Button>().onClick.RemoveAllListeners();
            popupClassAddProjectModel.objs[i].GetComponent<Button>().onClick.AddListener(() =>
            {
                transform.Find("Popup/list/ToggleInputField/type").gameObject.SetActive(false);
                for (int j = 0; j < popupClassAddProjectModel.objs.Count; j++)
                {
                    popupClassAddProjectModel.objs[j].transform.Find("type").gameObject.SetActive(false);
                }
                popupClassAddProjectModel.objs[index].transform.Find("type").gameObject.SetActive(true);
            });
        }
        // The custom entry takes slot number Count. With 8 toggles it goes to the top of the right
        // column at (300, -20); with 10 it goes to (300, -160).
        if (popupClassAddProjectModel.objs.Count > 7)
        {
            transform.Find("Popup/list/ToggleInputField").transform.localPosition = new Vector2(300,-(popupClassAddProjectModel.objs.Count - 8) * 70 - 20);
        }
        else
        {
            transform.Find("Popup/list/ToggleInputField").transform.localPosition = new Vector2(0, -popupClassAddProjectModel.objs.Count * 70 - 20);
        }
    }

    private void OnDestroy()
    {
        popupClassAddProjectModel.rowPlansChange -= RowPlansChange;
    }
}
