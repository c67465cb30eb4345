/*
 * Keeps scaleRatex and a tip that ShowSuccessTip fills by type and pops with DOTween: the tip
 * grows from 0 to full size in 0.2 s, stays, then shrinks in 0.2 s and hides. Until Init runs,
 * scaleRatex stays 1.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 全局小部件：成功提示；scaleRatex 是屏幕宽高比相对 720x1280 的横向缩放
/// </summary>
public class ViewWidget
{
    public enum TipType
    {
        Power,
    }

    public static float scaleRatex = 1;

    static GameObject panel;
    static GameObject tip;
    static Text tipLabel;

    public static void Init()
    {
        // A 1080x1920 screen gives 0.5625 / 0.5625 = 1. A wider 1080x1800 screen gives 0.6 /
        // 0.5625 ≈ 1.07.
        scaleRatex = (Screen.width / (float)Screen.height) / (720f / 1280f);
        panel = ViewRoot.GetPanel("ViewWidget");
        tip = panel.transform.Find("tip").gameObject;
        tipLabel = tip.transform.Find("text").GetComponent<Text>();
    }

    /// <summary>
    /// 弹出提示，停留1秒后收起
    /// </summary>
    public static void ShowSuccessTip(TipType type, int value)
    {
        if (panel == null)
        {
            Init();
        }
        switch (type)
        {
            case TipType.Power:
                tipLabel.text = "升级成功！战力+" + value;
                break;
        }
        Transform t = tip.transform;
        // Killing the tweens on t first makes a new tip restart the pop. Without it, a pending
        // shrink from the previous tip could hide the new one.
        t.DOKill();
        tip.SetActive(true);
        t.localScale = Vector3.zero;
        t.DOScale(Vector3.one, 0.2f).OnComplete(() =>
            {
                t.DOScale(Vector3.zero, 0.2f).SetDelay(1f).OnComplete(() => tip.SetActive(false));
            });
    }
}
