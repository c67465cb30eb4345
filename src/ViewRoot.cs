/*
 * Builds a new copy of a panel prefab on every call, so each view keeps its copy and builds it
 * only once.
 */
using UnityEngine;

/// <summary>
/// 界面根节点：面板从 Resources/UI/<name> 创建，挂在名为 "UI" 的对象下
/// </summary>
public class ViewRoot
{
    public static GameObject GetPanel(string name)
    {
        GameObject panel = GameObject.Instantiate(Resources.Load<GameObject>("UI/" + name));
        panel.transform.SetParent(GameObject.Find("UI").transform);
        // Renaming drops Unity's "(Clone)" suffix, so that ViewShop can find "ViewJuneDay" by
        // name.
        panel.name = name;
        return panel;
    }
}
