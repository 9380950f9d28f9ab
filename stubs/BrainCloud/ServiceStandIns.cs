// Not part of any outside SDK: plumbing shared by the stand-ins for the outside services (brainCloud,
// Facebook, Game Center through Social, Unity Ads, Firebase Analytics). Their answers are queued and
// delivered at the end of a later frame, as answers over the network arrive; Reset forgets every one of
// those stand-ins' state (StandInEngine.Reset calls it).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class ServiceStandIns
    {
        private static readonly List<KeyValuePair<int, Action>> s_pending = new List<KeyValuePair<int, Action>>();

        static ServiceStandIns()
        {
            StandInEngine.EndOfFrame += RunDue;
        }

        /// <summary>Runs answer at the end of the next frame that starts after this call (never the current one).</summary>
        internal static void Later(Action answer)
        {
            s_pending.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
        }

        private static void RunDue()
        {
            int frame = Time.frameCount;
            List<KeyValuePair<int, Action>> due = s_pending.FindAll(p => p.Key < frame);
            s_pending.RemoveAll(p => p.Key < frame);
            foreach (KeyValuePair<int, Action> pending in due)
            {
                try
                {
                    pending.Value();
                }
                catch (Exception e)
                {
                    // An exception in a game callback is logged and the frame carries on, as in Unity.
                    StandInEngine.LogException(e);
                }
            }
        }

        internal static void Reset()
        {
            s_pending.Clear();
            BrainCloud.BrainCloudServerStandIn.Reset();
            Facebook.Unity.FB.StandInReset();
            Social.StandInReset();
            Advertisements.Advertisement.StandInReset();
            Firebase.Analytics.FirebaseAnalytics.StandInReset();
        }
    }
}
