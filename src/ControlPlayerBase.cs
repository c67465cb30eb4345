/*
 * Base for a player object that swaps between a normal model and an evolved mesh. Init must run
 * first because it sets the model, the mesh and the HeroController. StartEvolve runs a timed
 * coroutine: it raises the player, swaps to the mesh and its Animator, drops back, shakes the
 * camera and knocks away every ColliderUnit within 20 units. After that it waits 0.5 s and returns
 * control. isEvolveing stays true for that whole span. Degenerate swaps back to the normal model,
 * and subclasses supply Die.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
public abstract class ControlPlayerBase : MonoBehaviour
{
    public HeroController controller;
    public GameObject model;
    public GameObject modelMesh;
    public bool isEvolveing=false;
    public virtual float DieDistance { set; get; }
    protected bool isDie=false;

    public bool IsDie
    {
        get { return isDie; }
    }

    public virtual void Init(GameObject model, GameObject modelMesh)
    {
        this.model = model;
        this.modelMesh = modelMesh;
        controller = this.GetComponent<HeroController>();
    }

    public void StartEvolve()
    {
        StartCoroutine(IEEvolve());
    }

    IEnumerator IEEvolve()
    {
        isEvolveing = true;

        SoundManage.PlaySound("evolve");
        Effect.Play("Smoke_Evo", transform.position);
        // Input stays off for the whole sequence, about 1.05 s, and is turned back on near the
        // end.
        controller.SetEnable(false);
        transform.DOMoveY(7, 0.4f);
        // The wait matches the 0.4 s rise, so the model swap happens at the top of the jump.
        yield return new WaitForSeconds(0.4f);
        modelMesh.SetActive(true);
        model.SetActive(false);
        controller.SetAnimator(modelMesh.GetComponent<Animator>());
        controller.PlayAnimation("evo");
        transform.DOLocalMoveY(0, 0.2f);
        // This waits 0.15 s, shorter than the 0.2 s drop tween, so the shake and crack effect
        // start just before the player lands.
        yield return new WaitForSeconds(0.15f);
        GameCamera.Instance.Shake(0.35f,0.6f);
        Effect.Play("Exo_Crack", new Vector3(transform.position.x,0.1f,transform.position.z+0.8f));
        // Any collider within a 20-unit sphere whose object has a ColliderUnit is sent flying by
        // HitFly, which also disables its collider.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, 20f);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            if (hitColliders[i].GetComponent<ColliderUnit>())
            {
                hitColliders[i].GetComponent<ColliderUnit>().HitFly();
            }
        }
        yield return new WaitForSeconds(0.5f);
        controller.SetEnable(true);
        isEvolveing = false;
    }

    public void Degenerate()
    {
        modelMesh.SetActive(false);
        model.SetActive(true);
        controller.SetAnimator(model.GetComponent<Animator>());
        controller.PlayAnimation("run");
        // The smoke object is parented to the player at its origin, so it follows the player as it
        // moves.
        GameObject eff=Effect.GetEffectObj("Smoke_End");
        eff.transform.SetParent(transform);
        eff.transform.localPosition = Vector3.zero;
    }

    public abstract void Die();
}
