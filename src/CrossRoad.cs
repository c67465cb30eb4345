/*
 * From level 4 on, sends one random pooled car across the road at this object's z the first time
 * the hero comes within 60 units. Reset re-arms the trigger.
 */
using UnityEngine;
using DG.Tweening;

public class CrossRoad :Unit
{

    public Transform self;
    public string[] car;

    bool isTrigger;
    int carSpeed = 4;

    public virtual void Start()
    {
        self = transform;
    }

    void Update()
    {
        if (GameAttribute.CurLevelID < 4)
        {
            return;
        }
        // isTrigger is set even when CarMove sends no car, so each crossing gets only one try
        // until Reset.
        if (!isTrigger && Vector3.Distance(self.position, HeroAgent.heroPos) < 60)
        {
            CarMove();
            isTrigger = true;
        }
    }

    void CarMove()
    {
        // If anything blocks a line across x from 10 to -10 at height 1 on this row, no car is
        // sent.
        if (Physics.Linecast(new Vector3(10, 1, self.position.z), new Vector3(-10, 1, self.position.z)))
        {
            return;
        }

        if (car.Length == 0)
        {
            return;
        }
        string ca = car[Random.Range(0, car.Length)];
        GameObject cap = ObjectPool.GetEnvObj(ca);
        // A car from the left starts at x=-12 turned 180 degrees and accelerates to x=12 over
        // carSpeed (4) seconds. A car from the right does the mirror path.
        bool isLeft = Random.Range(0, 2) == 0;
        if (isLeft)
        {
            cap.transform.position = new Vector3(-12, 0, self.position.z);
            cap.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            cap.transform.DOMoveX(12, carSpeed).SetEase(Ease.InCubic);
        }
        else
        {
            cap.transform.position = new Vector3(12, 0, self.position.z);
            cap.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            cap.transform.DOMoveX(-12, carSpeed).SetEase(Ease.InCubic);
        }
    }

    public override void Reset()
    {
        isTrigger = false;
    }
}
