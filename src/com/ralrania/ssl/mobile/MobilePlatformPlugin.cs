/*
 * Static bridge to native code. GetLauncherURL calls a static Java method on an Android activity
 * class and returns its string; the using block releases the Java class handle afterward.
 */
using UnityEngine;



namespace com.ralrania.ssl.mobile {
	/// <summary>
	/// Provider any OS Function to Unity
	/// </summary>
	public static class MobilePlatformPlugin {
        public static string GetLauncherURL() {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.ralrania.ssl.unityandroidplugin.MainActivity"))
            {
                return jc.CallStatic<string>("GetLauncherURL");
            }
        }

		public static void SetNotificationDeviceToken(byte[] token)
        {
		}

    }
}
