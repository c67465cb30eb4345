/*
 * Runs the settings panel, whose buttons each flip one SoundManage flag and then redraw all three
 * labels from SoundManage, so the labels show what SoundManage reports rather than a local copy.
 * The panel is built on the first Open and refreshed on every Open. Closing it reopens the home
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 设置. Switches sound, music and vibration on and off; SoundManage keeps and reads them.
/// </summary>
public class ViewSetting
{
    static GameObject panel;
    static Text soundLabel;
    static Text musicLabel;
    static Text vibrateLabel;

    static void Init()
    {
        panel = ViewRoot.GetPanel("ViewSetting");
        Transform content = panel.transform.Find("content");
        content.Find("btn_close").GetComponent<Button>().onClick.AddListener(Close);
        // Each button reads the current flag and writes its inverse, then calls Refresh. The
        // labels Refresh writes are found later in this same Init, before any click can arrive.
        content.Find("btn_sound").GetComponent<Button>().onClick.AddListener(() => { SoundManage.SetSound(!SoundManage.isSoundEnable()); Refresh(); });
        content.Find("btn_music").GetComponent<Button>().onClick.AddListener(() => { SoundManage.SetMusic(!SoundManage.isMusicEnable()); Refresh(); });
        content.Find("btn_vibrate").GetComponent<Button>().onClick.AddListener(() => { SoundManage.SetVibrate(!SoundManage.isVibrateEnable()); Refresh(); });
        soundLabel = content.Find("btn_sound/value").GetComponent<Text>();
        musicLabel = content.Find("btn_music/value").GetComponent<Text>();
        vibrateLabel = content.Find("btn_vibrate/value").GetComponent<Text>();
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
        soundLabel.text = SoundManage.isSoundEnable() ? "开" : "关";
        musicLabel.text = SoundManage.isMusicEnable() ? "开" : "关";
        vibrateLabel.text = SoundManage.isVibrateEnable() ? "开" : "关";
    }

    static void Close()
    {
        panel.SetActive(false);
        ViewHome.Open();
    }
}
