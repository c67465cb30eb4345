using UnityEngine;

/// <summary>
/// 3D环境: the sky, the menu scene with its performing hero, the map backdrop and the run's
/// themes (Resources/Scene/Environment). GameMain creates it at start.
/// </summary>
public class Environment : MonoBehaviour
{
    private static Environment instance;

    public static Environment Instance
    {
        get
        {
            return instance;
        }
    }

    private GameObject sky;
    private GameObject menu;
    private GameObject map;
    private GameObject game;
    private RoleAni role;

    void Awake()
    {
        instance = this;
        GameObject scene = Instantiate(Resources.Load<GameObject>("Scene/Environment"));
        scene.transform.SetParent(transform);
        sky = scene.transform.Find("sky").gameObject;
        menu = scene.transform.Find("menu").gameObject;
        map = scene.transform.Find("map").gameObject;
        game = scene.transform.Find("game").gameObject;
        role = menu.transform.Find("role").GetComponent<RoleAni>();
    }

    /// <summary>
    /// Only one of menu, map and game shows at a time.
    /// </summary>
    private void Show(GameObject obj)
    {
        menu.SetActive(obj == menu);
        map.SetActive(obj == map);
        game.SetActive(obj == game);
    }

    /// <summary>
    /// 菜单场景: the hero walks in and performs.
    /// </summary>
    public void ShowDefault()
    {
        sky.SetActive(true);
        Show(menu);
        role.PlayMain();
    }

    public void SwichToMenu()
    {
        ShowDefault();
    }

    public void FadeToMap()
    {
        role.Stop();
        Show(map);
    }

    public void SkyHide()
    {
        sky.SetActive(false);
        Show(map);
    }

    /// <summary>
    /// 游戏场景: theme i (0-based) under "game".
    /// </summary>
    public void BuildEnvironment(int i)
    {
        role.Stop();
        sky.SetActive(true);
        Show(game);
        for (int j = 0; j < game.transform.childCount; j++)
        {
            game.transform.GetChild(j).gameObject.SetActive(j == i);
        }
    }
}
