// Stand-in for Unity Ads (UnityEngine.Advertisements): a placement is ready for any non-empty placement id, and
// Show reports Finished, as a viewer who watched the ad (Failed for an empty id).
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback { get; set; } }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) { return !string.IsNullOrEmpty(placementId); }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("Unity Ads " + placementId + ": " + result);
            if (options != null && options.resultCallback != null) options.resultCallback(result);
        }
    }
}
