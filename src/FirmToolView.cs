/*
 * Builds one clickable row per organization whenever FirmToolModel.rows is assigned. Row objects
 * come from the object pool, are parented under the model's List container and are spaced 150
 * units apart. Each row gets the organization name, the picture and a click handler that opens the
 * detail panel with that organization's id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AssemblyCSharp.Assets.Tool;
using AssemblyCSharp.Assets.MVC;
using AssemblyCSharp.Assets.Tool.DownLoad;

public class FirmToolView : MonoBehaviour {
    private FirmToolModel firmToolModel;

    private List<GameObject> objs;

    private void Awake() {
        firmToolModel = GetComponent<FirmToolModel>();
        firmToolModel.rowsChange += RowsChange;
    }

    private void RowsChange(List<FirmData.FirmInfo> _rows) {
        // The loop runs over the pooled objects but indexes _rows, so it expects the pool to
        // return exactly _rows.Count objects.
        objs = Singleton<ObjectPool>.Instance.Add(ResType.FirmToolList, _rows.Count);
        // Content height is 150 per row plus 50: for 3 rows it is 500, and the rows sit at y =
        // -30, -180 and -330.
        firmToolModel.List.GetComponent<RectTransform>().sizeDelta = new Vector2(750, _rows.Count * 150 + 50);

        for (int i = 0; i < objs.Count; i++) {
            objs[i].transform.SetParent(firmToolModel.List.transform, false);
            objs[i].transform.localPosition = new Vector2(0, -i * 150 - 30);
            objs[i].transform.Find("icon/Text").GetComponent<Text>().text = _rows[i].organizationName;

            // A per-iteration copy of i, so that the download callback and the click handler each
            // keep their own row index instead of the loop's final value.
            int _index = i;
            if (SystemIO.IsExistsFile(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _rows[_index].organizationImg)) {
                objs[i].transform.Find("icon").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _rows[_index].organizationImg, 120, 120);
            }
            else {
                Singleton<BaseImage>.Instance.WebImage(ResourcePool.GetWebFirmImg() + _rows[_index].organizationImg, ResourcePool.GetBDFirmImg(), 120, 120, null, (_file, error) => {
                    if (objs[_index].transform.Find("icon").GetComponent<Image>() != null) {
                        objs[_index].transform.Find("icon").GetComponent<Image>().sprite = Singleton<BaseImage>.Instance.Image(ResourcePool.GetDownLoadFileDirectory(ResourcePool.GetBDFirmImg()) + _rows[_index].organizationImg, 120, 120);
                    }
                });
            }

            // Pooled rows may already carry a Button from an earlier fill, so its earlier listener
            // is replaced with this row's.
            if (!objs[i].GetComponent<Button>()) {
                objs[i].AddComponent<Button>();
            }
            objs[i].GetComponent<Button>().onClick.RemoveAllListeners();
            objs[i].GetComponent<Button>().onClick.AddListener(delegate () {
                // The id is passed as the open parameter that FirmDetailController.SetUI parses.
                Singleton<UIManager>.Instance.OpenUI(UIType.Firm_FirmDetail, _rows[_index].organizationId);
            });
        }
    }

    private void OnDestroy() {
        firmToolModel.rowsChange -= RowsChange;
    }
}
