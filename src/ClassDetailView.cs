/*
 * Builds the teacher and student rows of the class detail screen whenever the model's list setters
 * fire, subscribing in Awake and unsubscribing in OnDestroy. Each rebuild destroys the previous
 * rows, takes new ones from the object pool and stacks them vertically. Each avatar loads from the
 * local download folder and is fetched first when the file is missing. The student block is placed
 * under the teacher rows, and the scroll content is resized to fit both; tapping a student opens
 * the work tool for that student.
 */
using AssemblyCSharp.Assets.Tool;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using LitJson;
using AssemblyCSharp.Assets.Tool.DownLoad;
using MVC = AssemblyCSharp.Assets.MVC;

public class ClassDetailView : MonoBehaviour
{
    private ClassDetailModel classDetailModel;

    /// <summary>
    /// Rows created by the last rebuild, destroyed at the start of the next one.
    /// </summary>
    private List<GameObject> teacherObjs;
    private List<GameObject> studentObjs;

    private void Awake()
    {
        classDetailModel = GetComponent<ClassDetailModel>();
        classDetailModel.rowsTeacherChange += new ClassDetailModel.RowsTeacherChange(RowsTeacherChange);
        classDetailModel.rowsStudentsChange += new ClassDetailModel.RowsStudentsChange(RowsStudentsChange);
    }

    /// <summary>
    /// Teacher rows sit at x -210, 100 units apart from y 0, so three teachers are placed at 0,
    /// -100 and -200.
    /// </summary>
    private void RowsTeacherChange(List<TeacherData.TeacherInfo> _list)
    {
        if (teacherObjs != null)
        {
            for (int i = 0; i < teacherObjs.Count; i++)
            {
                Destroy(teacherObjs[i]);
            }
        }
        teacherObjs = MVC.Singleton<ObjectPool>.Instance.Add(ResType.ClassDetailTeacherList, _list.Count);
        for (int i = 0; i < teacherObjs.Count; i++)
        {
            teacherObjs[i].transform.SetParent(classDetailModel.Teachers.transform.Find("list").transform, false);
            teacherObjs[i].transform.localPosition = new Vector2(-210, -i * 100);
            teacherObjs[i].transform.Find("Name").GetComponent<Text>().text = "老师名称：" + _list[i].nickName;
            int index = i;
            // The row and its avatar are kept for the callback, since a rebuild may replace both.
            GameObject row = teacherObjs[index];
            string avatar = _list[index].avatar;
            // Uses the file under the download directory when it exists. Otherwise it downloads
            // the image there and loads that same path in the callback; both paths call Image with
            // 120 by 120.
            if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _list[index].avatar))
            {
                print(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _list[index].avatar);
                teacherObjs[index].transform.GetComponent<Image>().sprite = MVC.Singleton<MVC.BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _list[index].avatar, 120, 120);
            }
            else
            {
                MVC.Singleton<MVC.BaseImage>.Instance.WebImage(
                    ResourcePool.GetWebUserHeadImg() + _list[index].avatar,
                    ResourcePool.GetBDUserImg(),
                    120,
                    120,
                    null,
                    (_file, error) =>
                    {
                        // Runs when the download finishes; a row destroyed by a rebuild is skipped.
                        if (row != null)
                        {
                            row.transform.GetComponent<Image>().sprite = MVC.Singleton<MVC.BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg())+ avatar,120,120);
                        }
                    });
            }
        }
    }
    private void RowsStudentsChange(List<StudentData.StudentInfo> _list)
    {
        if (studentObjs != null)
        {
            for (int i = 0; i < studentObjs.Count; i++)
            {
                Destroy(studentObjs[i]);
            }
        }
        // Puts the student block 100 units below the teacher rows. For example, Teachers at -800
        // with 3 teachers gives -800 - 300 - 100 = -1200.
        classDetailModel.Students.transform.localPosition = new Vector2(0, classDetailModel.Teachers.transform.localPosition.y - (classDetailModel.rowsTeacher.Count * 100) - 100);

        studentObjs = MVC.Singleton<ObjectPool>.Instance.Add(ResType.ClassDetailStudentList, _list.Count);
        for (int i = 0; i < studentObjs.Count; i++)
        {
            studentObjs[i].transform.SetParent(classDetailModel.Students.transform.Find("list").transform, false);
            // Student rows are 120 units apart, more than the 100 used for teachers.
            studentObjs[i].transform.localPosition = new Vector2(-210, -i * 120);
            studentObjs[i].transform.Find("Name").GetComponent<Text>().text = "学生名称：" + _list[i].remarkName;
            studentObjs[i].transform.Find("Message").GetComponent<Text>().text = "性别：" + _list[i].userSex + "  年龄：" + _list[i].userAge + "岁";
            
            studentObjs[i].transform.Find("btn").gameObject.SetActive(true);
            int index = i;
            GameObject row = studentObjs[index];
            string headImg = _list[index].userHeadImg;
            if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _list[index].userHeadImg))
            {
                studentObjs[index].transform.GetComponent<Image>().sprite = MVC.Singleton<MVC.BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _list[index].userHeadImg, 120, 120);
            }
            else
            {
                MVC.Singleton<MVC.BaseImage>.Instance.WebImage(
                    ResourcePool.GetWebUserHeadImg() + _list[index].userHeadImg,
                    ResourcePool.GetBDUserImg(),
                    120,
                    120,
                    null,
                    (_file, error) =>
                    {
                        if (row != null)
                        {
                            row.transform.GetComponent<Image>().sprite = MVC.Singleton<MVC.BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + headImg, 120, 120);
                        }
                    });
            }

            // The listener is attached only together with a Button added here. index is copied per
            // pass, so each listener opens its own student together with the class record.
            if (!studentObjs[i].GetComponent<Button>())
            {
                studentObjs[i].AddComponent<Button>().onClick.AddListener(() =>
                {
                    MVC.Singleton<MVC.UIManager>.Instance.OpenUI(UIType.ClassData_WorkTool, classDetailModel.classInfo, _list[index]);
                });
            }
        }
        // Content height covers the student block's offset, all student rows and 300 extra, while
        // the width is kept. For example, Students at -1200 with 5 students gives |-1200 - 600| +
        // 300 = 2100.
        transform.Find("List/list").GetComponent<RectTransform>().sizeDelta = new Vector2(transform.Find("List/list").GetComponent<RectTransform>().sizeDelta.x,
            Mathf.Abs(classDetailModel.Students.transform.localPosition.y - classDetailModel.rowsStudents.Count * 120) + 300);
    }
    /// <summary>
    /// Removing with a new delegate works because delegates compare by target and method, so the
    /// handlers stop firing once this view is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        classDetailModel.rowsTeacherChange -= new ClassDetailModel.RowsTeacherChange(RowsTeacherChange);
        classDetailModel.rowsStudentsChange -= new ClassDetailModel.RowsStudentsChange(RowsStudentsChange);
    }
}
