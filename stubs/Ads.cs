// Stand-in for Unity Ads (UnityEngine.Advertisements), written for this project: an ad is always
// ready, showing one prints a line and reports it finished.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool IsReady() => true;

        public static void Show(ShowOptions options)
        {
            Host.Print("Advertisement: an ad was shown");
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
