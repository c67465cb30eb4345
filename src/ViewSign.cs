using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 每日签到. Shows the reward of each day of the 7-day cycle. Like ViewJuneSign, both the get and
/// the close button sign in while today is unsigned (the home pop-up check would open this
/// screen again otherwise); once signed, they close back home.
/// </summary>
public class ViewSign
{
    static GameObject panel;
    static Transform days;
    static Text getLabel;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewSign");
        panel.transform.Find("btn_close").GetComponent<Button>().onClick.AddListener(Click);
        panel.transform.Find("sign_panel/btn_get").GetComponent<Button>().onClick.AddListener(Click);
        getLabel = panel.transform.Find("sign_panel/btn_get/text").GetComponent<Text>();
        days = panel.transform.Find("sign_panel/days");
        for (int i = 0; i < 7; i++)
        {
            string reward = "";
            foreach (Prop prop in DataSign.GetReward(i))
            {
                reward += prop.name + "x" + prop.num + " ";
            }
            days.Find("day_" + (i + 1) + "/reward").GetComponent<Text>().text = reward;
        }
    }

    public static void Open()
    {
        if (panel == null)
        {
            Init();
        }
        panel.SetActive(true);
        Refresh();
    }

    static void Refresh()
    {
        for (int i = 0; i < 7; i++)
        {
            days.Find("day_" + (i + 1) + "/got").gameObject.SetActive(i < DataSign.SignedDays);
        }
        getLabel.text = DataSign.CheckSignAvaible() ? "立即领取" : "今日已领";
    }

    static void Click()
    {
        if (DataSign.CheckSignAvaible())
        {
            Prop[] props = DataSign.Sign();
            Refresh();
            ViewAward.Open("签到奖励", props, Close);
        }
        else
        {
            Close();
        }
    }

    static void Close()
    {
        panel.SetActive(false);
        ViewHome.Open();
    }
}
