/*
 * Redraws the student detail screen whenever the model's record changes. Awake subscribes to
 * studentDataChange and OnDestroy unsubscribes. Each redraw fills the header and loads the head
 * image, from a local file or after downloading it. It then destroys the rows of the previous
 * redraw and builds three stacked sections: current classes, unlocked levels with a refund button,
 * and ended classes. Each section's position depends on the row counts above it, and the scroll
 * content height is set from all three counts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using System;
using System.Linq;

public class StudentsDetailView : MonoBehaviour
{
    StudentsDetailModel studentDetailModel;
    List<GameObject> classBeginsObjs; //阶段课程
    List<GameObject> OpenLevelObjs;//未加入的阶段
    List<GameObject> classEndObjs;//结课课程
    void Awake()
    {
        studentDetailModel = GetComponent<StudentsDetailModel>();
        studentDetailModel.studentDataChange += StudentDataChange;
    }
    void StudentDataChange(StudentFirmData.StudentFirmInfo _data)
    {
        studentDetailModel.userName.text = _data.remarkName;
        studentDetailModel.userMessage.text = "性别：" + _data.userSex + " 年龄：" + _data.userAge + "岁";
        studentDetailModel.userPhone.text = _data.userPhone;
        // The head image is read from the local download folder when it is there; otherwise it is
        // fetched into that folder and read from there in the callback.
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _data.userHeadImg))
        {
            studentDetailModel.userImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _data.userHeadImg, 120, 120);
        }
        else
        {
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + _data.userHeadImg, ResourcePool.GetBDUserImg(), 120, 120, null, (_file, error) =>
            {
                // The download finishes later, and the screen may have been destroyed by then. A
                // destroyed Image compares equal to null in Unity, so the sprite is set only while
                // the Image still exists.
                if (studentDetailModel.userImg != null)
                {
                    studentDetailModel.userImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _data.userHeadImg, 120, 120);
                }
            });
        }
        // Rows from the previous record are destroyed before new ones are taken from the pool, so
        // a reload does not stack rows on top of each other.
        if (classBeginsObjs != null)
        {
            for (int i = 0; i < classBeginsObjs.Count; i++)
            {
                Destroy(classBeginsObjs[i]);
            }
        }
        if (OpenLevelObjs != null)
        {
            for (int i = 0; i < OpenLevelObjs.Count; i++)
            {
                Destroy(OpenLevelObjs[i]);
            }
        }
        if (classEndObjs != null)
        {
            for (int i = 0; i < classEndObjs.Count; i++)
            {
                Destroy(classEndObjs[i]);
            }
        }
        //加载班级
        int Listcount = 0;
        if (_data.classInfoList != null)
        {
            classBeginsObjs = Singleton<ObjectPool>.Instance.Add(ResType.StudentClassTypeList, _data.classInfoList.Count);
            for (int i = 0; i < classBeginsObjs.Count; i++)
            {
                classBeginsObjs[i].transform.SetParent(studentDetailModel.classBegins.transform, false);
                // Class rows are 220 apart, and the section layout below reserves that height for
                // each row.
                classBeginsObjs[i].transform.localPosition = new Vector2(-50, -50 -  i * 220);
                classBeginsObjs[i].GetComponent<Text>().text = _data.classInfoList[i].className;
                classBeginsObjs[i].transform.Find("Teacher").GetComponent<Text>().text = _data.classInfoList[i].classTeacherName;
                classBeginsObjs[i].transform.Find("Level").GetComponent<Text>().text = "阶段 <color='#70CD58'>- Lv." + _data.classInfoList[i].classReadLevel + "</color>";
                // The progress fill is 3.64 units per percent, so 100 gives a width of 364 and 45
                // gives 163.8. The schedule must parse as a whole number, or int.Parse throws.
                classBeginsObjs[i].transform.Find("jd/jd/jd").GetComponent<RectTransform>().sizeDelta = new Vector2(3.64f * int.Parse(_data.classInfoList[i].classSchedule.ToString()), 20);
                classBeginsObjs[i].transform.Find("jd/Text").GetComponent<Text>().text = _data.classInfoList[i].classSchedule.ToString() + "%";
            }
            Listcount = classBeginsObjs.Count;
        }
        //未加入
        studentDetailModel.openLevel.transform.localPosition = new Vector2(-238, - Listcount * 220 - 150);

        int UnJoinCount = 0;
        if (_data.unlockCourseList != null)
        {
            OpenLevelObjs = Singleton<ObjectPool>.Instance.Add(ResType.StudentOpenLevelList, _data.unlockCourseList.Count);
            for (int i = 0; i < OpenLevelObjs.Count; i++)
            {
                OpenLevelObjs[i].transform.SetParent(studentDetailModel.openLevel.transform, false);
                OpenLevelObjs[i].transform.localPosition = new Vector2(-50, -100 - i * 80);
                OpenLevelObjs[i].GetComponent<Text>().text = "Lv." + _data.unlockCourseList[i].unlockLevel;
                // Status 1 shows an active refund button. Any other status hides the button image
                // and shows a grey label, and clicks on such a row do nothing.
                if (_data.unlockCourseList[i].status == 1)
                {
                    OpenLevelObjs[i].transform.Find("btn").GetComponent<Image>().enabled = true;
                }
                else
                {
                    OpenLevelObjs[i].transform.Find("btn").GetComponent<Image>().enabled = false;
                    OpenLevelObjs[i].transform.Find("btn/Text").GetComponent<Text>().text = "<color='#959595'>退单中</color>";
                }
                var n = i;
                // The Button and its click listener are added only when the row has no Button yet,
                // so a row that already has one keeps its existing listener.
                if (!OpenLevelObjs[i].transform.Find("btn").GetComponent<Button>())
                {
                    OpenLevelObjs[i].transform.Find("btn").gameObject.AddComponent<Button>().onClick.AddListener(() =>
                    {
                        Action ReturnHandler = () =>
                        {
                            // The controller sits on the same GameObject; it sends the refund
                            // application and then reloads.
                            GetComponent<StudentsDetailController>().ReturnOrganizationOrderApply(_data.unlockCourseList[n]);
                        };
                        if(_data.unlockCourseList[n].status == 1){
                            // A refund is refused when the level matches any current or ended
                            // class of the student. Otherwise the user must confirm first, and
                            // only confirming runs ReturnHandler.
                            bool isOK = true;
                            if(_data.classInfoList != null)
                            {
                                for (int j=0;j < _data.classInfoList.Count;j++)
                                {
                                    if(_data.classInfoList[j].classReadLevel == _data.unlockCourseList[n].unlockLevel)
                                    {
                                        isOK = false;
                                        break;
                                    }
                                }
                            }
                            if(_data.classEndList != null)
                            {
                                for(int j=0;j < _data.classEndList.Count;j++)
                                {
                                    if (_data.classEndList[j].classReadLevel == _data.unlockCourseList[n].unlockLevel)
                                    {
                                        isOK = false;
                                        break;
                                    }
                                }
                            }
                            if (isOK)
                            {
                                 Singleton<UIManager>.Instance.OpenUI(UIType.PopupChoose,"是否请求退单",ReturnHandler);
                             }
                            else
                            {
                                Singleton<UIManager>.Instance.OpenUI(UIType.HintInfoPopUp, "用户已加入当前阶段的班级，无法申请退单");
                            }
                        }
                    });
                }
            }
            UnJoinCount = OpenLevelObjs.Count;
        }

        //结课
        studentDetailModel.classEnd.transform.localPosition = new Vector2(-238, - Listcount * 220 -UnJoinCount*80 - 300);

        int EndClassCount = 0;
        if (_data.classEndList != null)
        {
            classEndObjs = Singleton<ObjectPool>.Instance.Add(ResType.StudentClassTypeList, _data.classEndList.Count);
            for (int i = 0; i < classEndObjs.Count; i++)
            {
                classEndObjs[i].transform.SetParent(studentDetailModel.classEnd.transform, false);
                classEndObjs[i].transform.localPosition = new Vector2(-50, -50 - i * 200);
                // Ended classes reuse the class row prefab, with the progress bar hidden and rows
                // 200 apart.
                classEndObjs[i].transform.Find("jd").gameObject.SetActive(false);
                classEndObjs[i].GetComponent<Text>().text = _data.classEndList[i].className;
                classEndObjs[i].transform.Find("Teacher").GetComponent<Text>().text = _data.classEndList[i].classTeacherName;
                classEndObjs[i].transform.Find("Level").GetComponent<Text>().text = "阶段 <color='#70CD58'>- Lv." + _data.classEndList[i].classReadLevel + "</color>";
                classEndObjs[i].transform.Find("type/Text").GetComponent<Text>().text = "<color='#959595'>已结课</color>";
            }
            EndClassCount = classEndObjs.Count;
        }

        // Content height is the three section heights plus 400 of spacing. The same counts with
        // one ended class give 440 + 240 + 200 + 400 = 1280.
        studentDetailModel.list.GetComponent<RectTransform>().sizeDelta = new Vector2(750, Listcount * 220 + UnJoinCount * 80 + EndClassCount * 200+ 400);
    }

    private void OnDestroy()
    {
        studentDetailModel.studentDataChange -= StudentDataChange;
    }
}
