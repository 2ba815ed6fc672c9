/*
 * Builds the teacher detail screen from TeacherDetailModel changes: Awake subscribes to the
 * model's three events and OnDestroy removes them. A head image URL is loaded from the local
 * download cache, or downloaded into that cache first and then loaded. Either role list replaces
 * the rows under the model's list object. Both rebuild paths share objs, so the next rebuild
 * destroys the rows from whichever ran last. Each role row gets on/off buttons that call
 * TeacherDetailController.OpenRole with the row's organization, its role and the requested state.
 */
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TeacherDetailView : MonoBehaviour
{
    /// <summary>
    /// Top-level rows currently shown, either organization groups or role rows; destroying a group
    /// also removes the role rows parented under it.
    /// </summary>
    private List<GameObject> objs;

    TeacherDetailModel teacherDetailModel;
    private void Awake()
    {
        // Requires a TeacherDetailModel on the same GameObject; model assignments made before
        // these subscriptions reach no handler here.
        teacherDetailModel = GetComponent<TeacherDetailModel>();
        teacherDetailModel.userImgUrlChange += UserImgUrlChange;
        teacherDetailModel.rowsFirmChange += RowsFirmChange;
        teacherDetailModel.rowsLimitChange += RowsLimitChange;

    }
    private void UserImgUrlChange(string _url)
    {
        // The URL fragment is both the cached file name and the suffix of the web path; the sprite
        // is loaded at 120 by 120.
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url))
        {
            teacherDetailModel.userImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url, 120, 120);
        }
        else
        {
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + _url, ResourcePool.GetBDUserImg(), 120, 120, null, (_file,error) =>
            {
                // The Image may be destroyed while the download runs, and Unity's null check on a
                // destroyed component keeps the callback from touching it. The callback loads from
                // the cache whatever the error argument holds.
                if (teacherDetailModel.userImg != null)
                    teacherDetailModel.userImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url, 120, 120);
            });
        }
    }
    private void RowsFirmChange(List<TeacherDataInfoAndLimit.DataInfo.organizationBasic> _list)
    {
        if (objs != null)
        {
            for (int i = 0; i < objs.Count; i++)
            {
                Destroy(objs[i]);
            }
        }
        // Takes one group object per organization from the pool; the old rows were only marked by
        // Destroy, which Unity carries out at the end of the frame.
        objs = Singleton<ObjectPool>.Instance.Add(ResType.TeacherDetailFirmLimitList, _list.Count); 

        int y = 0;
        for (int i = 0; i < objs.Count; i++)
        {
            objs[i].transform.SetParent(teacherDetailModel.list.transform, false);
            objs[i].transform.localPosition = new Vector2(0, -y);
            // Copy of the loop index for the closures below, because a for-loop variable is shared
            // by every iteration and would read as the final count by the time the callbacks run.
            int _i = i;
            //图片
            if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _list[_i].organizationImg))
            {
                objs[_i].transform.Find("icon").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _list[_i].organizationImg, 120, 120);
            }
            else
            {
                // The group and its icon are kept for the callback, since a later rebuild replaces
                // objs and destroys this group.
                GameObject group = objs[_i];
                string organizationImg = _list[_i].organizationImg;
                Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebFirmImg() + _list[_i].organizationImg, ResourcePool.GetBDFirmImg(), 120, 120, null, (_file, error) =>
                {
                    if (group != null)
                        group.transform.Find("icon").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + organizationImg, 120, 120);
                });
            }
            //机构名字
            objs[_i].transform.Find("icon/Text").GetComponent<Text>().text = _list[i].organizationName;
            // Role rows come from a separate pool type and are parented inside the group, so their
            // positions are relative to it.
            var roleList = Singleton<ObjectPool>.Instance.Add(ResType.TeacherDetailLimitList, _list[i].roleBasicList.Count);
            //身份列表
            for (int j = 0; j < roleList.Count; j++)
            {
                roleList[j].transform.SetParent(objs[i].transform, false);
                // Rows start 50 below the group's top and step by 100: role 0 sits at -50, role 1
                // at -150, role 2 at -250.
                roleList[j].transform.localPosition = new Vector2(0, -50 - j * 100);
                roleList[j].transform.Find("btn/on").gameObject.SetActive(_list[i].roleBasicList[j].open);
                roleList[j].transform.Find("btn/off").gameObject.SetActive(!_list[i].roleBasicList[j].open);
                // An Identity value outside these four cases leaves the row's label as the pooled
                // object had it.
                switch (_list[i].roleBasicList[j].identity)
                {
                    case Identity.admin:
                        roleList[j].transform.Find("Text").GetComponent<Text>().text = "超级管理员";
                        break;
                    case Identity.adminteacher:
                        roleList[j].transform.Find("Text").GetComponent<Text>().text = "机构管理员";
                        break;
                    case Identity.layoutteacher:
                        roleList[j].transform.Find("Text").GetComponent<Text>().text = "排课老师";
                        break;
                    case Identity.teacher:
                        roleList[j].transform.Find("Text").GetComponent<Text>().text = "授课老师"; 
                        break;
                }
                // The last row hides its Line child so no separator trails the group.
                if (j == roleList.Count - 1)
                {
                    roleList[j].transform.Find("Line").gameObject.SetActive(false);
                }
                int _j = j;

                // A Button and its listener are added only when the node has none yet, so a pooled
                // node that already carries a Button keeps its existing listener.
                if (!roleList[_j].transform.Find("btn/on").GetComponent<Button>())
                    roleList[_j].transform.Find("btn/on").gameObject.AddComponent<Button>().onClick.AddListener(() =>
                    {
                        // The visible "on" button asks for true.
                        GetComponent<TeacherDetailController>().OpenRole(_list[_i], _list[_i].roleBasicList[_j], true);
                    });
                if (!roleList[_j].transform.Find("btn/off").GetComponent<Button>())
                roleList[_j].transform.Find("btn/off").gameObject.AddComponent<Button>().onClick.AddListener(() =>
                {
                    GetComponent<TeacherDetailController>().OpenRole(_list[_i], _list[_i].roleBasicList[_j], false);
                });
            }

            // Group height is 150 plus 100 per role, so two roles give 350; y grows by the same
            // amount, so groups with 2 and 1 roles end at y = 600.
            objs[i].transform.GetComponent<RectTransform>().sizeDelta = new Vector2(672, 150 + roleList.Count*100);
            y += 150 + roleList.Count * 100;
        }
        // Content height is the fixed 650 plus the stacked groups, e.g. 650 + 600 = 1250 for the
        // case above; the width is copied from the model's list object.
        transform.Find("List/list").GetComponent<RectTransform>().sizeDelta = new Vector2(teacherDetailModel.list.GetComponent<RectTransform>().sizeDelta.x, 650+y); 
    }
    private void RowsLimitChange(List<TeacherDataInfoAndLimit.DataInfo.roleBasic> _list)
    {
        if (objs != null)
        {
            for(int i = 0; i < objs.Count;i++)
            {
                Destroy(objs[i]);
            }
        }
        // Same replace-and-rebuild as the organization list, but each role is a top-level row
        // placed 100 lower per index: 0, -100, -200.
        objs = Singleton<ObjectPool>.Instance.Add(ResType.TeacherDetailLimitList, _list.Count); 
 
        for (int i = 0; i < objs.Count; i++)
        {
            objs[i].transform.SetParent(teacherDetailModel.list.transform,false);
            objs[i].transform.localPosition= new Vector2(0, -i* 100);
            switch (_list[i].identity)
            {
                case Identity.admin:
                    objs[i].transform.Find("Text").GetComponent<Text>().text = "超级管理员";
                    break;
                case Identity.adminteacher:
                    objs[i].transform.Find("Text").GetComponent<Text>().text = "机构管理员";
                    break;
                case Identity.layoutteacher:
                    objs[i].transform.Find("Text").GetComponent<Text>().text = "排课老师";
                    break;
                case Identity.teacher:
                    objs[i].transform.Find("Text").GetComponent<Text>().text = "授课老师"; 
                    break;
            }
            if (i == objs.Count-1)
            {
                objs[i].transform.Find("Line").gameObject.SetActive(false);
            }
            int _i = i;
            print(i);
            if (!objs[i].transform.Find("btn/on").GetComponent<Button>())
                objs[i].transform.Find("btn/on").gameObject.AddComponent<Button>().onClick.AddListener(() =>
                {
                    // These rows have no organization of their own, so the model's limitFirm is
                    // sent; it is read when the button is clicked, not when the row is built.
                    GetComponent<TeacherDetailController>().OpenRole(teacherDetailModel.limitFirm, _list[_i], true);
                }); 
            if (!objs[i].transform.Find("btn/off").GetComponent<Button>())
                objs[i].transform.Find("btn/off").gameObject.AddComponent<Button>().onClick.AddListener(() =>
                {
                    GetComponent<TeacherDetailController>().OpenRole(teacherDetailModel.limitFirm, _list[_i], false);
                });
            // Exactly one of the on/off nodes is active, following the role's open flag.
            objs[i].transform.Find("btn/on").gameObject.SetActive(_list[i].open);
            objs[i].transform.Find("btn/off").gameObject.SetActive(!_list[i].open);
        }
        // Height is 650 plus 100 per role, e.g. three roles give 950.
        transform.Find("List/list").GetComponent<RectTransform>().sizeDelta = new Vector2(teacherDetailModel.list.GetComponent<RectTransform>().sizeDelta.x,650+_list.Count*100);
  
    }
    private void OnDestroy()
    {
        // Removes the handlers added in Awake so the model no longer calls into this destroyed
        // view.
        teacherDetailModel.userImgUrlChange -= UserImgUrlChange;
        teacherDetailModel.rowsFirmChange -= RowsFirmChange;
        teacherDetailModel.rowsLimitChange -= RowsLimitChange;
    }
}
