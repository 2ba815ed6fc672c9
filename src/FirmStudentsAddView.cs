/*
 * Keeps the add-student panel's organization picture in step with FirmStudentsAddModel by handling
 * its image event between Awake and OnDestroy. A cached file in the local firm-image folder is
 * loaded straight away at 120 by 120. Otherwise the file is downloaded into that folder and loaded
 * from it when the download callback fires.
 */
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;
using AssemblyCSharp.Assets.MVC;

public class FirmStudentsAddView : MonoBehaviour {
    public FirmStudentsAddModel firmStudentsAddModel;

    private void Awake() {
        // Replaces any model assigned in the Inspector with the component on the same GameObject.
        firmStudentsAddModel = GetComponent<FirmStudentsAddModel>();
        firmStudentsAddModel.firmImgUrlChange += FirmImgUrlChange;
    }

    private void FirmImgUrlChange(string _url) {
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _url)) {
            firmStudentsAddModel.firmImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _url, 120, 120);
        }
        else {
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebFirmImg() + _url, ResourcePool.GetBDFirmImg(), 120, 120, null, (_file, error) => {
                if (firmStudentsAddModel.firmImg != null) {
                    firmStudentsAddModel.firmImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _url, 120, 120);
                }
            });
        }
    }

    private void OnDestroy() {
        firmStudentsAddModel.firmImgUrlChange -= FirmImgUrlChange;
    }
}
