// Stand-in for the Android side (device, carrier, billing channel): no SIM card, billing answers unpaid.
using System;
using UnityEngine;

public class AndroidInterface
{
	public static readonly AndroidInterface Instance = new AndroidInterface();

	/// <summary>Set only by a test's own call: billing then answers paid. Nothing in the game sets it.</summary>
	public static bool TestPaid;

	public void GamePause()
	{
		Debug.Log("AndroidInterface.GamePause");
	}

	public string GetPayTitleStr()
	{
		return "渠道支付";
	}

	public bool ISUnicom()
	{
		return false;
	}

	public void Vibrate(long ms)
	{
		Debug.Log("AndroidInterface.Vibrate " + ms + "ms");
	}

	/// <summary>Bills pid through SMS (channel false) or the pay channel (true); done(paid) on the calling thread.</summary>
	public void Pay(string pid, bool channel, Action<bool> done)
	{
		Debug.Log("AndroidInterface.Pay " + pid + (channel ? " channel" : " sms") + (TestPaid ? ": paid" : ": unpaid"));
		if (done != null)
			done(TestPaid);
	}
}
