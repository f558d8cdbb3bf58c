using UnityEngine;
using System;


public static class AppSettings
{
		#if UNITY_IPHONE
	public static string version {
			get {
					var v = UnityEngine.iOS.Device.systemVersion.Split (new char[] { '.' });
					int rV;
					if (!int.TryParse (v [0], out rV))
							return null;
					return rV.ToString ();
			}
	}
    #elif UNITY_ANDROID
    public static string version {
			get {
					AndroidJavaObject pkgInfo = GetPackageInfo ();
					return pkgInfo.Get<String> ("versionName");
			}
    }
		#endif

#if UNITY_IPHONE
	public static int buildNumber {
			get {
					string[] version = UnityEngine.iOS.Device.systemVersion.Split (new char[] { '.' });
					int num, buildNum = 0;
					if (version.Length >= 2 && Int32.TryParse (version [1], out num))
							buildNum = num;
					if (version.Length >= 3 && Int32.TryParse (version [2], out num))
							buildNum = num;

					return buildNum;
			}
	}
    #elif UNITY_ANDROID
    public static int buildNumber {
			get {
					AndroidJavaObject pkgInfo = GetPackageInfo ();
					return pkgInfo.Get<int> ("versionCode");

			}
    }
		#endif

#if UNITY_IPHONE
	public static int applicationIconBadgeNumber {
			get {
					return UnityEngine.iOS.NotificationServices.applicationIconBadgeNumber;
			}
			set {
					UnityEngine.iOS.NotificationServices.ClearLocalNotifications ();
					UnityEngine.iOS.NotificationServices.ClearRemoteNotifications ();
					UnityEngine.iOS.NotificationServices.applicationIconBadgeNumber = value;
			}
	}
    #elif UNITY_ANDROID
    public static int applicationIconBadgeNumber {
			get {
					return 0;
			}
			set {
			}
    }
		#endif

#if UNITY_IPHONE
	public static string bundleIdentifier {
			get {
					string packageName = UnityEngine.iOS.Device.generation.ToString () + "-" + UnityEngine.iOS.Device.systemName + "-" + UnityEngine.iOS.Device.systemVersion;
					return packageName;

			}
	}
    #elif UNITY_ANDROID
    public static string bundleIdentifier {
			get {
					return GetPackageInfo ().Get<String> ("packageName");
			}
    }
		#endif

    #if UNITY_ANDROID
    static AndroidJavaObject GetPackageInfo(){
			AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = up.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext");
			AndroidJavaObject pm = context.Call<AndroidJavaObject>("getPackageManager");
			string packageName = context.Call<String> ("getPackageName");
			return pm.Call<AndroidJavaObject> ("getPackageInfo", packageName, 0);
		}
		#endif
}
