using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// 对象池: scene objects by prefab name. Env objects come from Resources/Scene/Env, obstacles from
/// Scene/Obs and special ones (key points, goal, bosses) from Scene/Spe.
/// </summary>
public class ObjectPool
{
    static Transform root;

    static List<GameObject> objList = new List<GameObject>();

    //英雄身后多远的物体可以回收
    static float recoveryDis = 20;

    public static void Init()
    {
        if (root == null)
        {
            root = new GameObject("ObjectPool").transform;
        }
    }

    public static GameObject GetEnvObj(string name)
    {
        return GetObj("Scene/Env/", name);
    }

    public static GameObject GetObsObj(string name)
    {
        return GetObj("Scene/Obs/", name);
    }

    public static GameObject GetSpeObj(string name)
    {
        return GetObj("Scene/Spe/", name);
    }

    /// <summary>
    /// A hidden object of the same name is used again, and so is one left behind the hero, which
    /// keeps endless runs from growing the pool.
    /// </summary>
    static GameObject GetObj(string path, string name)
    {
        Init();
        objList.RemoveAll(o => o == null);
        float behindZ = HeroAgent.tran != null ? HeroAgent.heroPos.z - recoveryDis : float.MinValue;
        for (int i = 0; i < objList.Count; i++)
        {
            GameObject obj = objList[i];
            if (obj.name == name && (!obj.activeSelf || obj.transform.position.z < behindZ))
            {
                Recovery(obj);
                obj.SetActive(true);
                return obj;
            }
        }
        GameObject newObj = GameObject.Instantiate(Resources.Load<GameObject>(path + name));
        // SimpleAI and the hero tell objects apart by name, so the "(Clone)" suffix goes.
        newObj.name = name;
        newObj.transform.SetParent(root);
        objList.Add(newObj);
        return newObj;
    }

    /// <summary>
    /// 回收: hides the object, stops its tweens, puts it back under the pool and resets its unit.
    /// </summary>
    public static void Recovery(GameObject obj)
    {
        obj.transform.DOKill();
        obj.SetActive(false);
        obj.transform.SetParent(root);
        Unit unit = obj.GetComponent<Unit>();
        // A ColliderUnit that has not run Start yet has no spawn pose to go back to.
        ColliderUnit colliderUnit = unit as ColliderUnit;
        if (unit != null && (colliderUnit == null || colliderUnit.self != null))
        {
            unit.Reset();
        }
    }

    public static void RecoveryAll()
    {
        objList.RemoveAll(o => o == null);
        for (int i = 0; i < objList.Count; i++)
        {
            Recovery(objList[i]);
        }
    }
}
