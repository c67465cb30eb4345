using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 客服. Shows the customer service text over the home screen and just hides on close.
/// </summary>
public class ViewCustomer
{
    static GameObject panel;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewCustomer");
        panel.transform.Find("content/btn_close").GetComponent<Button>().onClick.AddListener(Close);
    }

    public static void Open()
    {
        if (panel == null)
        {
            Init();
        }
        panel.SetActive(true);
    }

    static void Close()
    {
        panel.SetActive(false);
    }
}
