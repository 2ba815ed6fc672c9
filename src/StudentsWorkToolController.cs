/*
 * Controls the window that shows one class work's student list. SetUI and the UpData event write
 * the work into StudentsWorkToolModel, whose setter notifies the view to redraw. The return button
 * closes the window.
 */
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StudentsWorkToolController : BaseUI<UIType> {
    #region 查看Model
    StudentsWorkToolModel studentsWorkToolModel;
    #endregion

    /// <summary>
    /// 返回UI的类型
    /// </summary>
    /// <returns></returns>
    public override UIType GetUIType() {
        return UIType.ClassData_StudentsWorkTool;
    }

    public override void Receipt(string eventName, params object[] data) {
        if(eventName == "UpData") {
            // UpData expects the refreshed work list as its first argument. The entry with the
            // shown work's id replaces it and redraws the view; with no match, the shown work is
            // kept.
            List<ClassWorkList.WorkListData> list = data[0] as List<ClassWorkList.WorkListData>;
            //更换当前展示对象
            for(int i = 0; i < list.Count; i++) {
                if(list[i].id == studentsWorkToolModel.work.id) {
                    studentsWorkToolModel.work = list[i];
                }
            }
        }
    }

    protected override void SetUI(params object[] _uiParams) {
        // The first UI parameter is the work to show; assigning it fires the model's workChange,
        // which builds the rows.
        studentsWorkToolModel.work = _uiParams[0] as ClassWorkList.WorkListData;
    }

    protected override void OnAwake() {
        studentsWorkToolModel = GetComponent<StudentsWorkToolModel>();
    }

    /// <summary>
    /// UGUI绑定的点击事件
    /// </summary>
    /// <param name="_btn"></param>
    public override void OnClick(GameObject _btn) {
        base.OnClick(Music.click);
        switch(_btn.name) {
            case "returnBtn":
                Singleton<UIManager>.Instance.CloseUI(this.GetUIType(), 0);
                break;
            default:
                break;
        }
    }
}
