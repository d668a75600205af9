// Stand-in for the anti-cheat toolkit's obscured-cheating detector (CodeStage.AntiCheat.Detectors):
// once started, the first obscured value found altered in memory calls the callback, then the
// detector stops. Its state is dropped when the engine host resets.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
	public static class ObscuredCheatingDetector
	{
		private static Action s_callback;

		static ObscuredCheatingDetector() { EngineHost.Resetting += () => s_callback = null; }

		public static void StartDetection(Action callback) { s_callback = callback; }

		/// <summary>Called by an obscured value whose decoy no longer matches; does nothing unless running.</summary>
		internal static void Detected()
		{
			Action callback = s_callback;
			if (callback == null) return;
			s_callback = null;
			Debug.LogWarning("Obscured value altered in memory");
			callback();
		}
	}
}
