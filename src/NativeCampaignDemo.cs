/*
 * Shows and hides a native campaign at one named location, placing it in the rect of a scene
 * object found in Start and using the main camera.
 */
using UnityEngine;
using TabTale.Plugins.PSDK;

public class NativeCampaignDemo : MonoBehaviour {
    private RectTransform _nativeCampaignRt;
    public string locationName = "coverPage";
    void Start() {
        // Throws at startup if no object named NativeCampaignImage exists, because GameObject.Find
        // then returns null.
        _nativeCampaignRt = GameObject.Find("NativeCampaignImage").GetComponent<RectTransform>();
    }

    public void OnClickShow() {
        PSDKMgr.Instance.GetNativeCampaign().ShowLocation(locationName, _nativeCampaignRt, Camera.main);
    }

    public void OnClickHide() {
        PSDKMgr.Instance.GetNativeCampaign().HideLocation(locationName);
    }
}
