using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Pops up the three tasks for the current level and pauses the game by setting Time.timeScale to
/// 0. Its tweens use SetUpdate(true) so they still run while the game is paused. Close restores the
/// time scale and invokes the callback stored by Open. SimpleClose only hides the panel, leaving
/// the time scale and the callback alone. A gift-pack buy button is shown only in game when
/// NetTimeUtil.isBlack is set.
/// </summary>
public class ViewLevelTask
{
    static GameObject panel;
    static Transform content;
    static Text title;
    static RectTransform continueLabel;

    static GameObject btn_buy;
    static GameObject price;

    static GameObject[] task = new GameObject[3];

    static UnityEngine.Events.UnityAction callBack = null;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewLevelTask");
        content = panel.transform.Find("content");
        title = content.Find("title/label").GetComponent<Text>();
        Button bgBtn = panel.transform.Find("bg").GetComponent<Button>();
        bgBtn.onClick.AddListener(Close);

        for (int i = 0; i < 3; i++)
        {
            task[i] = content.Find("panel/task_" + i).gameObject;
        }

        continueLabel = content.Find("continue").GetComponent<RectTransform>();

        btn_buy = content.Find("buy").gameObject;
        btn_buy.GetComponent<Button>().onClick.AddListener(BuyPack);
        price= content.Find("price").gameObject;
    }

    static void BuyPack()
    {
        // Close is passed as the shop callback.
        DataShop.Buy("DDXZ.And.V1.GiftPack3", 0, Close);
         
    }

    public static void Open(bool isInGame=true, UnityEngine.Events.UnityAction call=null)
    {
        if (panel == null)
        {
            Init();
        }

        panel.SetActive(true);

        content.localPosition = new Vector3(0, 900, 0);
        // Needs SetUpdate(true) because the time scale is set to 0 below, which would otherwise
        // freeze the slide.
        content.DOLocalMoveY(0, 0.3f).SetUpdate(true);

        Level data = DataLevel.Current.GetLevel(GameAttribute.CurLevelID);

        title.text = ("第"+data.fileID+"关关卡任务");
        // Mode 2 shows all three goals as hit counts. Other modes show task 0 as clearing the
        // level, so goal[0] goes unused there.
        if (data.gameMode == 2)
        {
            task[0].transform.Find("goal").GetComponent<Text>().text = "撞击" +data.goal[0]+ "个"; 
            task[1].transform.Find("goal").GetComponent<Text>().text = "撞击" + data.goal[1] + "个";
            task[2].transform.Find("goal").GetComponent<Text>().text = "撞击" + data.goal[2] + "个";
        }
        else
        {
            task[0].transform.Find("goal").GetComponent<Text>().text = "闯关成功" ;
            task[1].transform.Find("goal").GetComponent<Text>().text = "获得" + data.goal[1] + "积分";
            task[2].transform.Find("goal").GetComponent<Text>().text = "消灭怪物" + data.goal[2]+ "个";
        }

        task[0].transform.Find("reward").GetComponent<Text>().text = "x" + data.reward[0];
        task[1].transform.Find("reward").GetComponent<Text>().text = "x" + data.reward[1];
        task[2].transform.Find("reward").GetComponent<Text>().text = "x" + data.reward[2];

        // The game stays paused until Close sets the time scale back to 1.
        Time.timeScale = 0;

        // Outside the game the buy button and price are always hidden, and the continue label sits
        // at -220. In game with isBlack set, the label moves down to -590 and dims to 30% alpha.
        if (!isInGame)
        {
            continueLabel.anchoredPosition = new Vector2(0,-220);
            continueLabel.GetComponent<Text>().color = Color.white;
            btn_buy.SetActive(false);
            price.SetActive(false);
        }
        else if (NetTimeUtil.isBlack)
        {
            continueLabel.anchoredPosition = new Vector2(0, -590);
            continueLabel.GetComponent<Text>().color= new Color(1,1,1,0.3f);
            btn_buy.SetActive(true);
            // Existing tweens are killed before the looping punch starts again, so repeated opens
            // do not stack loops.
            btn_buy.transform.DOKill();
            btn_buy.transform.DOPunchScale(new Vector3(0.1f,0.1f,0f),0.35f,2,1).SetLoops(-1).SetUpdate(true);
            price.SetActive(true);
        }
        else
        {
            continueLabel.anchoredPosition = new Vector2(0, -220);
            continueLabel.GetComponent<Text>().color = Color.white;
            btn_buy.SetActive(false);
            price.SetActive(false);
        }

        // The callback is replaced on every Open, so one left from an earlier call never fires.
        if(call!=null)
        {
            callBack = call;
        }
        else
        {
            callBack = null;
        }
    }
    public static void SimpleClose()
    {
        panel.SetActive(false);
    }

    static void Close()
    {
        Time.timeScale = 1;
        panel.SetActive(false);

        if (callBack != null)
        {
            callBack();//暂停后回调
        }
    }
}
