// Stand-in for the Umeng analytics SDK: every event becomes a log line.
using UnityEngine;

namespace Umeng
{
	public class GA
	{
		public static void Use(string item, int amount, double price) { Debug.Log("Umeng.GA.Use " + item + " x" + amount + " price " + price); }

		public static void StartLevel(string level) { Debug.Log("Umeng.GA.StartLevel " + level); }

		public static void FinishLevel(string level) { Debug.Log("Umeng.GA.FinishLevel " + level); }

		public static void FailLevel(string level) { Debug.Log("Umeng.GA.FailLevel " + level); }
	}

	public class Analytics
	{
		public static void Event(string eventId) { Debug.Log("Umeng.Analytics.Event " + eventId); }

		public static void Event(string eventId, string label) { Debug.Log("Umeng.Analytics.Event " + eventId + " " + label); }
	}
}
