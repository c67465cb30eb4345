/*
 * Shows a five-day sign-in panel whose state lives in static fields, so Init runs only once, on
 * the first Open. Open slides the panel in and enables or disables the claim button depending on
 * whether a sign-in is available today. Click either records a sign-in, refreshes the day tiles
 * through SignInit and grants that day's reward, or closes the panel. GetAward hands out the props
 * and opens the award view with Close as its callback. Close slides the panel out, and when the
 * tween finishes it reopens the home view and then the red-paper view.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using UnityEngine.Events;
using DG;

public class ViewJuneSign : MonoBehaviour
{
    static GameObject panel;//主窗口
    static GameObject item;
    static Transform itemParent;

    static float time = 0.3f;
    static TweenCallback callback;

    //初始化
    static void Init()
    {
        //获得主窗口,并添加按钮监听
        panel = ViewRoot.GetPanel("ViewJuneSign");
        // Both the close button and the claim button go to Click, so closing while a sign-in is
        // available claims it first.
        panel.transform.Find("btn_close").GetComponent<Button>().onClick.AddListener(Click);
        panel.transform.Find("sign_panel/btn_get").GetComponent<Button>().onClick.AddListener(Click);

        //背景光效
        panel.transform.Find("sign_panel/img/light").DOLocalRotate(new Vector3(0, 0, 360), 2, RotateMode.FastBeyond360).SetLoops(-1);



        SignInit();
    }

    //签到界面初始化
    static void SignInit()
    {
        int i;
        Transform day;
        // Walks the tiles day_1 to day_5. Tiles with an index below CurDays are signed, and the
        // tile at index CurDays is today. For example, with CurDays = 2, day_1 and day_2 are
        // hidden and day_3 gets the highlight. At CurDays = 5 no tile is highlighted.
        for (i = 0; i < 5; i++)
        {
            day = panel.transform.Find("sign_panel/day_" + (i + 1));

            //签到状态隐藏
            if (i <= DataJuneSign.CurDays - 1)
            {
                // Signed tiles one to four are hidden outright. The fifth tile stays visible and
                // only has its particle effect turned off.
                if (i != 4)
                    day.gameObject.SetActive(false);
                //最后一天签到特效关闭
                else if (day.Find("ButtonEffectParticle") != null)
                   day.Find("ButtonEffectParticle").gameObject.SetActive(false);
                
            }
            //当天签到光效
            if (i == DataJuneSign.CurDays)
            {
                // The fifth tile gets a square button effect. The other tiles get pulsing icons
                // and rotating backgrounds.
                if (i == 4)
                {
                    
                    day.gameObject.AddComponent<Button>().enabled = false;

                    ButtonEffect be = ButtonEffect.Add(day.gameObject);
                    be.Play(ButtonEffect.EffectType.Square, new Vector2(636, 536), new Vector3(-320, -270), 0.35f, 50f);
                    day.Find("Image").gameObject.SetActive(false);

                }
                else
                {
                    ImageEffect1 ie1 = day.Find("icon").gameObject.AddComponent<ImageEffect1>();
                    ImageEffect1 ie2 = day.Find("icon1").gameObject.AddComponent<ImageEffect1>();
                    ie1._shadowScaleTo = 1.3f;    //按钮特效
                    ie1._scaleTo = 1.1f;
                    ie1._pulseTime = 1;
                    ie2._shadowScaleTo = 1.3f;    //按钮特效
                    ie2._scaleTo = 1.1f;
                    ie2._pulseTime = 1;

                    day.Find("icon_bg").GetComponent<Image>().enabled = true;
                    day.Find("icon_bg").DOLocalRotate(new Vector3(0, 0, 360), 3, RotateMode.FastBeyond360).SetLoops(-1);
                    day.Find("icon_bg1").GetComponent<Image>().enabled = true;
                    day.Find("icon_bg1").DOLocalRotate(new Vector3(0, 0, 360), 3, RotateMode.FastBeyond360).SetLoops(-1);
                }

            }

            
            

        }
    }

    static void Click()
    {
        if (DataJuneSign.CheckJuneSignAvaible())
        {
            DataJuneSign.Sign();
            // Runs SignInit again so the tiles reflect the new CurDays before the reward is shown.
            SignInit();
            GetAward();
        }
        else
        {
            Close();
        }
    }

    static void GetAward()
    {

        // Looks up the reward by CurDays - 1. For example, with CurDays at 3 it reads entry 2.
        DataJuneSign.JuneSignItem data = DataJuneSign.JuneDayDic[DataJuneSign.CurDays - 1];
     
        if (!data.shopItemisNull && data.shopItem.type == ShopItem.Type.Role)
        {
            // For a role reward, the role id is the text after the fixed pid prefix, read by the
            // prefix's length. Props are granted and the hero is marked as owned before the role
            // award view opens.
            int roleID = int.Parse(data.shopItem.pid.Substring("DDXZ.And.V1.Role".Length));
            foreach (Prop tmp in data.allProps)
            {
                DataProp.GetAeward(tmp);
            }
            DataHero.SetHeroOwn(roleID);
            ViewAward.OpenRole(data.shopItem.pid, data.allProps, Close);
        }
        else
        {
            foreach (Prop tmp in data.allProps)
            {
                DataProp.GetAeward(tmp);
            }
            ViewAward.Open("获得", data.allProps, Close);
        }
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
        panel.transform.Find("sign_panel").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 1280, 0);
        // The panel starts 1280 units up and drops to 0 over time (0.3 s). The close button rises
        // from -70 to 90.
        panel.transform.Find("sign_panel").GetComponent<RectTransform>().DOAnchorPosY(0, time);
        panel.transform.Find("btn_close").GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -70, 0);
        panel.transform.Find("btn_close").GetComponent<RectTransform>().DOAnchorPosY(90, time);

        if (DataJuneSign.CheckJuneSignAvaible())
        {
            panel.transform.Find("sign_panel/btn_get").GetComponent<Button>().enabled = true;
            panel.transform.Find("sign_panel/btn_get/text").GetComponent<Text>().text = "立即领取";
        }
        else
        {
            panel.transform.Find("sign_panel/btn_get").GetComponent<Button>().enabled = false;
            panel.transform.Find("sign_panel/btn_get/text").GetComponent<Text>().text = "今日已领";
        }

        // Once all five days are signed, the fifth tile's Image is hidden.
        if (DataJuneSign.CurDays >= 5 && panel.transform.Find("sign_panel/day_5/Image") != null)
        {
            panel.transform.Find("sign_panel/day_5/Image").gameObject.SetActive(false);
        }
    }
    //关闭窗口
    static void Close()
    {
        panel.transform.Find("sign_panel").GetComponent<RectTransform>().DOAnchorPosY(1280, time);

        // The callback is attached only to the close button's tween. Both tweens share the same
        // duration, so the panel is deactivated after both have finished moving.
        panel.transform.Find("btn_close").GetComponent<RectTransform>().DOAnchorPosY(-70, time).OnComplete(
            () => {
                ViewHome.Open();
                panel.SetActive(false);
                ViewRedPaper.OpenFree();
            });
    }
}
