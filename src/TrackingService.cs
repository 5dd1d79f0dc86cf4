/*
 * Sends analytics events and timings to the Android activity by passing the arguments to the named
 * Java method on UnityPlayer's current activity.
 */
using UnityEngine;

public class TrackingService
{
    public static void CallAndroidMethod(string methodName, params object[] args)
    {
        using (var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (var jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call(methodName, args);
            }
        }
    }

    public static void AnalyticLogEvents(string category, string action, string label, long logValue)
    {
        CallAndroidMethod("analyticLogEvents", category, action, label, logValue);
    }

    public static void AnalyticLogTiming(string category, long logValue, string name, string label)
    {
        // The argument order differs from AnalyticLogEvents: the value comes second here, and the
        // Java method receives the arguments in this order.
        CallAndroidMethod("analyticLogTiming", category, logValue, name, label);
    }
}
