/*
 * Loads the organization picture whenever FirmDetailModel's image address changes, subscribing in
 * Awake and unsubscribing in OnDestroy. A file already in the local firm-image download folder is
 * used directly. Otherwise the file is downloaded into that folder and read from there once the
 * download callback runs.
 */
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.Tool.DownLoad;

public class FirmDetailView : MonoBehaviour {
    private FirmDetailModel firmDetailModel;

    private void Awake() {
        firmDetailModel = GetComponent<FirmDetailModel>();
        firmDetailModel.firmImgUrlChange += FirmImgUrlChange;
    }

    private void FirmImgUrlChange(string _url) {
        if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _url)) {
            firmDetailModel.firmImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _url, 120, 120);
        }
        else {
            // The callback ignores its error argument and reads the local path again, skipping the
            // assignment if the Image reference is gone by then.
            Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebFirmImg() + _url, ResourcePool.GetBDFirmImg(), 120, 120, null, (_file, error) => {
                if (firmDetailModel.firmImg != null) {
                    firmDetailModel.firmImg.sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _url, 120, 120);
                }
            });
        }
    }

    private void OnDestroy() {
        firmDetailModel.firmImgUrlChange -= FirmImgUrlChange;
    }
}
