/*
 * Loads shop items from the Shop config, with saved buy counts kept as a JSON object of pid to
 * count. Purchases go through ViewPayBox, or straight to AndroidInterface.Pay; on success the
 * item's type effect and props are granted, its count is bumped and the counts are saved. Card
 * rewards use one-shot int flags in PlayerPrefs: Grant and DailyReset set them to 1, and the Check
 * methods read and clear them through TakeFlag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// 商店数据：商品、购买、月卡与终身卡
/// </summary>
public class DataShop
{
    public static List<ShopItem> ShopList = new List<ShopItem>();

    public static void Init()
    {
        ArrayList arr = (ArrayList)MiniJSON.jsonDecode(DataHelper.ReadFile("Shop"));
        string counts = DataHelper.LoadString("ShopBuyCount", string.Empty);
        // An empty save gives an empty table, so every item keeps its default count.
        Hashtable map = counts == string.Empty ? new Hashtable() : (Hashtable)MiniJSON.jsonDecode(counts);
        foreach (Hashtable temp in arr)
        {
            ShopItem item = new ShopItem(temp["pid"].ToString(), temp["name"].ToString(), temp["des"].ToString(),
                (ShopItem.Type)Enum.Parse(typeof(ShopItem.Type), temp["type"].ToString()),
                Convert.ToSingle(temp["price"]), DataProp.ParseProps(temp["props"].ToString()));
            if (map.ContainsKey(item.pid))
                item.buyCount = int.Parse(map[item.pid].ToString());
            ShopList.Add(item);
        }
    }

    public static ShopItem GetShopItem(string pid)
    {
        // List.Find returns null when no pid matches.
        return ShopList.Find(item => item.pid == pid);
    }

    /// <summary>
    /// 打开支付框选择支付方式，id 为目标（如满级的能力道具id）
    /// </summary>
    public static void Buy(string pid, int id, UnityAction callback = null)
    {
        ViewPayBox.Open(pid, id, callback);
    }

    /// <summary>
    /// 支付，成功后发放商品并回调；失败不发放
    /// </summary>
    public static void Buy(string pid, bool channel, int id, UnityAction callback)
    {
        ShopItem item = GetShopItem(pid);
        // Runs when the payment reports back. A failure shows a message and leaves both the grant
        // and the buy count untouched.
        AndroidInterface.Instance.Pay(pid, channel, paid =>
        {
            if (!paid)
            {
                ViewMsg.Open("支付失败，未获得" + item.name, "提示");
                return;
            }
            Grant(item, id);
            item.buyCount++;
            SaveBuyCount();
            if (callback != null)
                callback();
        });
    }

    static void Grant(ShopItem item, int id)
    {
        switch (item.type)
        {
            case ShopItem.Type.Role:
                // The text after the fixed prefix is parsed as the hero id, so a role pid has to
                // end in digits only.
                DataHero.SetHeroOwn(int.Parse(item.pid.Substring("DDXZ.And.V1.Role".Length)));
                break;
            case ShopItem.Type.FullPowerUp:
                DataPowerUp.FullLevel(id);
                break;
            case ShopItem.Type.MonthCard:
                // The first-day reward flag is set only when a card starts from zero days;
                // extending an active card just adds 30 days (5 left becomes 35). The expire flag
                // is cleared either way.
                if (MonthCardDays == 0)
                    DataHelper.Save("MonthCardReward", 1);
                DataHelper.Save("MonthCardDays", MonthCardDays + 30);
                DataHelper.Save("MonthCardExpire", 0);
                break;
            case ShopItem.Type.LifelongCard:
                // The first reward flag is set only on the first purchase.
                if (!HasLifelongCard)
                    DataHelper.Save("LifelongReward", 1);
                DataHelper.Save("LifelongCard", 1);
                break;
        }
        // Every type, cards included, then pays out its listed props.
        foreach (Prop prop in item.props)
            DataProp.GetAeward(prop);
    }

    static void SaveBuyCount()
    {
        Hashtable map = new Hashtable();
        foreach (ShopItem item in ShopList)
            if (item.buyCount > 0)
                map[item.pid] = item.buyCount;
        DataHelper.Save("ShopBuyCount", MiniJSON.jsonEncode(map));
    }

    /// <summary>
    /// 月卡剩余天数（含今天）
    /// </summary>
    public static int MonthCardDays { get { return DataHelper.LoadInt("MonthCardDays", 0); } }
    public static bool HasLifelongCard { get { return DataHelper.LoadInt("LifelongCard", 0) == 1; } }

    /// <summary>
    /// 今日月卡奖励可领，返回true后当天不再返回
    /// </summary>
    public static bool CheckMonthCardReward()
    {
        return TakeFlag("MonthCardReward");
    }

    public static bool CheckMonthCardExpire()
    {
        return TakeFlag("MonthCardExpire");
    }

    public static bool CheckLifelongCardReward()
    {
        return TakeFlag("LifelongReward");
    }

    /// <summary>
    /// Read-and-clear: the first call after the flag is set returns true, and later calls return
    /// false until it is set again.
    /// </summary>
    static bool TakeFlag(string key)
    {
        if (DataHelper.LoadInt(key, 0) == 0)
            return false;
        DataHelper.Save(key, 0);
        return true;
    }

    /// <summary>
    /// 新的一天：月卡扣除经过的天数，到期发提示，否则发当天奖励
    /// </summary>
    public static void DailyReset(int passDays)
    {
        // With 10 days left and 3 passed, 7 remain and the reward flag is set; with 2 left and 3
        // passed, 0 remain and the expire flag is set instead. A card with 0 days is not touched.
        int days = MonthCardDays;
        if (days > 0)
        {
            days = Math.Max(0, days - passDays);
            DataHelper.Save("MonthCardDays", days);
            DataHelper.Save(days == 0 ? "MonthCardExpire" : "MonthCardReward", 1);
        }
        if (HasLifelongCard)
            DataHelper.Save("LifelongReward", 1);
    }
}
