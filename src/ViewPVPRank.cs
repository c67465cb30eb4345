/*
 * Shows the PVP leaderboard. The first Open builds the panel and requests the top 100 entries.
 * When DataRank hands them to RefreshList, a coroutine clones a template row for each entry, one
 * per frame, and then fills in the local player's row. Because the request is made in Init, the
 * list is fetched and built only on the first Open, and later opens just reactivate the panel.
 * Closing returns to the ready screen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ViewPVPRank
{
    static GameObject panel;

    static Transform list_panel;
    static string nickName;

    static Transform list_content;
    static Transform list_item_0;
    static int list_len = 10;

    static PVPRanker[] _ranklist;

    public static void Open()
    {
        if (panel == null)
            Init();

        panel.SetActive(true);
    }

    /// <summary>
    /// Builds rows from _ranklist, so it must run after RefreshList has stored it.
    /// </summary>
    static IEnumerator initRankList()
    {
        list_content = list_panel.Find("scroll/viewPort/content");
        list_item_0 = list_content.Find("item");
        // Detaches the template so it is not among the list children; it is destroyed once cloning
        // is done.
        list_item_0.transform.SetParent(null);

        // i is 1-based so it doubles as the displayed rank; null entries are skipped but still use
        // up their rank, so the fifth entry shows 5 even if the fourth was empty.
        for (int i = 1; i <= _ranklist.Length; i++)
        {
            // Creating one row per frame spreads the instantiation cost over several frames.
            yield return 1;
            if(_ranklist[i-1] == null)
                continue;
            GameObject list_item = GameObject.Instantiate(list_item_0.gameObject);
            list_item.transform.SetParent(list_content);
            list_item.transform.SetSiblingIndex(i);
            list_item.GetComponent<RectTransform>().localScale = Vector3.one;
            list_item.GetComponent<RectTransform>().localPosition = Vector3.zero;

            list_item.name = "item_" + i;
            list_item.transform.Find("name").GetComponent<Text>().text = _ranklist[i - 1].nickname;
            list_item.transform.Find("win_loss_draw").GetComponent<Text>().text = _ranklist[i - 1].score_a
                + "/" + _ranklist[i - 1].score_b + "/" + _ranklist[i - 1].score_c;
            list_item.transform.Find("score").GetComponent<Text>().text = _ranklist[i - 1].value + "";
            // The top three rows get badge images; every other row gets a numeric label.
            if(i == 1)
                list_item.transform.Find("rank/rank_one").gameObject.SetActive(true);
            else if (i == 2)
                list_item.transform.Find("rank/rank_two").gameObject.SetActive(true);
            else if (i == 3)
                list_item.transform.Find("rank/rank_three").gameObject.SetActive(true);
            else
            {
                list_item.transform.Find("rank/rank").gameObject.SetActive(true);
                list_item.transform.Find("rank/rank").GetComponent<Text>().text = i + "";
            }
        }
        list_item_0.gameObject.SetActive(false);
        Object.Destroy(list_item_0.gameObject);

        RefreshMe();
    }

    static void RefreshMe()
    {
        Transform trans = list_panel.Find("me");
        // With no local entry, the me row is left as it is.
        PVPRanker me = DataRank.pvpRankerMe;
        if (me == null)
            return;
        trans.Find("name").GetComponent<Text>().text = me.nickname;
        trans.Find("win_loss_draw").GetComponent<Text>().text = me.score_a
                + "/" + me.score_b + "/" + me.score_c + "";
        trans.Find("score").GetComponent<Text>().text = me.value + "";
        switch (me.rank)
        {
            case 1:
                trans.Find("rank/rank_one").gameObject.SetActive(true);
                break;
            case 2:
                trans.Find("rank/rank_two").gameObject.SetActive(true);
                break;
            case 3:
                trans.Find("rank/rank_three").gameObject.SetActive(true);
                break;
            default:
                trans.Find("rank/rank").gameObject.SetActive(true);
                // Ranks beyond the 100 requested entries show as 100+, so rank 150 reads 100+.
                if(me.rank > 100)
                    trans.Find("rank/rank").GetComponent<Text>().text = "100+";
                else
                    trans.Find("rank/rank").GetComponent<Text>().text = me.rank + "";
                break;
        }
    }

    static void RefreshList(PVPRanker[] ranklist)
    {
        // Called by DataRank with the fetched list; it stores the list for the coroutine that
        // builds the rows.
        _ranklist = ranklist;
        CoroutineRunner.StartCoroutineRunner(initRankList());
    }

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewPVPRank");
        list_panel = panel.transform.Find("panel");

        Button btn_close = panel.transform.Find("btn_close").GetComponent<Button>();
        btn_close.onClick.AddListener(Close);

        // Asks for 100 entries, with RefreshList as the callback.
        DataRank.GetPVPRankList(RefreshList, 100);
    }

    static void Close()
    {
        panel.SetActive(false);
        // Reopens the ready screen with its last type.
        ViewReady.Open(ViewReady.curType);
    }
}
