using UnityEngine;

/// <summary>
/// What the first scene held: the camera, the platform and runner objects, the UI root and the
/// environment; then the loading screen.
/// </summary>
public class GameMain : MonoBehaviour
{
    void Awake()
    {
        GameObject cam = new GameObject("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        new GameObject("Cam_Speed").transform.SetParent(cam.transform);
        cam.AddComponent<GameCamera>();

        GameObject tallaRen = new GameObject("TallaRen");
        tallaRen.AddComponent<Loom>();
        tallaRen.AddComponent<CoroutineRunner>();
        tallaRen.AddComponent<TallaRenMgr>();

        new GameObject("UI");
        new GameObject("Environment").AddComponent<Environment>();

        ViewLoad.Open();
    }
}
