/*
 * Lazily built home screen whose buttons lead to the shop, gift packs, event views, tasks, draws
 * and the three play modes. Open slides the left and right columns in and refreshes badges, pack
 * visibility and mode locks. When the slide finishes, CheckPopUp may show one pending daily popup.
 * Most navigation goes through CloseThisAndDo, which slides the columns out, hides the panel and
 * only then opens the target view. All state is static and shared, so Init must have run before
 * anything touches the button fields.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ViewHome
{
	/// <summary>
	/// Buttons that Open and the Check methods toggle after Init are kept as static fields; buttons
	/// needed only inside Init stay local.
	/// </summary>
	private static GameObject panel;
	private static Button btn_achv;
	private static Button btn_pass_pack;
	private static Button btn_discount_pack;
	private static Button btn_spring_pack;
	private static Button btn_june_pack;
	private static Button btn_enter_classic;
	private static Button btn_enter_pvp;
	private static Button btn_june_sign;
	private static Button btn_gift;

	/// <summary>
	/// Runs only on the first Open, guarded by the null panel check, because it adds listeners and
	/// calling it again would stack duplicate handlers.
	/// </summary>
	private static void Init()
	{
		panel = ViewRoot.GetPanel("ViewHome");
		var btn_customer = panel.transform.Find("right/btn_customer").GetComponent<Button>();
		btn_customer.onClick.AddListener(ClickCustomer);
		var btn_store = panel.transform.Find("right/btn_store").GetComponent<Button>();
		// Wrapped handlers wait for the slide-out before opening their view, while direct handlers
		// such as ClickCustomer open over the still-visible home panel.
		btn_store.onClick.AddListener(() => { CloseThisAndDo(ClickStore); });
		var btn_legendary = panel.transform.Find("right/btn_legendary").GetComponent<Button>();
		btn_legendary.onClick.AddListener(() => { CloseThisAndDo(ClickLegent); });

		btn_achv = panel.transform.Find("left/btn_achv").GetComponent<Button>();
		btn_achv.onClick.AddListener(() => { CloseThisAndDo(ClickAchv); });
		btn_spring_pack = panel.transform.Find("right/btn_spring_pack").GetComponent<Button>();
		btn_spring_pack.onClick.AddListener(ClickSpringPack);
		btn_gift = panel.transform.Find("right/btn_gift").GetComponent<Button>();
		btn_gift.onClick.AddListener(ClickGift);
		btn_june_sign = panel.transform.Find("right/btn_june_sign").GetComponent<Button>();
		btn_june_sign.onClick.AddListener(() => { CloseThisAndDo(ClickJuneSign); });
		btn_june_pack = panel.transform.Find("right/btn_june_pack").GetComponent<Button>();
		btn_june_pack.onClick.AddListener(() => { CloseThisAndDo(ClickJuneDay); });
		var btn_month_card = panel.transform.Find("right/btn_month_card").GetComponent<Button>();
		btn_month_card.onClick.AddListener(() => { ViewMonthCard.Open(); });
		var btn_draw = panel.transform.Find("left/btn_draw").GetComponent<Button>();
		btn_draw.onClick.AddListener(() => { CloseThisAndDo(ClickDraw); });
		var btn_option = panel.transform.Find("left/btn_option").GetComponent<Button>();
		btn_option.onClick.AddListener(() => { CloseThisAndDo(ClickOption); });
		var btn_task = panel.transform.Find("left/btn_task").GetComponent<Button>();
		btn_task.onClick.AddListener(() => { CloseThisAndDo(ClickTask); });

		btn_discount_pack = panel.transform.Find("left/btn_discount_pack").GetComponent<Button>();
		btn_discount_pack.onClick.AddListener(ClickDiscountPack);
		btn_pass_pack = panel.transform.Find("left/btn_pass_pack").GetComponent<Button>();
		btn_pass_pack.onClick.AddListener(ClickPassPack);

		btn_pass_pack.gameObject.AddComponent<ShakeEffect>();

		var btn_enter_pass = panel.transform.Find("bottom/btn_enter_pass").GetComponent<Button>();
		btn_enter_pvp = panel.transform.Find("bottom/btn_enter_pvp").GetComponent<Button>();
		btn_enter_classic = panel.transform.Find("bottom/btn_enter_classic").GetComponent<Button>();

		btn_enter_pass.onClick.AddListener(ClickPassModel);
		btn_enter_pvp.onClick.AddListener(ClickCPVPModel);
		btn_enter_classic.onClick.AddListener(ClickClassicModel);
	}



	static void ClickCustomer()
	{
		ViewCustomer.Open();
	}

	static void ClickPassPack()
	{
		// When this flag is set, the pack is bought straight away and Open also shows the button's
		// price label; otherwise the pack view opens instead.
		if (NetTimeUtil.doubleBlack)
		{
			DataShop.Buy("DDXZ.And.V1.GiftPack3",0);
		}else{
			ViewGiftbag.OpenPassPack();
		}
	}

	static void ClickDiscountPack()
	{
		// HideDiscountPack is handed to the pack view as a callback, so the button disappears when
		// that view reports back rather than at the next Open.
		ViewGiftbag.OpenHotPack(HideDiscountPack);
	}
	static void HideDiscountPack()
	{
		btn_discount_pack.gameObject.SetActive(false);
	}

	static void ClickSpringPack()
	{
		ViewGiftbag.OpenDiamondPack(BuySpringPackSuccess);
	}

	static void ClickJuneDay(){
		ViewJuneDay.Open();
	}

	static void ClickJuneSign(){
		ViewJuneSign.Open();
	}

	static void BuySpringPackSuccess()
	{
		btn_spring_pack.gameObject.SetActive(false);
	}


	static void CheckTaskNew()
	{
		panel.transform.Find("left/btn_task/new_bg").gameObject.SetActive(ViewDailyTask.CheckNew());
	}

	static void CheckAchvNew()
	{
		panel.transform.Find("left/btn_achv/new_bg").gameObject.SetActive(ViewAchv.CheckNew());
	}

	static void CheckDrawNew()
	{
		// The draw button's first child acts as its badge and shows while at least one free draw
		// is left.
		panel.transform.Find("left/btn_draw").GetChild(0).gameObject.SetActive(DataProp.LuckDrawHasFree > 0);
	}


	/// <summary>
	/// Duration in seconds shared by the slide-in, the slide-out and the FadeToMap wait, which must
	/// match so the panel hides only after the tween ends.
	/// </summary>
	static float time = 0.2f;
	public static void CheckSpringPack()
	{
		// Public and callable before the home panel has ever opened, so it returns early while the
		// button is still unset.
		if(btn_spring_pack == null){
			return;
		}
		var springitem = DataShop.GetShopItem("DDXZ.And.V1.Diamond3");
		// Shown only during the sale and while the item has never been bought; a buy count of 1 or
		// more hides it.
		if (NetTimeUtil.springSale && springitem.buyCount<1)
		{
			btn_spring_pack.gameObject.SetActive(true);
		}
		else
		{
			btn_spring_pack.gameObject.SetActive(false);
		}
	}
	// 显示/隐藏端午签到和端午签到购买的按钮
	public static void CheckjuneDay(){
		if (NetTimeUtil.isJuneDay) {
			btn_june_sign.gameObject.SetActive (true);
			btn_june_pack.gameObject.SetActive (true);

			btn_gift.gameObject.SetActive (false);
		} else {
			btn_gift.gameObject.SetActive (true);
			btn_june_sign.gameObject.SetActive (false);
			btn_june_pack.gameObject.SetActive (false);
		}
	}
	public static void Open()
	{
		if (panel == null)
		{
			Init();
		}

		ViewTitle.Open();
		OpenInAnim();
		ViewGuide.CheckViewGuide();
		NetTimeUtil.CheckNewDay();
		CheckTaskNew();
		CheckAchvNew();
		CheckDrawNew();
		btn_achv.gameObject.SetActive(DataGuide.achvSysIsOpen);

		btn_pass_pack.transform.Find("price").gameObject.SetActive(NetTimeUtil.doubleBlack);

		var discountpack = DataShop.GetShopItem("DDXZ.And.V1.GiftPack6");
		btn_discount_pack.gameObject.SetActive(discountpack.buyCount < 1);
		CheckSpringPack();
		CheckjuneDay();

		// These thresholds match the click handlers: with TargetLevID 5, classic is unlocked while
		// PvP stays locked until 7.
		if (DataLevelNormal.Instance.TargetLevID < 4)
		{
			btn_enter_classic.transform.Find("lock").gameObject.SetActive(true);
		}
		else
		{
			btn_enter_classic.transform.Find("lock").gameObject.SetActive(false);
		}

		if (DataLevelNormal.Instance.TargetLevID < 7)
		{
			btn_enter_pvp.transform.Find("lock").gameObject.SetActive(true);
		}
		else
		{
			btn_enter_pvp.transform.Find("lock").gameObject.SetActive(false);
		}
	}

	static void OpenInAnim()
	{
		panel.SetActive(true);
		panel.transform.Find("right").GetComponent<RectTransform>().DOAnchorPosX(-45, time);
		// Popups are checked only when the left tween completes, so they never start mid-slide.
		panel.transform.Find("left").GetComponent<RectTransform>().DOAnchorPosX(45, time).OnComplete(() =>
			{
				//加载完成开始弹窗
				CheckPopUp();
			});
	}

	static void CheckPopUp()
	{
		// Only players past level 4 get popups, checked in order: June sign, daily sign, lifelong
		// card reward, then month card expiry or reward. After an award is granted, OpenInAnim
		// runs again, so this check repeats for the next pending item. The expiry message opens
		// over the home panel without closing it.
		if (DataLevelNormal.Instance.TargetLevID > 4)
		{
			if(DataJuneSign.CheckJuneSignAvaible()){
				CloseThisAndDo(()=> ViewJuneSign.Open());
				return;
			}
			if (DataSign.CheckSignAvaible())
			{
				CloseThisAndDo(() => ViewSign.Open());
				return;
			}

			if (DataShop.CheckLifelongCardReward())
			{
				CloseThisAndDo(() => ViewAward.Open("终身卡奖励", new Prop[] { new Prop(1, "钻石", 50) }, () =>
					{
						Player.ModifyDiamond(50);
						OpenInAnim();
					}));
				return;
			}
			if (DataShop.CheckMonthCardExpire())
			{
				ViewMsg.Open("月卡已到期失效\n请重新购买", "提示");
			}
			else if (DataShop.CheckMonthCardReward())
			{
				CloseThisAndDo(() => ViewAward.Open("月卡奖励", new Prop[] { new Prop(1, "钻石", 30) }, () =>
					{
						Player.ModifyDiamond(30);
						OpenInAnim();
					}));
			}
		}
	}

	/// <summary>
	/// One-shot flag: the next pass-mode click consumes it and only closes the home panel, without
	/// opening the map.
	/// </summary>
	static bool skipMap;
	public static void SetSkipMap()
	{
		skipMap = true;
	}

	static void ClickPassModel()
	{
		if (skipMap)
		{
			skipMap = false;
			CloseThisAndDo(null);
			return;
		}
		CoroutineRunner.StartCoroutineRunner(FadeToMap());
	}

	static void ClickClassicModel()
	{
		if (DataLevelNormal.Instance.TargetLevID < 4)
		{
			ViewMsg.Open("过关第4关后开放", "提示");
			return;
		}

		// The controller is set immediately, while ViewReady opens only after the slide-out
		// completes.
		CloseThisAndDo(()=>ViewReady.Open(1));
		GameAttribute.SetClassicController();
	}

	static void ClickCPVPModel()
	{
		if (DataLevelNormal.Instance.TargetLevID < 7)
		{
			ViewMsg.Open("过关第7关后开放", "提示");
			return;
		}
		
		CloseThisAndDo(()=>ViewReady.Open(2));
		GameAttribute.SetPVPController();
	}

	static void ClickStore()
	{
		ViewShop.Open(false,3);
	}

	

	static void ClickDraw()
	{
		ViewLuckDraw.Open();
	}
	
	static void ClickGift()
	{
		ViewGiftbag.Open();
	}

	static void ClickOption()
	{
		ViewSetting.Open();
	}

	static void ClickTask()
	{
		ViewDailyTask.Open();
	}

	static void ClickAchv()
	{
		ViewAchv.Open();
	}

	static void ClickLegent()
	{
		ViewLegendary.Open();
	}



	/// <summary>
	/// Slides right to x 100 and left to x -100, then hides the panel and runs call if it is not
	/// null; passing null just leaves the home panel hidden.
	/// </summary>
	static void CloseThisAndDo(UnityAction call)
	{
		panel.transform.Find("right").GetComponent<RectTransform>().DOAnchorPosX(100, time);
		panel.transform.Find("left").GetComponent<RectTransform>().DOAnchorPosX(-100, time).OnComplete(() =>
			{
				panel.SetActive(false);
				if (call != null)
				{
					call();
				}
			});
	}

	/// <summary>
	/// Runs as a coroutine rather than through CloseThisAndDo so it can prepare the map first and
	/// wait 0.6 s after the environment fade before opening the map view.
	/// </summary>
	static IEnumerator FadeToMap()
	{
		ViewMap.Init();
		panel.transform.Find("right").GetComponent<RectTransform>().DOAnchorPosX(100, time);
		panel.transform.Find("left").GetComponent<RectTransform>().DOAnchorPosX(-100, time);
		yield return new WaitForSeconds(time);
		panel.SetActive(false);
		Environment.Instance.FadeToMap();
		yield return new WaitForSeconds(0.6f);
		ViewMap.Open();
	}
}
