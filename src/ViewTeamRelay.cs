/*
 * Lists the heroes of TeamRelay.team in order, joined by arrows. It keeps the callback passed to
 * Open until the start button hides the panel and runs it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 困难模式接力队伍：按出场顺序显示队伍，开始后执行回调
/// </summary>
public class ViewTeamRelay
{
    static GameObject panel;
    static Text team;
    static UnityAction callback;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewTeamRelay");
        team = panel.transform.Find("team").GetComponent<Text>();
        panel.transform.Find("btn_start").GetComponent<Button>().onClick.AddListener(ClickStart);
    }

    public static void Open(UnityAction cb)
    {
        if (panel == null)
        {
            Init();
        }
        panel.SetActive(true);
        // Each Open replaces the stored callback. With null, start only hides the panel.
        callback = cb;
        List<string> names = new List<string>();
        foreach (int id in TeamRelay.team)
        {
            names.Add(DataHero.GetHero(id).name);
        }
        // Two heroes give "name1 → name2"; an empty team gives an empty line.
        team.text = string.Join(" → ", names.ToArray());
    }

    static void ClickStart()
    {
        panel.SetActive(false);
        if (callback != null)
        {
            callback();
        }
    }
}
