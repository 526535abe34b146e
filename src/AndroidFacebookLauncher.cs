using UnityEngine;
using System;

public class AndroidFacebookLauncher {		
	/**
	 * Launch the facebook native app for the given URL.
	 *
	 * This behaves the same as Application.OpenURL except that it will attempt to launch the Facebook
	 * native app instead of a browser where applicable. If the facebook app is unavailable, it will use
	 * a browser.
	 * Returns whether a url was successfully launched.
	 */
	public static bool OpenUrl(string url) {
		bool didLaunchUrl = false;
		// On any platform other than Android nothing is launched and false is returned, so the
		// caller decides what to do instead.
		if (Application.platform == RuntimePlatform.Android) {
			didLaunchUrl = StartViewForFacebookAppUrl(url);
		}
		return didLaunchUrl;
	}

    /**
     * Attempt to start an view intent for the Facebook app aimed at the given URL.
     * Returns true if an activity is found and started, false otherwise.
     */
    private static bool StartViewForFacebookAppUrl(string url) {
		bool didLaunchUrl = false;

        // The intent names no package, so Android resolves it to whichever installed activity
        // handles the URI.
        AndroidJavaObject uriObj = CreateUriFromUriString(url);
        AndroidJavaObject intent = GetViewForData(uriObj);

        AndroidJavaObject unityPlayerActivity = GetUnityPlayerActivity();
        
        AndroidJavaObject packageManager = unityPlayerActivity.Call<AndroidJavaObject>("getPackageManager");

        // Checking for a handler first avoids the exception startActivity throws when no activity
        // can handle the intent.
        int activitiesCount = GetIntentActivitiesSize(packageManager, intent);

        if (activitiesCount > 0) {
            unityPlayerActivity.Call("startActivity", intent);
			didLaunchUrl = true;
        }

        return didLaunchUrl;
    }

    /**
     * Get the number of activities that can handle this intent.
     */
    static private int GetIntentActivitiesSize(AndroidJavaObject packageManager, AndroidJavaObject intentObject) {
        // Flags 0 returns every matching activity without filtering.
        AndroidJavaObject activities = packageManager.Call<AndroidJavaObject>("queryIntentActivities", intentObject, 0);
        int activitiesCount = activities.Call<int>("size");
        return activitiesCount;
    }

    /**
     * Creates a new Uri object from the given uri string.
     * @see: http://developer.android.com/reference/android/net/Uri.html#parse(java.lang.String)
     *
     * @param uriString the uri string. (uriString != null)
     * @return new uri object
     */
    static private AndroidJavaObject CreateUriFromUriString(string uriString) {
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        // Uri.parse does not validate the string, so a malformed URL still yields a Uri here.
        AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("parse", uriString);
        return uri;
    }

    static private AndroidJavaObject GetViewForData(AndroidJavaObject data) {
        // The arguments are passed as an object array so they bind to the Intent(String, Uri)
        // constructor.
        AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", 
			new object[]{ "android.intent.action.VIEW", data});
        return intent;
    }

    /**
     * Gets the current unity activity.
     *
     * @return the unity activity
     */
    static private AndroidJavaObject GetUnityPlayerActivity() {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com." + "unity3d.player.UnityPlayer");
        // currentActivity is the static field UnityPlayer exposes for the running activity, which
        // must be used to start other activities.
        AndroidJavaObject activityObject = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        return activityObject;
    }
}
