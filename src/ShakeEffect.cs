using UnityEngine;
using DG.Tweening;

/// <summary>
/// 按钮不停抖动，吸引点击
/// </summary>
public class ShakeEffect : MonoBehaviour
{
    /// <summary>
    /// Loops a punch-scale tween on the transform forever; OnDestroy kills it so no tween outlives
    /// the object.
    /// </summary>
    void Start()
    {
        transform.DOPunchScale(new Vector3(0.15f, 0.15f, 0), 0.6f, 4, 1).SetLoops(-1);
    }

    void OnDestroy()
    {
        transform.DOKill();
    }
}
