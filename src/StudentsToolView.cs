/*
 * Shows a scrollable list of students from the StudentsToolModel on the same GameObject, building
 * rows lazily as the user scrolls. When the model's rows change, only the content height is
 * resized. Each frame, Update checks which row indices fall inside a window around the scroll
 * position, builds missing rows from the object pool through StudentsAdd, and deactivates rows
 * that have left the window. The model's addGameList maps each row index to its built object and
 * is shared by these steps. Clicking a row either hands the student back to a caller or opens its
 * detail window, depending on isChoose.
 */
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StudentsToolView : MonoBehaviour {
    #region 查看Model
    StudentsToolModel studentsToolModel;
    #endregion

    #region 函数

    void Awake() {
        // The model must sit on the same GameObject; rowsChange is unsubscribed in OnDestroy so
        // the model stops calling into this view once it is destroyed.
        this.studentsToolModel = GetComponent<StudentsToolModel>();
        studentsToolModel.rowsChange += RowsChange;

        //机构
        if(SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + (DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg))) {
            // When the organization logo is already on disk, it is loaded straight from the cache
            // at 120 by 120.
            transform.Find("icon").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + (DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg), 120, 120);
        } else {
            // Otherwise the logo is downloaded into the firm image folder, and the callback loads
            // it from the same local path the cached branch uses; it first checks this against
            // null because the view may be destroyed before the download ends.
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebFirmImg() + (DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg), ResourcePool.GetBDFirmImg(), 120, 120, null, (_file, error) => {
                if(this != null && transform.Find("icon").GetComponent<Image>() != null) {
                    transform.Find("icon").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + (DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg), 120, 120);
                }
            });
        }
    }

    /// <summary>
    /// 行数变化
    /// </summary>
    /// <param name="_rows"></param>
    void RowsChange(List<StudentData.StudentInfo> _rows) {
        // Content is 750 wide and 150 high per row plus 60, so 4 rows give a height of 660, which
        // lets the scroll view reach the last row.
        studentsToolModel.userListGame.GetComponent<RectTransform>().sizeDelta = new Vector2(750, _rows.Count * 150 + 60);
    }

    /// <summary>
    /// 添加学生
    /// </summary>
    void StudentsAdd(int _id) {
        // Takes one object from the pool and stores it under its row index, so Update can
        // deactivate it once it scrolls out.
        GameObject go = Singleton<ObjectPool>.Instance.Add(ResType.StudentToolList, 1)[0];
        studentsToolModel.addGameList[_id] = go;
        // Clears the avatar left from the object's previous use, so an old face isn't shown while
        // the new one loads.
        go.transform.Find("User").GetComponent<Image>().sprite = null;
        go.transform.SetParent(studentsToolModel.userListGame.transform, false);
        // Rows sit 150 apart, starting 20 below the top, so row 2 is placed at y = -320.
        go.transform.localPosition = new Vector2(0, -_id * 150 - 20);
        go.transform.Find("User/Name").GetComponent<Text>().text = studentsToolModel.rows[_id].remarkName;
        go.transform.Find("User/Message").GetComponent<Text>().text = "性别：" + studentsToolModel.rows[_id].userSex + " 年龄：" + studentsToolModel.rows[_id].userAge + "岁";
        go.transform.Find("User/Type").GetComponent<Text>().text = "<color='#70CD58'>状态：空闲</color>";
        // The name carries the row index; the click handler reads it back to know which student
        // the reused object currently shows.
        go.name = _id.ToString();

        // In choose mode the row only serves as a pick target, so its button and its status text
        // are hidden.
        if(studentsToolModel.isChoose) {
            go.transform.Find("btn").gameObject.SetActive(false);
            go.transform.Find("User/Type").gameObject.SetActive(false);
        }

        // Status starts as idle and switches to in class as soon as any of the student's classes
        // has classStartsStatus 1; a null class list keeps idle.
        if(studentsToolModel.rows[_id].classInfoList != null) {
            for(int i = 0; i < studentsToolModel.rows[_id].classInfoList.Count; i++) {
                if(studentsToolModel.rows[_id].classInfoList[i].classStartsStatus == 1) {
                    go.transform.Find("User/Type").GetComponent<Text>().text = "状态：上课中";
                    break;
                }
            }
        }

        //头像
        if(SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + studentsToolModel.rows[_id].userHeadImg)) {
            go.transform.Find("User").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + studentsToolModel.rows[_id].userHeadImg, 120, 120);
        } else {
            // Keeps the file name so the callback can tell whether this row still shows the same
            // student when the download finishes.
            string headImg = studentsToolModel.rows[_id].userHeadImg;
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + studentsToolModel.rows[_id].userHeadImg, ResourcePool.GetBDUserImg(), 120, 120, null, (_file, error) => {
                // The pooled row may show another student by now, or the list may have been reloaded.
                if(go.name == _id.ToString() && _id < studentsToolModel.rows.Count && studentsToolModel.rows[_id].userHeadImg == headImg) {
                    go.transform.Find("User").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + headImg, 120, 120);
                }
            });
        }

        // A pooled object keeps its Button between uses, so one is added only the first time;
        // because the listener reads go.name at click time, it follows whichever row the object
        // now shows.
        if(!go.transform.GetComponent<Button>()) {
            go.AddComponent<Button>().onClick.AddListener(() => {
                if(studentsToolModel.isChoose) {
                    // With no returnAction set, a click in choose mode does nothing and the window
                    // stays open.
                    if(studentsToolModel.returnAction != null) {
                        studentsToolModel.returnAction(studentsToolModel.rows[int.Parse(go.name)]);
                        Singleton<UIManager>.Instance.CloseUI(UIType.StudentData_Tool, 0);
                    }
                } else {
                    // Outside choose mode the student's id is passed to the detail window.
                    Singleton<UIManager>.Instance.OpenUI(UIType.StudentData_Detail, studentsToolModel.rows[int.Parse(go.name)].id);
                }
            });
        }
    }

    void OnDestroy() {
        studentsToolModel.rowsChange -= RowsChange;
    }

    /// <summary>
    /// 异步加载UI,动态监视滑动位置
    /// </summary>
    void Update() {
        // For each row, the offset is the content's y minus 150 per row, and the row is kept while
        // that offset lies between minus the screen height and half of it. With a screen height of
        // 1334 and y at 0, rows 0 to 8 qualify: 8 × 150 = 1200 is under 1334, but 9 × 150 = 1350
        // is not.
        if(studentsToolModel.rows != null) {
            for(int i = 0; i < studentsToolModel.rows.Count; i++) {
                //如果列表滑动条大于当前item减去item，并且小于屏幕高度的一半
                if((studentsToolModel.userListGame.transform.localPosition.y - i * 150 > -Global.screenHeight) && (studentsToolModel.userListGame.transform.localPosition.y - i * 150 < Global.screenHeight / 2f)) {
                    if(!studentsToolModel.addGameList.ContainsKey(i)) {
                        // The key is reserved with null, and StudentsAdd then replaces it with the
                        // built object.
                        studentsToolModel.addGameList.Add(i, null);
                        StudentsAdd(i);
                    }

                } else {
                    // A row leaving the window is deactivated and its key removed, so scrolling
                    // back builds it again with current data.
                    if(studentsToolModel.addGameList.ContainsKey(i)) {
                        //把对象缓存池 放回去
                        studentsToolModel.addGameList[i].SetActive(false);
                        //移除当前key
                        studentsToolModel.addGameList.Remove(i);
                    }
                }
            }
        }
    }
    #endregion
}
