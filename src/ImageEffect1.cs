/*
 * Makes an image breathe: it scales between 1 and _scaleTo and back, while a child copy of its
 * sprite grows to _shadowScaleTo, fades out and restarts every _pulseTime, spinning steadily.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 图片呼吸效果：自身在 1 和 _scaleTo 之间缩放；一个影子放大到 _shadowScaleTo 并淡出，同时以 _speed 度/秒旋转
/// </summary>
public class ImageEffect1 : MonoBehaviour
{
    public float _speed = 50f;
    public float _scaleTo = 1.1f;
    public float _shadowScaleTo = 1.3f;
    public float _pulseTime = 1f;

    Transform shadow;

    void Start()
    {
        // Each yoyo half lasts _pulseTime / 2, so one full pulse takes _pulseTime.
        transform.DOScale(new Vector3(_scaleTo, _scaleTo, 1), _pulseTime / 2).SetLoops(-1, LoopType.Yoyo);

        shadow = new GameObject("shadow").transform;
        shadow.SetParent(transform);
        shadow.localPosition = Vector3.zero;
        shadow.localScale = Vector3.one;
        Image image = shadow.gameObject.AddComponent<Image>();
        Image self = GetComponent<Image>();
        if (self != null)
        {
            image.sprite = self.sprite;
        }
        shadow.DOScale(new Vector3(_shadowScaleTo, _shadowScaleTo, 1), _pulseTime).SetLoops(-1);
        image.DOFade(0, _pulseTime).SetLoops(-1);
        // One turn takes 360 / _speed seconds, 7.2 s at the default 50.
        shadow.DOLocalRotate(new Vector3(0, 0, 360), 360f / _speed, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
    }

    void OnDestroy()
    {
        transform.DOKill();
        if (shadow != null)
        {
            shadow.DOKill();
            // The fade is a tween on the Image, so killing the shadow's transform alone would
            // leave it running.
            shadow.GetComponent<Image>().DOKill();
        }
    }
}
