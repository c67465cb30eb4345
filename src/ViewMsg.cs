/*
 * Shows a message box with a title, a text and an OK button. The box is built once and reused.
 * Each Open replaces the text and any callback not yet run, and OK hides the box and runs the
 * stored callback once.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 提示框：标题、内容和确定按钮，确定后执行可选回调
/// </summary>
public class ViewMsg
{
    static GameObject panel;
    static Text title;
    static Text msg;
    static UnityAction callback;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewMsg");
        title = panel.transform.Find("content/title").GetComponent<Text>();
        msg = panel.transform.Find("content/msg").GetComponent<Text>();
        panel.transform.Find("content/btn_ok").GetComponent<Button>().onClick.AddListener(Close);
    }

    /// <summary>
    /// The message comes before the title in both overloads.
    /// </summary>
    public static void Open(string msgStr, string titleStr)
    {
        Open(msgStr, null, titleStr);
    }

    public static void Open(string msgStr, UnityAction onOk, string titleStr)
    {
        if (panel == null)
        {
            Init();
        }
        panel.SetActive(true);
        msg.text = msgStr;
        title.text = titleStr;
        callback = onOk;
    }

    static void Close()
    {
        panel.SetActive(false);
        UnityAction call = callback;
        // Cleared before calling, so a callback that opens another message keeps that message's
        // own callback.
        callback = null;
        if (call != null)
        {
            call();
        }
    }
}
