/*
 * Mirrors Player's coin, diamond and stamina in the top bar. Open builds the bar once and
 * refreshes it, Close only hides a bar that already exists, and UpdateValue redraws it whenever
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 顶栏：金币、钻石、体力。Player 数值变化时调用 UpdateValue 刷新
/// </summary>
public class ViewTitle
{
    static GameObject panel;
    static Text coin;
    static Text diamond;
    static Text phy;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewTitle");
        coin = panel.transform.Find("coin/value").GetComponent<Text>();
        diamond = panel.transform.Find("diamond/value").GetComponent<Text>();
        phy = panel.transform.Find("phy/value").GetComponent<Text>();
    }

    public static void Open()
    {
        if (panel == null)
        {
            Init();
        }
        panel.SetActive(true);
        UpdateValue();
    }

    /// <summary>
    /// Calling Close before any Open does nothing, since panel is still null.
    /// </summary>
    public static void Close()
    {
        if (panel != null)
        {
            panel.SetActive(false);
        }
    }

    public static void UpdateValue()
    {
        // 数据层随时会调用，界面未创建时不处理
        if (panel == null)
        {
            return;
        }
        coin.text = Player.Coin.ToString();
        diamond.text = Player.Diamond.ToString();
        // Stamina shows as current over maximum, for example "30/120".
        phy.text = Player.Phy + "/" + Player.MaxPhy;
    }
}
