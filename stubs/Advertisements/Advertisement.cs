// Stand-in for legacy Unity Ads (UnityEngine.Advertisements). No ad is ready unless a test makes one
// ready with Advertisement.StandInMakeReady (the stand-in's own control), which also sets the result the
// next Show reports. Show answers through resultCallback on a later frame and uses up the ready ad;
// showing while none is ready reports Failed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static bool s_ready;
        private static ShowResult s_nextResult;

        /// <summary>Whether an ad is ready (one ad serves every placement).</summary>
        public static bool IsReady()
        {
            return s_ready;
        }

        public static bool IsReady(string placementId)
        {
            return s_ready;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = s_ready ? s_nextResult : ShowResult.Failed;
            s_ready = false;
            ServiceStandIns.Later(() =>
            {
                if (options != null && options.resultCallback != null)
                {
                    options.resultCallback(result);
                }
            });
        }

        #region The stand-in's own controls (not Unity Ads API)
        /// <summary>Makes an ad ready; the next Show reports result.</summary>
        public static void StandInMakeReady(ShowResult result)
        {
            s_ready = true;
            s_nextResult = result;
        }

        internal static void StandInReset()
        {
            s_ready = false;
            s_nextResult = ShowResult.Failed;
        }
        #endregion
    }
}
