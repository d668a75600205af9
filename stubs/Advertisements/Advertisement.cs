// Stand-in for Unity Ads (UnityEngine.Advertisements): a placement is ready when it is one of Placements (the
// service's default placements "video" and "rewardedVideo"; host-settable), and Show reports NextResult - Finished,
// as a viewer who watched the ad, unless the host or a test set another for the next show.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public Action<ShowResult> resultCallback { get; set; } }

    public static class Advertisement
    {
        public static readonly HashSet<string> Placements = new HashSet<string>();
        public static ShowResult NextResult { get; set; }

        static Advertisement()
        {
            EngineHost.Resetting += Defaults;
            Defaults();
        }

        static void Defaults()
        {
            Placements.Clear();
            Placements.UnionWith(new[] { "video", "rewardedVideo" });
            NextResult = ShowResult.Finished;
        }

        public static bool IsReady(string placementId) { return placementId != null && Placements.Contains(placementId); }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = IsReady(placementId) ? NextResult : ShowResult.Failed;
            NextResult = ShowResult.Finished;
            Debug.Log("Unity Ads " + placementId + ": " + result);
            if (options != null && options.resultCallback != null) options.resultCallback(result);
        }
    }
}
