// Stand-in for Unity's analytics and ads services (UnityEngine.Analytics, UnityEngine.Advertisements):
// the services are not on this machine; each call logs one line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = null == eventData ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("[Analytics] " + customEventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed, Skipped, Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static ShowResult NextResult = ShowResult.Finished;
        public static bool Ready = true;

        public static bool IsReady()
        {
            return Ready;
        }

        public static bool IsReady(string placementId)
        {
            return Ready;
        }

        // Nothing is shown while no ad is ready; a show with a callback then gets Failed.
        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = ShowResult.Failed;
            if (Ready)
            {
                result = NextResult;
                Debug.Log("[Advertisement] Show " + placementId + " -> " + result);
            }

            if (null != options && null != options.resultCallback)
                UnityHost.NextFrame(() => options.resultCallback(result));
        }
    }
}
