/*
 * Builds a two-step role picker: first a list of the user's roles, then, when the chosen role has
 * several organizations, a list of those organizations. Picking an admin role, a
 * single-organization role or an organization writes thisIdentity and thisFirmId on the shared
 * UserData, sends "IdentityChange" to the Main UI and closes this UI. _thisRoles carries the
 * chosen role from the first step to the second. The view also redraws the head image and the role
 * label when IdentityModel raises its events.
 */
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.UI;

public class IdentityView : MonoBehaviour
{
    private IdentityModel identityModel;

    private List<GameObject> objs;
    private List<GameObject> firmObjs;
    UserInfo.RolesData _thisRoles;
    /// <summary>
    /// Gets the IdentityModel on the same object and hooks its two events; OnDestroy unhooks the
    /// same handlers.
    /// </summary>
    private void Awake()
    {
        identityModel = GetComponent<IdentityModel>();
        identityModel.userHeadChange += UserHeadChange;
        identityModel.identityChange+= IdentityChange;
    }

    private void Start()
    {
        AddIdentity();
    }

    private void AddIdentity()
    {
        // Takes one pooled button per role. The list is sized at 150 units per row plus 50, so
        // three roles give a 750 by 500 area.
        objs = Singleton<ObjectPool>.Instance.Add(ResType.IdentityUserBtn, DDOLSingleton<UserData>.Instance.user.roles.Count);
        identityModel.IdentityList.GetComponent<RectTransform>().sizeDelta = new Vector2(750, objs.Count * 150+50);

        for (int i = 0; i < objs.Count; i++)
        {
            objs[i].transform.SetParent(identityModel.IdentityList.transform,false);
            // Rows stack downward from the parent's origin, with row i at y = -150 * i.
            objs[i].transform.localPosition = new Vector2(0, -i * 150);

            // Shows the "type" marker on the row whose role matches the identity currently held in
            // UserData.
            if (DDOLSingleton<UserData>.Instance.user.roles[i].identity == DDOLSingleton<UserData>.Instance.thisIdentity)
            {
                objs[i].transform.Find("type").gameObject.SetActive(true);
            }

            objs[i].transform.Find("Text").GetComponent<Text>().text = DDOLSingleton<UserData>.Instance.user.roles[i].roleName;

            // Picks the icon by identity: admin, adminteacher, layoutteacher and teacher use
            // iconImgs 0 to 3, so a teacher row needs at least four entries in iconImgs.
            switch (DDOLSingleton<UserData>.Instance.user.roles[i].identity)
            {
                case Identity.admin:
                    objs[i].transform.Find("Image/Image").GetComponent<Image>().sprite = identityModel.iconImgs[0];
                    break;
                case Identity.adminteacher:
                    objs[i].transform.Find("Image/Image").GetComponent<Image>().sprite = identityModel.iconImgs[1];
                    break;
                case Identity.layoutteacher:
                    objs[i].transform.Find("Image/Image").GetComponent<Image>().sprite = identityModel.iconImgs[2];
                    break;
                case Identity.teacher:
                    objs[i].transform.Find("Image/Image").GetComponent<Image>().sprite = identityModel.iconImgs[3];
                    break;
                default:
                    break;
            }

            // Copies i so each click handler keeps its own row index, not the shared loop
            // variable's final value.
            int index = i;
            // Adds a Button and this listener only when the object has no Button, so an object
            // that already has one keeps its existing listener and gets no new one.
            if (objs[i].GetComponent<Button>() == null)
            {
                objs[i].gameObject.AddComponent<Button>().onClick.AddListener(() =>
                {
                    // The header switches to the step-two text before the branch below decides
                    // whether that step is actually shown.
                    transform.Find("Text").GetComponent<Text>().text = "2.选择机构";
                    _thisRoles = DDOLSingleton<UserData>.Instance.user.roles[index];
                    //管理员判断
                    if (_thisRoles.identity == Identity.admin)
                    {
                        // An admin role skips the organization step and takes the first
                        // organization id, so its organizationIdList must not be empty.
                        DDOLSingleton<UserData>.Instance.thisIdentity = _thisRoles.identity;
                        DDOLSingleton<UserData>.Instance.thisFirmId = _thisRoles.organizationIdList[0];
                        Singleton<BaseEvent<UIType>>.Instance.SendEvent(UIType.Main, "IdentityChange");
                        Singleton<UIManager>.Instance.CloseUI(UIType.Identity);
                        return;
                    }

                    // Only a role with more than one organization opens the second step. A role
                    // with one organization commits at once, and an empty list would throw at
                    // index 0 in the else branch.
                    if (DDOLSingleton<UserData>.Instance.user.roles[index].organizationIdList.Count > 1)
                    {
                        AddFirm(DDOLSingleton<UserData>.Instance.user.roles[index].organizationIdList);
                        // Animates Identitys to local x -1125 and firms to -375 over 0.5 seconds,
                        // moving from the role list to the organization list.
                        transform.Find("Identitys").DOLocalMoveX(-1125, 0.5f);
                        transform.Find("firms").DOLocalMoveX(-375, 0.5f);
                    }
                    else
                    {
                        DDOLSingleton<UserData>.Instance.thisIdentity = _thisRoles.identity;
                        DDOLSingleton<UserData>.Instance.thisFirmId = _thisRoles.organizationIdList[0];
                        Singleton<BaseEvent<UIType>>.Instance.SendEvent(UIType.Main, "IdentityChange");
                        Singleton<UIManager>.Instance.CloseUI(UIType.Identity);
                    }
                   

                });

            }
        }
    }

    private void AddFirm(List<int> firmIds)
    {
        // Destroys the rows from any earlier pick before pooling new ones, so choosing another
        // role rebuilds the organization list.
        ClearFirmObjs();
        firmObjs = Singleton<ObjectPool>.Instance.Add(ResType.IdentityUserBtn, firmIds.Count);
        identityModel.FirmList.GetComponent<RectTransform>().sizeDelta = new Vector2(750, firmObjs.Count * 150+50);

        for (int i = 0; i < firmObjs.Count; i++)
        {
            firmObjs[i].transform.SetParent(identityModel.FirmList.transform,false);
            firmObjs[i].transform.localPosition = new Vector2(0, -i * 150);

            // Marks the organization currently held in UserData, labels it "当前机构" and moves that
            // label to x -108.
            if (firmIds[i] == DDOLSingleton<UserData>.Instance.thisFirmId)
            {
                firmObjs[i].transform.Find("type").gameObject.SetActive(true);
                firmObjs[i].transform.Find("type/Image/Text").GetComponent<Text>().text = "当前机构";
                firmObjs[i].transform.Find("type/Image").transform.localPosition = new Vector2(-108, 0);
            }

            FirmData.FirmInfo _data = DDOLSingleton<UserData>.Instance.GetFirm(firmIds[i]);

            firmObjs[i].transform.Find("Text").GetComponent<Text>().text = _data.organizationName;

            int index = i;
            // Uses the locally cached image file if it exists. Otherwise it downloads the image,
            // and the callback loads it from the same local path, skipping the update if the Image
            // component is gone.
            if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _data.organizationImg))
            {
                firmObjs[index].transform.Find("Image/Image").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _data.organizationImg, 120, 120);
            }
            else
            {
                Singleton<BaseImage>.Instance.WebImage($"{ResourcePool.GetWebFirmImg()}{_data.organizationImg}", ResourcePool.GetBDFirmImg(), 120, 120, null, (string _file, string error) =>
                 {
                     if (firmObjs[index].transform.Find("Image/Image").GetComponent<Image>()!=null)
                     {
                         firmObjs[index].transform.Find("Image/Image").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _data.organizationImg, 120, 120);
                     }                     
                 });
            }

            if (firmObjs[i].GetComponent<Button>() == null)
            {
                firmObjs[i].gameObject.AddComponent<Button>().onClick.AddListener(() =>
                {
                    DDOLSingleton<UserData>.Instance.thisIdentity = _thisRoles.identity;
                    // index is the row number in firmIds, which is the chosen role's
                    // organizationIdList, so it selects the matching organization id.
                    DDOLSingleton<UserData>.Instance.thisFirmId = _thisRoles.organizationIdList[index];
                    Singleton<BaseEvent<UIType>>.Instance.SendEvent(UIType.Main, "IdentityChange");
                    Singleton<UIManager>.Instance.CloseUI(UIType.Identity);
                });
            }
        }
    }

    private void ClearFirmObjs()
    {
        if (firmObjs!=null)
        {
            for (int i = 0; i < firmObjs.Count; i++)
            {
                // Destroys each previous row; the list itself is replaced by the next Add call in
                // AddFirm.
                Destroy(firmObjs[i]);
            }
        }        
    }

    private void UserHeadChange(string _url)
    {
        // Same cache-or-download pattern as the organization images, here using the user head
        // image directories.
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url))
        {
            identityModel.userImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url,120,120);
        }
        else
        {
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + _url, ResourcePool.GetBDUserImg(), 120, 120, null, (string _file, string error) =>
            {
                if (identityModel.userImg!=null)
                {
                    identityModel.userImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + _url, 120, 120);
                }
            });
        }
    }
    /// <summary>
    /// Sets the role label text; a value other than the four listed leaves the text unchanged.
    /// </summary>
    private void IdentityChange(Identity _type)
    {
        switch (_type)
        {
            case Identity.admin:
                identityModel.typeText.text = "超级";
                break;
            case Identity.adminteacher:
                identityModel.typeText.text = "管理";
                break;
            case Identity.layoutteacher:
                identityModel.typeText.text = "排课";
                break;
            case Identity.teacher:
                identityModel.typeText.text = "老师";
                break;
        }
    }
    private void OnDestroy()
    {
        // Unhooks the handlers added in Awake so the model no longer calls into this destroyed
        // view.
        identityModel.userHeadChange -= UserHeadChange;
        identityModel.identityChange -= IdentityChange;
    }
}
