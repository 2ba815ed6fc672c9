/*
 * Redraws the teacher and student rows of the class edit screen whenever the model raises its list
 * events, subscribing in Awake and unsubscribing in OnDestroy. Each redraw destroys the previous
 * rows, takes one pooled row per list entry, fills names and avatars, and wires a remove button
 * that deletes the matching userId and reassigns the list, which triggers the next redraw.
 * Afterwards it moves the add buttons and the students block and resizes the scroll content, so
 * the teacher count also shifts the student layout.
 */
using System;
using System.Collections.Generic;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using UnityEngine;
using UnityEngine.UI;

public class ClassDetailEditView : MonoBehaviour {

	//数据模型
	private ClassDetailEditModel classDetailEditModel;

    /// <summary>
    /// Rows from the last redraw, kept so the next one can destroy them; null before the first
    /// draw.
    /// </summary>
    List<GameObject> teacherObjs;
    List<GameObject> studentObjs;

	//视图初始化
	void Awake () {
		// The model is expected on the same GameObject as this view.
		classDetailEditModel = this.GetComponent<ClassDetailEditModel>();
		classDetailEditModel.rowsTeacherChange += RowsTeacherChange;
        classDetailEditModel.rowsStudentsChange += RowsStudentsChange;
	}

    

    /// <summary>
    /// 成员信息改变
    /// </summary>
    /// <param name="_list"></param>
    private void RowsTeacherChange(List<TeacherData.TeacherInfo> _list)
    {
        // Old rows are destroyed rather than reused, so each redraw rebuilds every row.
        if (teacherObjs != null)
        {
            for (int i = 0; i < teacherObjs.Count; i++)
            {
                Destroy(teacherObjs[i]);
            }
        }

        // Requests exactly one row per teacher; an empty list gives no rows.
        teacherObjs = ObjectPool.Instance.Add(ResType.ClassDetailTeacherList, _list.Count);

        for (int i = 0; i < teacherObjs.Count; i++)
        {
            teacherObjs[i].transform.SetParent(classDetailEditModel.Teachers.transform.Find("list").transform, false);
            // Rows stack downward 100 units apart: the third teacher sits at y = -200.
            teacherObjs[i].transform.localPosition = new Vector2(-210, -i*100);
            teacherObjs[i].transform.Find("Name").GetComponent<Text>().text = "老师名称："+_list[i].nickName;
            teacherObjs[i].transform.Find("removeBtn").gameObject.SetActive(true);
            // num copies i because the removal closure must keep this row's index, not the loop
            // variable's final value.
            int num = i;
            // The row and its avatar are kept for the callback, since a redraw may replace both.
            GameObject row = teacherObjs[num];
            string avatar = _list[num].avatar;
            // Uses the avatar file already on disk when present; otherwise downloads it and loads
            // it in the callback.
            if(SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _list[num].avatar))
            {
                teacherObjs[num].transform.GetComponent<Image>().sprite = BaseImage.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _list[num].avatar, 120,120);
            }
            else
            {
                BaseImage.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + _list[num].avatar, ResourcePool.GetBDUserImg(), 120, 120, null, delegate (string _file, string error)
                {
                    // Unity treats a destroyed GameObject as null, so a download finishing after a
                    // redraw skips the removed row.
                    if (row != null)
                    {
                        row.transform.GetComponent<Image>().sprite = BaseImage.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + avatar, 120, 120);
                    }
                });
            }


            // A Button is added only when removeBtn lacks one, so each Button gets its listener
            // once.
            if (!teacherObjs[i].transform.Find("removeBtn").GetComponent<Button>())
            {
                Button button = teacherObjs[i].transform.Find("removeBtn").gameObject.AddComponent<Button>();
                button.onClick.AddListener(delegate () {
                    // Removes the first teacher with the row's userId, then reassigns the list to
                    // fire the redraw.
                    for (int j = 0; j < classDetailEditModel.rowsTeacher.Count; j++)
                    {
                        if(classDetailEditModel.rowsTeacher[j].userId == _list[num].userId)
                        {
                            classDetailEditModel.rowsTeacher.RemoveAt(j);
                            break;
                        }
                    }
                    classDetailEditModel.rowsTeacher = classDetailEditModel.rowsTeacher;
                });
            }
        }
        //修改添加按钮位置
        classDetailEditModel.addTeacherBtn.transform.localPosition = new Vector2(classDetailEditModel.addTeacherBtn.transform.localPosition.x, - classDetailEditModel.rowsTeacher.Count * 100 - 100);
        // The students block follows the teacher rows: with Teachers at y = 0 and 3 teachers it
        // moves to y = -550; the add teacher button above sits at -3 * 100 - 100 = -400.
        classDetailEditModel.Students.transform.localPosition = new Vector2(classDetailEditModel.Students.transform.localPosition.x, classDetailEditModel.Teachers.transform.localPosition.y - classDetailEditModel.rowsTeacher.Count * 100 - 250);
        // Content height is the distance to the students block plus the add student button offset
        // plus 450, so it grows with both lists.
        transform.Find("List/list").GetComponent<RectTransform>().sizeDelta = new Vector2(transform.Find("List/list").GetComponent<RectTransform>().sizeDelta.x,Mathf.Abs(classDetailEditModel.Students.transform.localPosition.y) + Mathf.Abs(classDetailEditModel.addStudentBtn.transform.localPosition.y) + 450);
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

        // One pooled row per student, destroyed and replaced on every redraw like the teacher
        // rows.
        studentObjs = ObjectPool.Instance.Add(ResType.ClassDetailStudentList, _list.Count);

        for (int i = 0; i < studentObjs.Count; i++)
        {
            studentObjs[i].transform.SetParent(classDetailEditModel.Students.transform.Find("list").transform, false);
            // Student rows are 120 units apart, taller than teacher rows, to fit the extra info
            // line.
            studentObjs[i].transform.localPosition = new Vector2(-210, -i * 120);
            studentObjs[i].transform.Find("Name").GetComponent<Text>().text = "学生名称：" + _list[i].remarkName;
            // Second line shows sex and age, e.g. "性别：男  年龄：8岁".
            studentObjs[i].transform.Find("Message").GetComponent<Text>().text = "性别：" + _list[i].userSex + "  年龄："+ _list[i].userAge+"岁";
            studentObjs[i].transform.Find("removeBtn").gameObject.SetActive(true);
            int num = i;
            GameObject row = studentObjs[num];
            string headImg = _list[num].userHeadImg;
            if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _list[num].userHeadImg))
            {
                studentObjs[num].transform.GetComponent<Image>().sprite = BaseImage.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _list[num].userHeadImg,120,120);
            }
            else
            {
                BaseImage.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + _list[num].userHeadImg, ResourcePool.GetBDUserImg(), 120,120, null, delegate (string _file, string error)
                {
                    if (row != null)
                    {
                        row.transform.GetComponent<Image>().sprite = BaseImage.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + headImg, 120, 120);
                    }
                });
            }


            // As with teachers, the listener is attached only when a Button is created.
            if (!studentObjs[i].transform.Find("removeBtn").GetComponent<Button>())
            {
                Button button = studentObjs[i].transform.Find("removeBtn").gameObject.AddComponent<Button>();
                // Removes the first student with matching userId, then reassigns to trigger a
                // redraw.
                button.onClick.AddListener(delegate () {
                    for (int j = 0; j < classDetailEditModel.rowsStudents.Count; j++)
                    {
                        if (classDetailEditModel.rowsStudents[j].userId == _list[num].userId)
                        {
                            classDetailEditModel.rowsStudents.RemoveAt(j);
                            break;
                        }
                    }
                    classDetailEditModel.rowsStudents = classDetailEditModel.rowsStudents;
                });
            }
        }
        //修改按钮位置
        classDetailEditModel.addStudentBtn.transform.localPosition = new Vector2(classDetailEditModel.addStudentBtn.transform.localPosition.x, -classDetailEditModel.rowsStudents.Count * 120 - 100);
        // Same content height rule as the teacher redraw, using the add student button just moved
        // to -count * 120 - 100, e.g. -340 for 2 students.
        transform.Find("List/list").GetComponent<RectTransform>().sizeDelta = new Vector2(transform.Find("List/list").GetComponent<RectTransform>().sizeDelta.x, Mathf.Abs(classDetailEditModel.Students.transform.localPosition.y) + Mathf.Abs(classDetailEditModel.addStudentBtn.transform.localPosition.y) + 450);
    }



    /// <summary>
    /// Unsubscribes so the model no longer calls into this destroyed view.
    /// </summary>
    private void OnDestroy()
    {
        classDetailEditModel.rowsTeacherChange -= RowsTeacherChange;
        classDetailEditModel.rowsStudentsChange -= RowsStudentsChange;
    }
}
