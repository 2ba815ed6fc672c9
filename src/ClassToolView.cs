/*
 * Renders the class list by creating only the rows near the screen. Each frame, Update makes a
 * pooled row object for every row index inside a window around the viewport and hides those that
 * have left it, tracking them in the model's addGameList. The content height follows the row count
 * through the model's rowsChange event. Awake also sets the organization icon, from the local
 * download folder if the file exists, or else after downloading it.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool.DownLoad;

public class ClassToolView : MonoBehaviour
{

    ClassToolModel classToolModel;

    void Awake()
    {
        classToolModel = GetComponent<ClassToolModel>();
        classToolModel.rowsChange += RowsChange;
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg))
        {
            transform.Find("icon").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg, 120, 120);
        }
        else
        {
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebFirmImg() + DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg,
                ResourcePool.GetBDFirmImg(), 120, 120, null,
            delegate (string _file, string error)
            {
                // this != null uses Unity's destroyed-object check, so a download finishing after
                // the panel is gone does nothing.
                if (this != null && transform.Find("icon").GetComponent<Image>() != null)
                {
                    transform.Find("icon").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg, 120, 120);
                }
            });
        }
    }

    void RowsChange(List<ClassData.ClassInfo> _rows)
    {
        // Rows are 300 units tall, plus 60 units extra, so 12 rows give a height of 3660.
        classToolModel.classListGame.GetComponent<RectTransform>().sizeDelta = new Vector2(750, _rows.Count * 300 + 60);
    }

    void ClassAdd(int _id)
    {
        // Takes one object from the pool; it may be a reused row that still carries state from an
        // earlier class.
        GameObject prefab = Singleton<ObjectPool>.Instance.Add(ResType.ClassToolList, 1)[0];
        classToolModel.addGameList[_id] = prefab;
        prefab.transform.SetParent(classToolModel.classListGame.transform, false);
        // Row index i sits at y = -i*300 - 20, so index 2 sits at -620, matching the 300-unit
        // height used in RowsChange.
        prefab.transform.localPosition = new Vector2(0, -_id * 300 - 20);
        // The progress bar and its text are hidden first because a pooled object may have shown
        // them; only status 1 turns them on again.
        prefab.transform.Find("jd").gameObject.SetActive(false);
        prefab.transform.Find("jdText").gameObject.SetActive(false);
        // The name holds the row index. The click handler and the avatar callback read it back to
        // find which row the object now shows.
        prefab.name = _id.ToString();
        switch (classToolModel.rows[_id].classStartsStatus)
        {
            case 0:
                prefab.transform.Find("NameAndType").GetComponent<Text>().text = classToolModel.rows[_id].className + " <color='#F1551F'>- 未开课</color>";
                break;
            case 1:
                prefab.transform.Find("NameAndType").GetComponent<Text>().text = classToolModel.rows[_id].className + " <color='#70CD58'>- 上课中</color>";
                prefab.transform.Find("jd").gameObject.SetActive(true);
                prefab.transform.Find("jdText").gameObject.SetActive(true);
                break;
            case 2:
                prefab.transform.Find("NameAndType").GetComponent<Text>().text = classToolModel.rows[_id].className + " <color='#959595'>- 已结课</color>";
                break;
        }
        prefab.transform.Find("User/Name").GetComponent<Text>().text = "老师名称：" + classToolModel.rows[_id].classTeacherName;
        prefab.transform.Find("Message").GetComponent<Text>().text = "阶段: Lv" + classToolModel.rows[_id].classReadLevel + "  学生:" + classToolModel.rows[_id].studentCount + "人";
        // Splitting on "T" (case ignored) keeps the part before it, so a date-time string shows
        // only its date; a value with no T is shown whole.
        prefab.transform.Find("Time").GetComponent<Text>().text = "上课时间:\u00A0" + Regex.Split(classToolModel.rows[_id].classStartsTime, "T", RegexOptions.IgnoreCase)[0] + " 至 " + Regex.Split(classToolModel.rows[_id].classEndingTime, "T", RegexOptions.IgnoreCase)[0];
        // The bar width is 3.64 per percent, so a schedule of 100 gives 364 and 50 gives 182.
        prefab.transform.Find("jd/jd").GetComponent<RectTransform>().sizeDelta = new Vector2(3.64f * int.Parse(classToolModel.rows[_id].classSchedule.ToString()), 20);
        prefab.transform.Find("jdText").GetComponent<Text>().text = "进度：" + classToolModel.rows[_id].classSchedule.ToString() + "%";
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + classToolModel.rows[_id].avatar))
        {
            prefab.transform.Find("User").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + classToolModel.rows[_id].avatar, 120, 120);
        }
        else
        {
            // The avatar name is captured so the callback can tell whether the row still shows the
            // same class.
            string avatar = classToolModel.rows[_id].avatar;
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + classToolModel.rows[_id].avatar,
                ResourcePool.GetBDUserImg(), 120, 120, null,
            delegate (string _file, string error)
            {
                // The pooled row may show another class by now, or the list may have been reloaded.
                if (prefab.name == _id.ToString() && _id < classToolModel.rows.Count && classToolModel.rows[_id].avatar == avatar)
                {
                    prefab.transform.Find("User").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + avatar, 120, 120);
                }
            });
        }
        // A pooled object keeps its Button, so the listener is added only once. It reads the row
        // index from the name at click time and opens the detail view for whatever class that row
        // shows then.
        if (!prefab.transform.GetComponent<Button>())
        {
            prefab.AddComponent<Button>().onClick.AddListener(delegate ()
            {
                Singleton<UIManager>.Instance.OpenUI(UIType.ClassData_Detail, classToolModel.rows[int.Parse(prefab.name)].id);
            });
        }
    }

    void OnDestroy()
    {
        // Unsubscribes so the model's event no longer calls into a destroyed view.
        classToolModel.rowsChange -= RowsChange;
    }

    void Update()
    {
        if (classToolModel.rows != null)
        {
            for (int i = 0; i < classToolModel.rows.Count; i++)
            {
                // A row is shown while its offset y - i*300 lies between -screenHeight and
                // screenHeight/2. With screenHeight 1334 and content y 900, indices 1 to 7 are
                // shown (offsets 600 down to -1200).
                if (classToolModel.classListGame.transform.localPosition.y - i * 300 > -Global.screenHeight && classToolModel.classListGame.transform.localPosition.y - i * 300 < Global.screenHeight / 2)
                {
                    if (!classToolModel.addGameList.ContainsKey(i))
                    {
                        // A null entry is added first, and ClassAdd then stores the created object
                        // under the same key.
                        classToolModel.addGameList.Add(i, null);
                        ClassAdd(i);
                    }
                }
                else
                {
                    if (classToolModel.addGameList.ContainsKey(i))
                    {
                        // Leaving the window hides the object and frees the index, so the row is
                        // built again when it returns.
                        classToolModel.addGameList[i].SetActive(false);
                        classToolModel.addGameList.Remove(i);
                    }
                }
            }
        }
    }
}
