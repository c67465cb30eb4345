/*
 * Actions queued from any thread under a lock run in the next Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 把其他线程（平台回调）的工作排到主线程，在下一帧的 Update 里执行。
/// </summary>
public class Loom : MonoBehaviour
{
	static readonly List<Action> queue = new List<Action>();

	public static void QueueOnMainThread(Action action)
	{
		lock (queue)
			queue.Add(action);
	}

	void Update()
	{
		Action[] actions;
		lock (queue)
		{
			// The copy runs outside the lock, so actions can queue more.
			actions = queue.ToArray();
			queue.Clear();
		}
		foreach (Action action in actions)
			action();
	}
}
