/*
 * Gives static code access to coroutines through the one scene instance that Awake stores, so
 * nothing may be started before that object has woken. The game runner slot tracks one coroutine
 * and stops the previous one before it starts another.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 协程运行器：让静态类（界面、AI、生成器）也能开协程。GameRunner 同一时间只跑一个（生成器）。
/// </summary>
public class CoroutineRunner : MonoBehaviour
{
	public static CoroutineRunner Instance { get; private set; }

	static Coroutine gameRunner;

	void Awake()
	{
		Instance = this;
	}

	public static Coroutine StartCoroutineRunner(IEnumerator routine)
	{
		return Instance.StartCoroutine(routine);
	}

	public static void StopRunner(Coroutine coroutine)
	{
		if (coroutine != null)
			Instance.StopCoroutine(coroutine);
	}

	public static void StartGameRunner(IEnumerator routine)
	{
		StopGameRunner();
		gameRunner = Instance.StartCoroutine(routine);
	}

	public static void StopGameRunner()
	{
		StopRunner(gameRunner);
		gameRunner = null;
	}
}
