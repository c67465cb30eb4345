/*
 * Makes a glow particle circle a rectangle's border. Add attaches the component and creates an
 * Image child, whose RectTransform is the particle, so Play must come after Add. Play builds four
 * corners from a start point and a size, places the particle on the first corner and chains
 * DOTween moves from corner to corner without end, while a separate looping tween spins the
 * particle.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 按钮光效：子节点 ButtonEffectParticle 沿矩形边框绕圈
/// </summary>
public class ButtonEffect : MonoBehaviour
{
    public enum EffectType
    {
        Square,
    }

    RectTransform particle;
    Vector2[] corners;
    float edgeTime;

    public static ButtonEffect Add(GameObject go)
    {
        ButtonEffect be = go.AddComponent<ButtonEffect>();
        GameObject p = new GameObject("ButtonEffectParticle");
        p.AddComponent<Image>();
        p.transform.SetParent(go.transform);
        p.transform.localScale = Vector3.one;
        be.particle = p.GetComponent<RectTransform>();
        return be;
    }

    /// <summary>
    /// Square：从 pos（矩形左下角）出发，沿 size 大小的矩形逆时针绕行，每条边用 time 秒；粒子自转 speed 度/秒
    /// </summary>
    public void Play(EffectType type, Vector2 size, Vector3 pos, float time, float speed)
    {
        Vector2 start = pos;
        // Corners run start, right of start, far corner, above start: with pos (0,0) and size
        // (100,40) they are (0,0), (100,0), (100,40), (0,40).
        corners = new Vector2[] { start, start + new Vector2(size.x, 0), start + size, start + new Vector2(0, size.y) };
        edgeTime = time;
        // Kills the tweens of an earlier Play, so a second call does not leave two move chains
        // running.
        particle.DOKill();
        particle.anchoredPosition = start;
        MoveTo(1);
        particle.DOLocalRotate(new Vector3(0, 0, 360), 360f / speed, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
    }

    void MoveTo(int i)
    {
        // Each finished edge starts the next one, and (i + 1) % 4 wraps corner 3 back to 0, so the
        // loop runs until the tweens are killed.
        particle.DOAnchorPos(corners[i], edgeTime).SetEase(Ease.Linear).OnComplete(() => MoveTo((i + 1) % 4));
    }

    void OnDestroy()
    {
        if (particle != null)
        {
            particle.DOKill();
        }
    }
}
