/*
 * Event task panel that slides in from above, fills three fixed item slots from DataJuneDay, and
 * lets the player claim finished rewards or open the shop for unfinished ones. Each slot's button
 * is renamed with its task id so the shared Click handler can recover which task was pressed.
 * Closing slides the panel out and returns to the home view.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ViewJuneDay:MonoBehaviour
{

    private static GameObject panel;
    /// <summary>
    /// The three slots are found in Init as list/item_0 to item_2, and ShowType fills them in the
    /// dictionary's enumeration order.
    /// </summary>
    private static  Transform[] itemList = new Transform[3];

    private static RectTransform content;
    private static RectTransform btn_close;

    private static Text timeLabel;
    private static Text contentLabel;

    private static string[] contentStr = new string[]
    {
        "活动期间完成关卡模式和幸运抽奖等玩法，可以得到勇者徽章等好礼",
        "桃花、田野、油菜花，放纵你的双腿来一场说跑就跑的旅行；活动期间内累计奔跑可获得精美钻石礼包",
        "畅买大酬宾，你消费，我买单。活动期间内消耗指定钻石可以获得金币大礼包"
    };


    private static void Init()
    {
        panel = ViewRoot.GetPanel("ViewJuneDay");
        content  = panel.transform.Find("content").GetComponent<RectTransform>();
        btn_close = panel.transform.Find("btn_close").GetComponent<RectTransform>();
        btn_close.GetComponent<Button>().onClick.AddListener(Close);

        timeLabel = content.Find("des/time").GetComponent<Text>();
        contentLabel = content.Find("des/content").GetComponent<Text>();


        for (int i = 0; i < itemList.Length; i++)
        {
            itemList[i] = content.Find("list/item_" + i);
        }
        
    }

    public static void Open()
    {
        if (panel == null)
        {
            Init();
        }
        panel.SetActive(true);
        // The content starts at y 1280 and the close button at y -70, then both slide into place
        // over 0.3 s; Close reverses these positions.
        content.anchoredPosition = new Vector3(0,1280,0);
        content.DOAnchorPosY(0,0.3f);
        btn_close.anchoredPosition = new Vector3(0,-70,0);
        btn_close.DOAnchorPosY(90,0.3f);
        ShowType();
    }

    static void ShowType()
    {
        int i = 0;
        foreach (var pair in DataJuneDay.JuneDayDic)
        {
            var item = pair.Value;
            var item_tran = itemList[i];
            var btn = item_tran.GetComponentInChildren<Button>();
            btn.name = "item_" + item.id;
            item_tran.name = "item_" + item.id;
            var pack = item.packReward;
            // Each reward string has the form "icon-count", so "3-50" gives icon 3 and x50; only
            // the first two entries are read.
            var icon0 = int.Parse(pack[0].Split('-')[0]);
            var num0 = int.Parse(pack[0].Split('-')[1]);
            var icon1 = int.Parse(pack[1].Split('-')[0]);
            var num1 = int.Parse(pack[1].Split('-')[1]);
            
            item_tran.transform.Find("value").GetComponent<Text>().text = item.name +":"+ item.curProgress + "/" + item.neededCount;
            item_tran.transform.Find("icon_0").GetComponent<Image>().sprite = GameRes.GetIcon(icon0);
            item_tran.transform.Find("icon_1").GetComponent<Image>().sprite = GameRes.GetIcon(icon1);
            item_tran.transform.Find("num_0").GetComponent<Text>().text = "x" + num0;
            item_tran.transform.Find("num_1").GetComponent<Text>().text = "x" + num1;
            // Listeners are cleared before each redraw so repeated ShowType calls do not stack
            // handlers on the same button.
            btn.GetComponent<Button>().onClick.RemoveAllListeners();
            switch (item.curStatus)
            {
                case Task.TaskStatus.WAITRECEIVE:
                    btn.enabled = true;
                    btn.onClick.AddListener(Click);
                    btn.transform.Find("label").GetComponent<Text>().text = "兑换";
                    btn.transform.Find("can").gameObject.SetActive(true);
                    break;
                // Unfinished tasks stay clickable and open the shop with the same arguments the
                // home store button uses.
                case Task.TaskStatus.UNFINISH:
                    btn.enabled = true;
                    btn.onClick.AddListener(ClickOnLack);
                    btn.transform.Find("label").GetComponent<Text>().text = "进行中";
                    btn.transform.Find("can").gameObject.SetActive(true);
                    break;
                case Task.TaskStatus.COMPLETED:
                    // Disabling the Button component keeps the slot visible but stops it from
                    // taking clicks.
                    btn.enabled = false;
                    btn.transform.Find("label").GetComponent<Text>().text = "已完成";
                    btn.transform.Find("can").gameObject.SetActive(false);
                    break;
                default:
                    break;
            }
            i++;
        }
    }

    public static void Refresh()
    {
        if (panel != null)
        {
            ShowType();
        }
    }

    static void Click()
    {
        var btn = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
        // The pressed button is found through the event system's current selection. Its name is
        // "item_" plus the id, so skipping five characters yields the id: "item_12" gives 12.
        var id = int.Parse(btn.name.Substring(5));
        DataJuneDay.ReceiveAchvReward(id);
        // The button is marked done right away, then ShowType redraws every slot from DataJuneDay.
        btn.enabled = false;
        btn.transform.Find("can").gameObject.SetActive(false);
        btn.transform.Find("label").GetComponent<Text>().text = "已完成";
        ShowType();
    }

    static void ClickOnLack(){
		ViewShop.Open(false,3);
	}

    static void Close()
    {
        content.DOAnchorPosY(1280, 0.3f);
        // Once the close button's slide completes, ViewHome.Open runs before this panel hides.
        btn_close.DOAnchorPosY(-70, 0.3f).OnComplete(() =>
            {
                ViewHome.Open();
                panel.SetActive(false);
            });
    }

}
