/*
 * Keeps the on-screen items of the work list in step with WorkToolModel: it resizes the content on
 * rowsChange and, each frame, builds a pooled item for each index near the viewport and hides
 * those that scrolled away. Each item shows the message, the student's name, sex and age and a
 * head image, and a click opens UIType.Teacher_ReportDetail with that entry's worksId and listId.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;

public class WorkToolView : MonoBehaviour
{
    private WorkToolModel workToolModel;


    private void Awake()
    {
        workToolModel = GetComponent<WorkToolModel>();
        workToolModel.rowsChange += RowsChange;
    }

    /// <summary>
    /// 动态刷新高度
    /// </summary>
    /// <param name="_rows"></param>
    private void RowsChange(List<WorkRecheckData.WorkRecheckInfo> _rows)
    {
        // Items are 320 units tall, plus 60 in all; 8 rows give 8 * 320 + 60 = 2620.
        workToolModel.list.GetComponent<RectTransform>().sizeDelta = new Vector2(750, _rows.Count * 320 + 60);
    }

    /// <summary>
    /// 动态加载作品列表项
    /// </summary>
    /// <param name="_id"></param>
    private void WorkAdd(int _id)
    {
        GameObject row = Singleton<ObjectPool>.Instance.Add(ResType.WorkToolList, 1)[0];
        workToolModel.addGameList[_id] = row;
        // A pooled object may still show an earlier head image, so the sprite is cleared before
        // loading.
        row.transform.Find("User").GetComponent<Image>().sprite = null;
        row.transform.SetParent(workToolModel.list.transform, false);
        // Index 3 sits at y = -3 * 320 - 20 = -980.
        row.transform.localPosition = new Vector2(0, -_id * 320 - 20);
        row.transform.Find("Message").GetComponent<Text>().text = workToolModel.rows[_id].message;
        row.transform.Find("User/Name").GetComponent<Text>().text = workToolModel.rows[_id].studentBasic.remarkName;
        row.transform.Find("User/Message").GetComponent<Text>().text = "性别："+ workToolModel.rows[_id].studentBasic.userSex + " 年龄："+ workToolModel.rows[_id].studentBasic.userAge + "岁";
        // A cached head image in the download folder is loaded at once; otherwise it is downloaded
        // and loaded from that folder in the callback.
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + workToolModel.rows[_id].studentBasic.userHeadImg))
        {
            row.transform.Find("User").GetComponent<Image>().sprite =Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + workToolModel.rows[_id].studentBasic.userHeadImg, 120,120);
        }
        else
        {
            string headImg = workToolModel.rows[_id].studentBasic.userHeadImg;
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + workToolModel.rows[_id].studentBasic.userHeadImg, ResourcePool.GetBDUserImg(),120,120,null, (file, error) => 
            {
                // The pooled item may show another work by now, or the list may have been reloaded.
                if (row.name == _id.ToString() && _id < workToolModel.rows.Count && workToolModel.rows[_id].studentBasic.userHeadImg == headImg)
                {
                    row.transform.Find("User").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + headImg, 120,120);
                }
            });
        }
        // The index in the name lets the download callback and the click listener find the entry
        // the pooled object shows now.
        row.name = _id.ToString();
        // The Button is added only the first time an object is built, so a reused object keeps one
        // listener, which reads row.name at click time.
        if (!row.GetComponent<Button>())
        {
            row.AddComponent<Button>().onClick.AddListener(() =>
            {
                Singleton<UIManager>.Instance.OpenUI(UIType.Teacher_ReportDetail, workToolModel.rows[int.Parse(row.name)].worksId, workToolModel.rows[int.Parse(row.name)].listId,"user");
            });
        }
    }


    private void OnDestroy()
    {
        workToolModel.rowsChange -= RowsChange;
    }

    /// <summary>
    /// 动态控制显示和隐藏
    /// </summary>
    private void Update()
    {
        if (workToolModel.rows == null) return;

        for (int i = 0; i < workToolModel.rows.Count; i++)
        {
            if (workToolModel.list.transform.localPosition.y - i * 320 > -Global.screenHeight && workToolModel.list.transform.localPosition.y - i * 320 < Global.screenHeight / 2)
            {
                if (!workToolModel.addGameList.ContainsKey(i))
                {
                    // The null placeholder makes the index count as built at once; WorkAdd
                    // replaces it with the real object.
                    workToolModel.addGameList.Add(i, null);
                    WorkAdd(i);
                }
            }
            else
            {
                if (workToolModel.addGameList.ContainsKey(i))
                {
                    // Items outside the window between -screenHeight and screenHeight / 2 are
                    // hidden and their index freed for a later rebuild.
                    workToolModel.addGameList[i].SetActive(false);
                    workToolModel.addGameList.Remove(i);
                }
            }
        }
    }
}
