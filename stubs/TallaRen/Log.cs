// Stand-in for the TallaRen SDK's log helper: writes through UnityEngine.Debug.
using System;
using UnityEngine;

namespace TallaRen
{
	public class Log
	{
		public static void i(string tag, string msg)
		{
			Debug.Log(tag + ": " + msg);
		}

		public static void w(Exception e)
		{
			Debug.LogWarning(e.ToString());
		}
	}
}
