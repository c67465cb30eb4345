/*
 * Drives the Animator through a walk, a perform, and then another perform every 12 seconds until
 * stopped. PlayMain restarts this sequence, and Stop ends it and returns to idle.
 */
using System.Collections;

using System.Collections.Generic;

using DG.Tweening;

using UnityEngine;

using UnityEngine.UI;

public class RoleAni : MonoBehaviour
{

	Animator animator;

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}
	public void PlayMain(){
		// Stopping first keeps repeated calls from running two trigger loops at once.
		StopAllCoroutines();
		StartCoroutine(PlayPos());
	}
	public void PlayRun(){
		animator.Play ("idle_run");
	}
	IEnumerator PlayPos()
	{
		animator.SetTrigger ("walk");
		yield return new WaitForSeconds(2);
		animator.SetTrigger("perform");
		StartCoroutine(PalyLoop());
	}
	IEnumerator PalyLoop()
	{
		yield return new WaitForSeconds (12);
		animator.SetTrigger ("perform");
		// Each pass starts a new coroutine, so the loop runs until StopAllCoroutines is called.
		StartCoroutine(PalyLoop());

	}
	public void Stop ()
	{
		Debug.Log (transform.parent + " Stop");
		StopAllCoroutines ();
		animator.Play ("idle");
	}
}
