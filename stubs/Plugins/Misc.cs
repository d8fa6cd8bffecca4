// Stand-ins for the small services: AppLovin ads, Unity Ads' ShowResult, Unity Analytics, the
// Xft weapon trail, and the namespaces the game imports without using (CnControls,
// com.ootii.Messages). Calls are recorded; no ad is shown and nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class AppLovin
{
    // Stand-in only: how many times a rewarded ad was asked to load.
    public static int rewardedInterstitialLoads;

    public static void LoadRewardedInterstitial()
    {
        rewardedInterstitialLoads++;
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        // Stand-in only: every custom event sent, in order, with a copy of its data.
        public static readonly List<(string name, Dictionary<string, object> data)> events = new List<(string name, Dictionary<string, object> data)>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add((customEventName, eventData == null ? null : new Dictionary<string, object>(eventData)));
            return AnalyticsResult.Ok;
        }
    }
}

namespace Xft
{
    public class XWeaponTrail : MonoBehaviour
    {
        public GameObject mMeshObj;
    }
}

// An empty namespace does not reach another assembly, so each holds one internal marker type.
namespace CnControls
{
    internal static class NamespaceMarker
    {
    }
}

namespace com.ootii.Messages
{
    internal static class NamespaceMarker
    {
    }
}
