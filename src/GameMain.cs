using UnityEngine;

/// <summary>
/// What the first scene held: the camera, the platform and runner objects, the UI root and the
/// environment; then the loading screen.
/// </summary>
public class GameMain : MonoBehaviour
{
    void Awake()
    {
        // GameCamera moves its own object and shakes the camera below it (Shake zeroes the
        // camera's localPosition), so the camera is a child of the follow rig.
        GameObject rig = new GameObject("GameCamera");
        GameObject cam = new GameObject("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.SetParent(rig.transform);
        // Speed lines show only while sprinting (GameCamera.ShowSpeedLine).
        GameObject speedLines = new GameObject("Cam_Speed");
        speedLines.transform.SetParent(rig.transform);
        speedLines.SetActive(false);
        rig.AddComponent<GameCamera>();

        GameObject tallaRen = new GameObject("TallaRen");
        tallaRen.AddComponent<Loom>();
        tallaRen.AddComponent<CoroutineRunner>();
        tallaRen.AddComponent<TallaRenMgr>();

        new GameObject("UI");
        new GameObject("Environment").AddComponent<Environment>();

        ViewLoad.Open();
    }
}
