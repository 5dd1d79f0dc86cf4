/*
 * Bridges to the Android side. Each wrapper gets the current activity from UnityPlayer and calls a
 * Java method by name with no arguments, and the using blocks release the Java references
 * afterwards. CheckInternetConnection does the same but reads back a boolean.
 */
using UnityEngine;

public class StaticInterop
{
    public static void CallAndroidMethod(string methodName)
    {
        using (var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (var jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call(methodName);
            }
        }
    }

    public static void ShowLeaderboard()
    {
        CallAndroidMethod("gotoLeaderboard");
    }

    public static void ShowPopupAds()
    {
        CallAndroidMethod("showPopupAds");
    }

    public static void ShowBannerAds()
    {
        CallAndroidMethod("showBannerAds");
    }

    public static void StopBannerAds()
    {
        CallAndroidMethod("hideBannerAds");
    }

    public static void RatingGame()
    {
        CallAndroidMethod("ratingGame");
    }

    public static void EndGame()
    {
        CallAndroidMethod("endGame");
    }

    public static void GetFacebookID()
    {
        // Only triggers the Java method; no ID comes back through this call.
        CallAndroidMethod("getFacebookID");
    }

    public static bool CheckInternetConnection()
    {
        using (var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (var activityObject = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                return activityObject.Call<bool>("checkInternetConnection");
            }
        }
    }
}
