/*
 * Builds and recycles the on-screen rows of the refund list from ChargebackModel. rowsChange
 * triggers the resize, and each frame Update walks rows, takes a pooled object for each index near
 * the viewport and hides ones that moved away, keeping addGameList in step. Each row shows
 * organization, shop and student, with agree and reject buttons that confirm through a popup and
 * then call ChargebackController.ChargeBackReturn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using System;

public class ChargebackView : MonoBehaviour
{
    private ChargebackModel chargebackModel;


    private void Awake()
    {
        chargebackModel = GetComponent<ChargebackModel>();
        // Subscribed in Awake and removed in OnDestroy, so a destroyed view is not called when the
        // controller reassigns rows.
        chargebackModel.rowsChange += RowsChange;
    }

    /// <summary>
    /// 动态刷新高度
    /// </summary>
    /// <param name="_rows"></param>
    private void RowsChange(List<ChargebackData.ChargebackInfo> _rows)
    {
        // Each row takes 380 units, plus 60 in all for margins; 5 rows give a content height of 5
        // * 380 + 60 = 1960.
        chargebackModel.list.GetComponent<RectTransform>().sizeDelta = new Vector2(750, _rows.Count * 380 + 60);
    }

    /// <summary>
    /// 动态加载退款订单项
    /// </summary>
    /// <param name="_id"></param>
    private void ChargeBackAdd(int _id)
    {
        // The object comes from a pool and may still carry the previous row's sprites, texts and
        // name, so the sprites are cleared before new data is set.
        GameObject row = Singleton<ObjectPool>.Instance.Add(ResType.ChargebackList, 1)[0];
        chargebackModel.addGameList[_id] = row;
        row.transform.Find("icon").GetComponent<Image>().sprite = null;
        row.transform.Find("user").GetComponent<Image>().sprite = null;
        row.transform.SetParent(chargebackModel.list.transform, false);
        // Rows stack downward 380 units apart after a 20 unit top gap: index 2 sits at y = -2 *
        // 380 - 20 = -780.
        row.transform.localPosition = new Vector2(0, -_id * 380 - 20);
        row.transform.Find("icon/Text").GetComponent<Text>().text = DDOLSingleton<UserData>.Instance.GetFirm(chargebackModel.rows[_id].organizationId).organizationName;
        row.transform.Find("icon/Message").GetComponent<Text>().text = chargebackModel.rows[_id].shopName;
        // Uses the cached firm image when the file is already in the download folder; otherwise it
        // downloads it and loads the saved copy in the callback.
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + DDOLSingleton<UserData>.Instance.GetFirm(chargebackModel.rows[_id].organizationId).organizationImg))
        {
            row.transform.Find("icon").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + DDOLSingleton<UserData>.Instance.GetFirm(chargebackModel.rows[_id].organizationId).organizationImg, 120, 120);
        }
        else
        {
            string firmImg = DDOLSingleton<UserData>.Instance.GetFirm(chargebackModel.rows[_id].organizationId).organizationImg;
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebFirmImg() + DDOLSingleton<UserData>.Instance.GetFirm(chargebackModel.rows[_id].organizationId).organizationImg, ResourcePool.GetBDFirmImg(), 120, 120, null, (file, error) =>
            {
                // The pooled row may show another order by now, or the list may have been reloaded.
                if (row.name == _id.ToString() && _id < chargebackModel.rows.Count && DDOLSingleton<UserData>.Instance.GetFirm(chargebackModel.rows[_id].organizationId).organizationImg == firmImg)
                {
                    row.transform.Find("icon").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + firmImg, 120, 120);
                }
            });
        }
        row.transform.Find("user/Name").GetComponent<Text>().text = chargebackModel.rows[_id].studentBasic.remarkName + "(" + chargebackModel.rows[_id].studentBasic.userPhone + ")";
        row.transform.Find("user/Message").GetComponent<Text>().text ="性别："+chargebackModel.rows[_id].studentBasic.userSex+ " 年龄：" + chargebackModel.rows[_id].studentBasic.userAge +"岁";
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + chargebackModel.rows[_id].studentBasic.userHeadImg))
        {
            row.transform.Find("user").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + chargebackModel.rows[_id].studentBasic.userHeadImg, 120, 120);
        }
        else
        {
            string headImg = chargebackModel.rows[_id].studentBasic.userHeadImg;
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebUserHeadImg() + chargebackModel.rows[_id].studentBasic.userHeadImg, ResourcePool.GetBDUserImg(), 120, 120, null, (file, error) =>
            {
                if (row.name == _id.ToString() && _id < chargebackModel.rows.Count && chargebackModel.rows[_id].studentBasic.userHeadImg == headImg)
                {
                    row.transform.Find("user").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDUserImg()) + headImg, 120, 120);
                }
            });
        }
        // The name carries the row index; the download callbacks and the button listeners read it
        // back to find which entry the object shows now.
        row.name = _id.ToString();
        // Buttons are added only once per pooled object, so a reused object keeps its first
        // listener, which resolves the row through row.name.
        if (!row.transform.Find("falseBtn").GetComponent<Button>())
        {
            row.transform.Find("falseBtn").gameObject.AddComponent<Button>().onClick.AddListener(() =>
            {
                // The refund call is handed to the PopupChoose popup with the question text
                // instead of running on the press; false here rejects, and the trueBtn listener
                // passes true to agree.
                Action act = () =>
                {
                    GetComponent<ChargebackController>().ChargeBackReturn(chargebackModel.rows[int.Parse(row.name)],false);
                };
                Singleton<UIManager>.Instance.OpenUI(UIType.PopupChoose, "是否驳回此订单", act);
            });
        }
        if (!row.transform.Find("trueBtn").GetComponent<Button>())
        {
            row.transform.Find("trueBtn").gameObject.AddComponent<Button>().onClick.AddListener(() =>
            {
                Action act = () =>
                {
                    GetComponent<ChargebackController>().ChargeBackReturn(chargebackModel.rows[int.Parse(row.name)], true);
                };
                Singleton<UIManager>.Instance.OpenUI(UIType.PopupChoose, "是否同意退款", act);
            });
        }
    }


    private void OnDestroy()
    {
        chargebackModel.rowsChange -= RowsChange;
    }

    /// <summary>
    /// 动态控制显示和隐藏
    /// </summary>
    private void Update()
    {
        if (chargebackModel.rows == null) return;

        for (int i = 0; i < chargebackModel.rows.Count; i++)
        {
            // An index is shown while its offset from the scroll position lies between
            // -screenHeight and screenHeight / 2; e.g. with screenHeight 1200 and localPosition.y
            // 1000, index 1 gives 620 and index 6 gives -1280, both outside, so only indexes 2 to
            // 5 are built.
            if (chargebackModel.list.transform.localPosition.y - i * 380 > -Global.screenHeight && chargebackModel.list.transform.localPosition.y - i * 380 < Global.screenHeight / 2)
            {
                if (!chargebackModel.addGameList.ContainsKey(i))
                {
                    // The null entry marks the index as taken right away; ChargeBackAdd then
                    // stores the real object under the same key.
                    chargebackModel.addGameList.Add(i, null);
                    ChargeBackAdd(i);
                }
            }
            else
            {
                if (chargebackModel.addGameList.ContainsKey(i))
                {
                    // Leaving the window hides the object and frees the index, so scrolling back
                    // builds it again from current data.
                    chargebackModel.addGameList[i].SetActive(false);
                    chargebackModel.addGameList.Remove(i);
                }
            }
        }
    }
}
