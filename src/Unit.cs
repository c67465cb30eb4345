using UnityEngine;

/// <summary>
/// Base of every pooled scene object (obstacles, crossings, monsters, coins, pick-ups).
/// </summary>
public class Unit : MonoBehaviour {

    /// <summary>
    /// Puts the unit back to how it started; the pool calls it whenever the unit is recovered.
    /// </summary>
    public virtual void Reset()
    {
    }

    /// <summary>
    /// 回收到对象池
    /// </summary>
    public void Destroy()
    {
        ObjectPool.Recovery(gameObject);
    }
}
