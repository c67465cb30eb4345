using UnityEngine;

/// <summary>
/// 特效 (Resources/Effect): each prefab removes itself (DelayDestroy).
/// </summary>
public class Effect
{
    public static GameObject GetEffectObj(string name)
    {
        return GameObject.Instantiate(Resources.Load<GameObject>("Effect/" + name));
    }

    public static void Play(string name, Vector3 pos)
    {
        GetEffectObj(name).transform.position = pos;
    }
}
