// Stand-in for UnityEngine.Advertisements (Unity Ads, not rebuilt): no ad is ready and a shown ad reports Failed, unless a test sets TestResult.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        // set by a test: ads are ready and every shown ad ends with this result
        public static ShowResult? TestResult;
        public static readonly List<string> Shown = new List<string>();
        public static string GameId { get; private set; }
        public static void Initialize(string gameId) => GameId = gameId;
        public static bool IsReady() => IsReady(null);
        public static bool IsReady(string placementId) => TestResult.HasValue;
        public static void Show(ShowOptions showOptions) => Show(null, showOptions);
        public static void Show(string placementId, ShowOptions showOptions)
        {
            bool ready = IsReady(placementId);
            if (ready) Shown.Add(placementId ?? "");
            showOptions?.resultCallback?.Invoke(ready ? TestResult.Value : ShowResult.Failed);
        }
    }
}
