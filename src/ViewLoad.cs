/*
 * Runs the loading screen. Init caches the panel's parts, wires the start button and immediately
 * calls ClickEnter. ClickEnter hides the start button, shows the progress bar and starts the login
 * with LoadSuccess as its callback. LoadSuccess closes this panel and brings up the home view,
 * widgets, music and environment. Open resets the characters and logo and replays the staggered
 * intro: ch1, ch2 and ch3 fly in at 0.1, 0.25 and 0.38 s, the logo fades in and shrinks from 8x at
 * 0.58 s, and the root shakes at 0.68 s. Progress is fed in from outside through UpdateBar.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ViewLoad
{
    private static GameObject panel;

    private static GameObject progress_bar;
    private static Image progress_bar_value;

    private static Transform ch1,ch2,ch3, logo, start,root;

    private static Image logo_bg;

    static Sequence seq;
    static TweenCallback callback;

    private static bool isFirstTime = true;

    private static void Init()
    {
        panel = ViewRoot.GetPanel("ViewLoad");
        progress_bar = panel.transform.Find("root/progress_bar").gameObject;
        progress_bar_value = progress_bar.transform.Find("value").GetComponent<Image>();
        ch1 = panel.transform.Find("root/ch1");
        ch2 = panel.transform.Find("root/ch2");
        ch3 = panel.transform.Find("root/ch3");
        logo = panel.transform.Find("root/logo");
        logo_bg = logo.GetComponent<Image>();
        start = panel.transform.Find("root/start");
        start.GetComponent<Button>().onClick.AddListener(ClickEnter);

        root = panel.transform.Find("root");
        InitAnim();

        ClickEnter();
    }

    private static void ClickEnter()
    {
        start.gameObject.SetActive(false);
        progress_bar.SetActive(true);
        LoginController.Instance.Enter(LoadSuccess);
    }

    private static void LoadSuccess()
    {
        Close();
        ViewHome.Open();
        ViewWidget.Init();
        SoundManage.PlayMain();
        Environment.Instance.ShowDefault();
    }

    public static void Open()
    {
        if (panel == null)
        {
            Init();
        }
        panel.SetActive(true);

        if (isFirstTime)
        {
            isFirstTime = false;
        }

        InitState();
        InitAnim();
        FinalShake();
    }

    private static void InitState()
    {
        // Running tweens are killed first so that they cannot overwrite the reset values.
        ch1.DOKill();
        ch2.DOKill();
        ch3.DOKill();
        logo.DOKill();
        start.DOKill();

        ch1.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -250);
        ch2.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -300);
        ch3.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -190);

        // Characters start at scale zero and the logo starts transparent at 8x scale. InitAnim
        // tweens them to their final state.
        ch3.localScale = ch2.localScale = ch1.localScale = Vector3.zero;
        logo_bg.color = new Color(1, 1, 1, 0);
        logo.localScale = new Vector3(8, 8, 8);
    }

    private static void InitAnim()
    {
        ch1.GetComponent<RectTransform>().DOAnchorPos(new Vector2(30, -39), 0.3f).SetDelay(0.1f);
        ch1.DOScale(1.1f, 0.3f).SetDelay(0.1f);
        ch2.GetComponent<RectTransform>().DOAnchorPos(new Vector2(205, -241), 0.25f).SetDelay(0.25f);
        ch2.DOScale(1, 0.25f).SetDelay(0.25f);
        ch3.GetComponent<RectTransform>().DOAnchorPos(new Vector2(-249, 207), 0.2f).SetDelay(0.38f);
        ch3.DOScale(1, 0.2f).SetDelay(0.38f);
        logo_bg.DOFade(1, 0.1f).SetDelay(0.58f);
        logo.DOScale(1, 0.1f).SetDelay(0.58f);

        root.DOShakePosition(0.1f, 5f, 50, 80f).OnComplete(() => {
            // The shake can leave the root offset, so it is snapped back to zero once the shake
            // finishes.
            root.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        }).SetDelay(0.68f);
    }

    private static void FinalShake()
    {
        // The pulse effect is added only once, even though Open can run many times.
        if (start.GetComponent<ImageEffect1>() == null)
        {
            ImageEffect1 ie = start.gameObject.AddComponent<ImageEffect1>();
            ie._speed = 80f;
            ie._scaleTo = 1.1f;
            ie._shadowScaleTo = 1.4f;
            ie._pulseTime = 1.2f;
        }
    }

    public static void Close()
    {
        panel.SetActive(false);
    }

    /// <summary>
    /// The value is used directly as the bar's fill amount, so it should be in the 0 to 1 range.
    /// </summary>
    public static void UpdateBar(float value)
    {
        progress_bar_value.fillAmount = value;
    }

}
