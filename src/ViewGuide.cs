/*
 * Shows the beginner hint only while the normal levels have no stars. The panel is moved under
 * ViewHome once, so it shows and hides with the home screen.
 */
using UnityEngine;

/// <summary>
/// 新手引导：还没拿到过星星时，在首页提示进入闯关模式。挂在首页下，随首页显示隐藏
/// </summary>
public class ViewGuide
{
    static GameObject panel;

    public static void CheckViewGuide()
    {
        if (panel == null)
        {
            panel = ViewRoot.GetPanel("ViewGuide");
            panel.transform.SetParent(GameObject.Find("UI").transform.Find("ViewHome"));
        }
        panel.SetActive(DataLevelNormal.Instance.Star == 0);
    }
}
