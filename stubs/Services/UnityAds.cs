// Stand-in for Unity Ads (UnityEngine.Advertisements): initializes at once; every ad shown finishes.
using System;

namespace UnityEngine.Advertisements
{
	/// <summary>
	/// Show reports Finished even before Initialize, where Unity Ads fails a placement that is not
	/// ready.
	/// </summary>
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool debugMode;
		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId, bool testMode) { isInitialized = true; }
		public static bool IsReady(string placementId) { return isInitialized; }

		public static void Show(string placementId, ShowOptions options)
		{
			options.resultCallback?.Invoke(ShowResult.Finished);
		}
	}
}
