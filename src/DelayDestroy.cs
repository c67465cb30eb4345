/*
 * Counts delay down by frame time; once it reaches zero, runs the optional callback and destroys
 * its GameObject.
 */
using UnityEngine;
using System;

public class DelayDestroy : MonoBehaviour {

    private Action callback;
    public float delay = 5;

    public void AddCallback(Action callback)
    {
        this.callback = callback;
    }

    void Update()
    {
        delay -= Time.deltaTime;
        if (delay <= 0)
        {
            if (callback != null)
             callback();
            Destroy(this.gameObject);
        }
    }
}
