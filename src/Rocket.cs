/*
 * Homing projectile. While a target is set, each Update aims 0.8 above the target. Beyond 1 unit
 * it starts a fresh two-second DOMove and a facing tween. Once within 1 unit it spawns
 * Effect/Game_rocketHit, parents it to the target, invokes the callback and destroys itself.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class Rocket : MonoBehaviour {

    private Transform target;
    private Action callback;

    public void SetTarget(Transform target,Action callback = null) {
        this.target = target;
        this.callback = callback;

     
    }

    void Update()
    {
        if (target != null)
        {
            Vector3 pos = target.position + new Vector3(0, 0.8f, 0);
            if (Vector3.Distance(pos, transform.position) >= 1)
            {
               transform.DOMove(pos, 2);
               transform.DOLookAt(pos, 0.1f);
            }
            else
            { 
              GameObject prefabEffect = Resources.Load<GameObject>("Effect/Game_rocketHit");
              GameObject effect = Instantiate(prefabEffect);
              effect.transform.position = target.transform.position + new Vector3(0, 0.5f, 0);
              effect.transform.SetParent(target);

              if (callback != null)
              {
                  callback();
              }

              Destroy(this.gameObject);

            }

        }
    }
}
