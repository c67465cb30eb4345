/*
 * Shows a purchase dialog with two payment buttons. Open stores the product id, target id and
 * optional callback in static fields and pops the content in. Either button then passes these
 * values to DataShop.Buy, with the SMS button sending false and the channel button sending true.
 * Tapping the background only closes the dialog.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class ViewPayBox
{
    static GameObject panel;
    static GameObject content;
    static Text channelStr;

    static string pid;
    static int id;
    static UnityAction callback;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewPayBox");
        content = panel.transform.Find("content").gameObject;
        Button btn_bg = panel.transform.Find("bg").GetComponent<Button>();
        Button btn_sms = content.transform.Find("btn_sms").GetComponent<Button>();
        Button btn_channel = content.transform.Find("btn_channel").GetComponent<Button>();
        btn_bg.onClick.AddListener(Close);
        btn_sms.onClick.AddListener(ClickPaySMS);
        btn_channel.onClick.AddListener(ClickPayChannel);

        channelStr = btn_channel.transform.Find("Text").GetComponent<Text>();
    }

    public static void Open(string pidStr, int targetID, UnityAction func = null)
    {
        if (panel == null)
            Init();

        panel.SetActive(true);
        content.transform.localScale = Vector3.one;
        // From() animates from zero up to full scale, and Restart(true) replays it from the start
        // on every Open.
        content.transform.DOScale(Vector3.zero, 0.2f).From().SetUpdate(true).Restart(true);
        channelStr.text = AndroidInterface.Instance.GetPayTitleStr();

        pid = pidStr;
        id = targetID;
        callback = func;
    }

    static void Close()
    {
        panel.SetActive(false);
    }

    static void ClickPaySMS()
    {
        // The delegate passed on combines the caller's callback with Close and invokes them in
        // that order; a null callback leaves just Close.
        DataShop.Buy(pid, false, id, callback + Close);
    }

    static void ClickPayChannel()
    {
        DataShop.Buy(pid, true, id, callback + Close);
    }
}
