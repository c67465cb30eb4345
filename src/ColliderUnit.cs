/*
 * Gives an obstacle a remembered starting pose, an optional widget taken from the pool and
 * attached on top, and a knock-away animation. Start caches the transform, collider and pose
 * before placing the first widget, so Reset and HitFly depend on Start having run. Reset
 * re-enables the collider, restores the pose and places another widget. HitFly turns the collider
 * off and tweens the object away.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class ColliderUnit : Unit {

    protected Collider coll;
    public Transform self;
    Vector3 oriPos;
    Quaternion oriAngle;

    public string[] randomWidget;
    /// <summary>
    /// Local height in units at which a placed widget sits above this object's origin.
    /// </summary>
    public int widgetOffestY;


    public virtual void Start() {
        self = transform;
        coll = self.GetComponent<Collider>();
        oriPos = self.position;
        oriAngle = self.rotation;
        RandomWidget();
    }

    public override void Reset()
    {
        coll.enabled = true;
        self.position = oriPos;
        self.rotation = oriAngle;
        RandomWidget();
    }

    public void RandomWidget()
    {
        // An empty array places no widget. A widget from an earlier Start or Reset is not detached
        // here, so each Reset adds another child.
        if (randomWidget.Length > 0)
        {
            string wid = randomWidget[Random.Range(0, randomWidget.Length)];
            GameObject obj=ObjectPool.GetObsObj(wid);
            obj.transform.SetParent(self);
            obj.transform.localPosition=new Vector3(0, widgetOffestY, 0);
            obj.transform.localRotation=Quaternion.Euler(Vector3.zero);
        }
    }

    public virtual void HitFly()
    {
        coll.enabled = false;
        // Integer Random.Range excludes its maximum, so x is -4..3, y is 5..9 and z is 50..69. For
        // example, (2,7,60) moves the object by that offset and spins it by (20,70,600) degrees,
        // both over 0.5 s.
        Vector3 randomV = new Vector3(Random.Range(-4, 4), Random.Range(5, 10), Random.Range(50, 70));
        self.transform.DORotate(randomV * 10, 0.5f, RotateMode.FastBeyond360);
        self.transform.DOMove(randomV, 0.5f).SetRelative().OnComplete(Destroy);
    }
}
