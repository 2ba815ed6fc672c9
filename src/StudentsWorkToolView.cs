/*
 * Draws the student rows for one class work whenever the work in StudentsWorkToolModel changes.
 * Each redraw destroys the previous rows, writes a header from the organization and the course,
 * and resizes the content. It then takes one pooled row per student task and fills in name, sex
 * and age, comment status and avatar. The rows are kept in objs so the next redraw can clear them.
 * Clicking a submitted row opens the comment detail window, with commenting allowed only for the
 * work's teachers.
 */
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StudentsWorkToolView : MonoBehaviour {
    #region 查看Model
    StudentsWorkToolModel studentsWorkToolModel;
    #endregion

    #region 设置值
    List<GameObject> objs;
    #endregion

    #region 函数
    void Awake() {
        this.studentsWorkToolModel = GetComponent<StudentsWorkToolModel>();
        // The model must sit on the same GameObject; the handler is removed again in OnDestroy.
        studentsWorkToolModel.workChange += WorkChange;

        //机构
        if(SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + (DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg))) {
            // When the organization logo is already on disk, it is loaded straight from the cache.
            transform.Find("icon").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + (DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg), 120, 120);
        } else {
            // Otherwise the logo is downloaded first, and the callback checks this against null
            // because the view may be gone by then.
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebFirmImg() + (DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg), ResourcePool.GetBDFirmImg(), 120, 120, null, (_file, error) => {
                if(this != null && transform.Find("icon").GetComponent<Image>() != null) {
                    transform.Find("icon").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + (DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg), 120, 120);
                }
            });
        }
    }

    /// <summary>
    /// 内容变化
    /// </summary>
    /// <param name="_data"></param>
    void WorkChange(ClassWorkList.WorkListData _data) {
        // Old rows are destroyed rather than returned to the pool, so each change starts from an
        // empty list; objs is null only before the first redraw.
        if(objs != null) {
            for(int i = 0; i < objs.Count; i++) {
                Object.Destroy(objs[i]);
            }
        }

        // For example, organization A, level 3 and unit 2 give A>学生列表>Lv.3 Unit-2 followed by the
        // course's Chinese name; level and name are both looked up by taskReadNumber.
        transform.Find("icon/Text").GetComponent<Text>().text = DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationName + ">学生列表>Lv." + ResourcePool.GetCourse(_data.taskReadNumber).readLevel + " Unit-" + _data.taskReadUnit + " " + ResourcePool.GetCourse(_data.taskReadNumber).readCnName;

        // Height is 150 per student plus 60, so 3 students give 510.
        studentsWorkToolModel.userListGame.GetComponent<RectTransform>().sizeDelta = new Vector2(750, _data.studentTaskDetailList.Count * 150 + 60);

        // One pooled object per student task is requested in a single call.
        objs = Singleton<ObjectPool>.Instance.Add(ResType.StudentToolList, _data.studentTaskDetailList.Count);
        for(int i = 0; i < objs.Count; i++) {
            objs[i].transform.Find("User").GetComponent<Image>().sprite = null;
            objs[i].transform.SetParent(studentsWorkToolModel.userListGame.transform, false);
            // Row i is placed at y = -150 × i - 20, so row 1 sits at -170.
            objs[i].transform.localPosition = new Vector2(0, -i * 150 - 20);
            objs[i].transform.Find("User/Name").GetComponent<Text>().text = _data.studentTaskDetailList[i].remarkName;
            objs[i].transform.Find("User/Message").GetComponent<Text>().text = "性别：" + _data.studentTaskDetailList[i].userSex + " 年龄：" + _data.studentTaskDetailList[i].userAge + "岁";
            // Status -1, 0 and 1 each get their own text; any other value leaves whatever text the
            // pooled object last held.
            switch(_data.studentTaskDetailList[i].commentStatus) {
                case -1:
                    objs[i].transform.Find("User/Type").GetComponent<Text>().text = "状态：未提交";
                    break;
                case 0:
                    objs[i].transform.Find("User/Type").GetComponent<Text>().text = "<color='#EB6E41'>状态：待点评</color>";
                    break;
                case 1:
                    objs[i].transform.Find("User/Type").GetComponent<Text>().text = "<color='#71ADFA'>状态：已点评</color>";
                    break;
                default:
                    break;
            }

            // num copies i because the loop variable is shared, and the lambdas would otherwise
            // all see its final value.
            int num = i;
            // The row is kept for the callback, since a redraw replaces objs and destroys this row.
            GameObject row = objs[num];
            //头像
            if(SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _data.studentTaskDetailList[num].userHeadImg)) {
                objs[i].transform.Find("User").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _data.studentTaskDetailList[num].userHeadImg, 120, 120);
            } else {
                // The callback uses the captured row and tests it against null, which Unity
                // reports as true once the row has been destroyed.
                Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + _data.studentTaskDetailList[num].userHeadImg, ResourcePool.GetBDUserImg(), 120, 120, null, (_file, error) => {
                    if(row != null) {
                        row.transform.Find("User").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _data.studentTaskDetailList[num].userHeadImg, 120, 120);
                    }
                });
            }
            // A Button and its listener are added only when the pooled object has none yet.
            if(!objs[i].transform.GetComponent<Button>()) {
                objs[i].AddComponent<Button>().onClick.AddListener(() => {
                    // Rows with status -1 open nothing when clicked.
                    if(_data.studentTaskDetailList[num].commentStatus != -1) {
                        bool isComment = false;
                        // isComment becomes true only when the current user's id appears in the
                        // work's teacherIdList.
                        for(int j = 0; j < _data.teacherIdList.Count; j++) {
                            if(DDOLSingleton<UserData>.Instance.user.userId == _data.teacherIdList[j]) {
                                isComment = true;
                                break;
                            }
                        }
                        // Missing comment text or audio is passed on as an empty string.
                        string commentText = "";
                        if(_data.studentTaskDetailList[num].commentText != null) {
                            commentText = _data.studentTaskDetailList[num].commentText;
                        }
                        string commentAudio = "";
                        if(_data.studentTaskDetailList[num].commentAudio != null) {
                            commentAudio = _data.studentTaskDetailList[num].commentAudio;
                        }
                        // Opens the comment detail with the student's worksId and twacId, the
                        // fixed arguments 1 and false, the isComment flag and the comment text and
                        // audio.
                        Singleton<UIManager>.Instance.OpenUI(UIType.Teacher_CommentDetail, _data.studentTaskDetailList[num].worksId, _data.studentTaskDetailList[num].twacId, 1, false, isComment, commentText, commentAudio);
                    }
                });
            }
        }
    }

    void OnDestroy() {
        // Removes the handler so the model stops calling into this destroyed view.
        studentsWorkToolModel.workChange -= WorkChange;
    }
    #endregion
}
