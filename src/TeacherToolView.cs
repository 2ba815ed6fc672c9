/*
 * Renders the teacher list from TeacherToolModel. Each frame, Update shows pooled items for rows
 * near the visible area and hides the ones that leave it. RowsChange sets the content height
 * whenever the controller assigns rows. Awake puts the firm's icon in the header, from the local
 * cache or after a download. Each item's name holds its row index, so the click handler and the
 * late image callbacks read the row it shows now.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TeacherToolView : MonoBehaviour
{
    private TeacherToolModel teacherToolModel;

    void Awake()
    {
        teacherToolModel = GetComponent<TeacherToolModel>();
        teacherToolModel.rowsChange += RowsChange;
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg))
        {
            transform.Find("icon").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg, 120, 120);

        }
        else
        {
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebFirmImg() + DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg, ResourcePool.GetBDFirmImg(), 120, 120, null, (_file, error) =>
            {
                // The callback can arrive after this object is destroyed; Unity's null check on
                // this catches that.
                if (this != null && transform.Find("icon").GetComponent<Image>() != null)
                {
                    transform.Find("icon").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + DDOLSingleton<UserData>.Instance.GetFirm(DDOLSingleton<UserData>.Instance.thisFirmId).organizationImg, 120, 120);
                }
            });
        }
    }

    /// <summary>
    /// 更新列表项
    /// </summary>
    /// <param name="_rows"></param>
    void RowsChange(List<TeacherData.TeacherInfo> _rows)
    {
        // Each row is 150 units tall plus 60 of padding, so 10 rows give a height of 1560. This is
        // the height OnBeginDrag in the controller compares against.
        teacherToolModel.userListGame.GetComponent<RectTransform>().sizeDelta = new Vector2(750, _rows.Count * 150 + 60);
    }

    /// <summary>
    /// 添加列表项
    /// </summary>
    /// <param name="_id"></param>
    void TeacherAdd(int _id)
    {
        // Items come from the object pool and may be reused, so every field is set again, and the
        // sprite is cleared first so no earlier teacher's picture shows.
        GameObject _go = Singleton<ObjectPool>.Instance.Add(ResType.TeacherToolList, 1)[0];
        teacherToolModel.addGameList[_id] = _go;
        _go.transform.Find("User").GetComponent<Image>().sprite = null;
        _go.transform.SetParent(teacherToolModel.userListGame.transform, false);
        // Rows are stacked downward at 150-unit steps with a 20-unit top margin: row 3 sits at y =
        // -470.
        _go.transform.localPosition = new Vector2(0, -_id * 150 - 20);
        _go.transform.Find("User/Name").GetComponent<Text>().text = teacherToolModel.rows[_id].nickName;
        _go.transform.Find("User/Message").GetComponent<Text>().text = "性别：" + teacherToolModel.rows[_id].userSex;
        if (teacherToolModel.rows[_id].createTime != null)
            _go.transform.Find("User/Type").GetComponent<Text>().text = "入职时间：" + Regex.Split(teacherToolModel.rows[_id].createTime, "T", RegexOptions.IgnoreCase)[0];
        if (teacherToolModel.isChoose)
            _go.transform.Find("btn").gameObject.SetActive(false);
        // The click handler reads the row index from this name, because a reused item keeps the
        // listener added the first time.
        _go.name = _id.ToString();
        if (DDOLSingleton<UserData>.Instance.thisIdentity == Identity.admin)
        {

            // Admins see the teacher's organization name and image in place of the hire date.
            _go.transform.Find("User/Type").gameObject.SetActive(false);
            _go.transform.Find("User/firm").gameObject.SetActive(true);
            _go.transform.Find("User/firm/Text").GetComponent<Text>().text = DDOLSingleton<UserData>.Instance.GetFirm(teacherToolModel.rows[int.Parse(_go.name)].organizationId).organizationName;
            if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + DDOLSingleton<UserData>.Instance.GetFirm(teacherToolModel.rows[int.Parse(_go.name)].organizationId).organizationImg))
                _go.transform.Find("User/firm").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + DDOLSingleton<UserData>.Instance.GetFirm(teacherToolModel.rows[int.Parse(_go.name)].organizationId).organizationImg, 120, 120);
            else
            {
                string firmImg = DDOLSingleton<UserData>.Instance.GetFirm(teacherToolModel.rows[int.Parse(_go.name)].organizationId).organizationImg;
                Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebFirmImg() + DDOLSingleton<UserData>.Instance.GetFirm(teacherToolModel.rows[int.Parse(_go.name)].organizationId).organizationImg, ResourcePool.GetBDFirmImg(), 120, 120, null, (_file, error) =>
                {
                    // The pooled item may show another teacher by now, or the list may have been
                    // reloaded.
                    if (_go.name == _id.ToString() && _id < teacherToolModel.rows.Count && DDOLSingleton<UserData>.Instance.GetFirm(teacherToolModel.rows[_id].organizationId).organizationImg == firmImg)
                    {
                        _go.transform.Find("User/firm").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + firmImg, 120, 120);
                    }
                });
            }
        }
        else
        {
            _go.transform.Find("User/Type").gameObject.SetActive(true);
            _go.transform.Find("User/firm").gameObject.SetActive(false);
        }
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + teacherToolModel.rows[_id].avatar))
            _go.transform.Find("User").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + teacherToolModel.rows[_id].avatar, 120, 120);
        else
        {
            string avatar = teacherToolModel.rows[_id].avatar;
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + teacherToolModel.rows[_id].avatar, ResourcePool.GetBDUserImg(), 120, 120, null, (_file, error) =>
            {
                // The pooled item may show another teacher by now, or the list may have been
                // reloaded.
                if (_go.name == _id.ToString() && _id < teacherToolModel.rows.Count && teacherToolModel.rows[_id].avatar == avatar)
                {
                    _go.transform.Find("User").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + avatar, 120, 120);
                }
            });
        }
        // The listener is added only when the item has no Button yet, so a reused item never gets
        // a second one.
        if (!_go.transform.GetComponent<Button>())
            _go.AddComponent<Button>().onClick.AddListener(() =>
            {
                if (teacherToolModel.isChoose)
                {
                    if (teacherToolModel.returnAction != null)
                    {
                        teacherToolModel.returnAction(teacherToolModel.rows[int.Parse(_go.name)]);
                        Singleton<UIManager>.Instance.CloseUI(UIType.TeacherData_Tool);
                    }
                }
                else
                    Singleton<UIManager>.Instance.OpenUI(UIType.TeacherData_Detail, teacherToolModel.rows[int.Parse(_go.name)].userId);
            });
    }

    void OnDestroy()
    {
        teacherToolModel.rowsChange -= RowsChange;
    }

    void Update()
    {
        if (teacherToolModel.rows != null)
        {
            for (int i = 0; i < teacherToolModel.rows.Count; i++)
            {
                // Row i is shown while the list's y minus i*150 lies between minus the screen
                // height and half of it. Rows outside that band give their item back by hiding it.
                if (teacherToolModel.userListGame.transform.localPosition.y - i * 150 > -Global.screenHeight && teacherToolModel.userListGame.transform.localPosition.y - i * 150 < Global.screenHeight / 2)
                {
                    if (!teacherToolModel.addGameList.ContainsKey(i))
                    {
                        // A null entry is added before TeacherAdd, which then replaces it with the
                        // real item.
                        teacherToolModel.addGameList.Add(i, null);
                        TeacherAdd(i);
                    }
                }
                else
                {
                    if (teacherToolModel.addGameList.ContainsKey(i))
                    {
                        teacherToolModel.addGameList[i].SetActive(false);
                        teacherToolModel.addGameList.Remove(i);
                    }
                }
            }
        }
    }
}
