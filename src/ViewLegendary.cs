/*
 * Lists every Common-type power-up as a row in a scroll view, built from a template row, and lets
 * the player upgrade each one with coins or through a shop purchase. Init caches the template and
 * runs initData, which fills rows in place and adds or removes rows to match the data. Row buttons
 * lead to Click, which works out the power-up from the row's name and the action from the button's
 * name. After a successful upgrade, UpSuccess shows a tip and rebuilds the rows. Open starts
 * looping icon rotations that are stored in tweens, and Close kills them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using DG.Tweening;
using UnityEngine.Events;
using DG;

public class ViewLegendary
{

    static GameObject panel;//主窗口
    static GameObject item;
    static Transform itemParent;

    /// <summary>
    /// Not touched by any method here.
    /// </summary>
    static Dictionary<string, int> buyCounts;    //玩家购买每个强化的次数

    /// <summary>
    /// Holds the rotation tweens started by UIAni so that Close can kill them.
    /// </summary>
    static List<Tweener> tweens = new List<Tweener>();
    static float time = 0.3f;

    static TweenCallback callback;

    //初始化
    public static void Init()
    {
        //获得主窗口,并添加按钮监听
        panel = ViewRoot.GetPanel("ViewLegendary");
        panel.transform.Find("btn_close").GetComponent<Button>().onClick.AddListener(Close);

        item = panel.transform.Find("panel/scroll/viewPort/content/item").gameObject;
        itemParent = item.transform.parent;

        // The purchase-button style is chosen on the template before any clone is made, so every
        // cloned row inherits it.
        if (AndroidInterface.Instance.ISUnicom())
        {
            item.transform.Find("btn_rmb_upgrade/style_b").gameObject.SetActive(false);
            item.transform.Find("btn_rmb_upgrade/style_a").gameObject.SetActive(true);
        }else{
            item.transform.Find("btn_rmb_upgrade/style_b").gameObject.SetActive(true);
            item.transform.Find("btn_rmb_upgrade/style_a").gameObject.SetActive(false);
        }

        initData();
    }

    static void UIAni()
    {
        
        // Each Open adds one endless, linear 3-second rotation per row. They are only released in
        // Close.
        for (int i = 0; i < itemParent.childCount; i++)
        {
            Transform icon = itemParent.GetChild(i).Find("icon_bg");
            Tweener tweener = icon.DOLocalRotate(new Vector3(0, 0, 360), 3, RotateMode.LocalAxisAdd).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
            tweens.Add(tweener);
        }
        

    }

    static void initData()
    {

        GameObject temp;
        int i = 0;

        PowerUp powerup;

        // The counter i counts only Common entries. Row i-1 is reused if it exists, and a clone of
        // the template is added otherwise. The template itself is child 0.
        foreach (KeyValuePair<int, PowerUp> tmp in DataPowerUp.PowerUpDic)
        {
            powerup = tmp.Value;
            if (powerup.type != PowerUp.Type.Common)
                continue;
            i++;
            if (itemParent.childCount < i)
            {
                temp = GameObject.Instantiate<GameObject>(item);
                temp.transform.SetParent(itemParent);
                temp.transform.localScale = Vector3.one;
                temp.transform.localRotation = Quaternion.identity;
                temp.transform.localPosition = Vector3.zero;
               
            }
            else
            {
                temp = itemParent.GetChild(i - 1).gameObject;
            }
            // Level is shown out of a fixed 10. For example, level 4 shows "4/10" and a fill of
            // 0.4.
            temp.transform.Find("progress_bg/value").GetComponent<Text>().text = powerup.level + "/10";
            temp.transform.Find("progress_bg/progress").GetComponent<Image>().fillAmount = powerup.level / 10f;
            temp.transform.Find("desc").GetComponent<Text>().text = powerup.des;
            temp.transform.Find("btn_coin_upgrade/cost").GetComponent<Text>().text = powerup.level == powerup.maxLevel ? "满级" : ("" + powerup.CoinCast);

            // Listeners are removed before they are added back, because rows are reused on every
            // refresh. At max level the buttons keep no listener and the purchase button is
            // hidden.
            temp.transform.Find("btn_coin_upgrade").GetComponent<Button>().onClick.RemoveAllListeners();
            temp.transform.Find("btn_rmb_upgrade").gameObject.SetActive(powerup.level==powerup.maxLevel?false:true);
            temp.transform.Find("btn_rmb_upgrade").GetComponent<Button>().onClick.RemoveAllListeners();

            temp.transform.Find("icon").GetComponent<Image>().sprite = GameRes.GetIcon(powerup.id);

            if (powerup.level!=powerup.maxLevel)
            {
                temp.transform.Find("btn_rmb_upgrade").GetComponent<Button>().onClick.AddListener(Click);
                temp.transform.Find("btn_coin_upgrade").GetComponent<Button>().onClick.AddListener(Click);
            }

            // Click reads the power-up id back from this name.
            temp.name = ("item_" + powerup.id);

            temp.SetActive(true);
        }
        // DestroyImmediate drops childCount at once, so the loop ends when exactly i rows remain.
        // With no Common entries, every child is destroyed, including the template.
        while (i < itemParent.childCount)
        {
            GameObject.DestroyImmediate(itemParent.GetChild(i).gameObject);
        }
    }

    static void Click()
    {

        // The selected object is the clicked button, and its parent is the row named "item_<id>".
        string itemID = EventSystem.current.currentSelectedGameObject.transform.parent.gameObject.name;
        string btnName = EventSystem.current.currentSelectedGameObject.name;

        // For example, "item_12" gives Substring(5, 2), which is "12", so propID is 12.
        int propID = int.Parse(itemID.Substring("item_".Length, itemID.Length - "item_".Length));

        if (DataPowerUp.GetPowerUp(propID).level == DataPowerUp.GetPowerUp(propID).maxLevel)
            return; 

        switch (btnName)
        {
            case "btn_rmb_upgrade":
                // Picks the product with the same check Init used to choose the button style.
                // UpSuccess is the shop callback.
                if(AndroidInterface.Instance.ISUnicom())
                    DataShop.Buy("DDXZ.And.V1.FullPropDiamond", propID, UpSuccess);    //回调升级成功用于刷新界面
                else
                    DataShop.Buy("DDXZ.And.V1.FullProp1", propID, UpSuccess);    //回调升级成功用于刷新界面
                break;
            case "btn_coin_upgrade":
                // The coin path checks the balance, deducts the cost and upgrades directly. If
                // coins are short, nothing happens.
                if (Player.CoinEnough(DataPowerUp.GetPowerUp(propID).CoinCast))
                {
                    Player.ModifyCoin(-DataPowerUp.GetPowerUp(propID).CoinCast);
                    DataPowerUp.Upgrade(propID);
                    UpSuccess();
                }
                break;
        }
    }

    static void UpSuccess()
    {        
        ViewWidget.ShowSuccessTip(ViewWidget.TipType.Power, 100);
        initData();     //初始化界面
    }

    //开启窗口
    public static void Open()
    {
        //如果pannel为空,初始化
        if (panel == null)
        {
            Init();
        }
        //激活窗口
        panel.SetActive(true);
        //位置初始化并执行动作

        panel.transform.Find("panel").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 1280, 0);
        panel.transform.Find("panel").GetComponent<RectTransform>().DOAnchorPosY(0, time);
        panel.transform.Find("btn_close").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -70, 0);
        panel.transform.Find("btn_close").GetComponent<RectTransform>().DOAnchorPosY(90, time);

        UIAni();
    }
    //关闭窗口
    static void Close()
    {

        // Kills and clears the rotations started in Open so that they do not pile up across
        // openings.
        for(int i=0;i<tweens.Count;i++)
        {
            tweens[i].Kill();
        }
        tweens.Clear();

        panel.transform.Find("panel").GetComponent<RectTransform>().DOAnchorPosY(1280, time);

        panel.transform.Find("btn_close").GetComponent<RectTransform>().DOAnchorPosY(-70, time).OnComplete(
            () => {
                ViewHome.Open();
                panel.SetActive(false);
            });
    }
}
