/*
 * Sends account events to methods on the current Android activity. Each method looks up
 * UnityPlayer.currentActivity and calls an activity method with a string array whose order the
 * Java side depends on. FB.UserId is sent only when FB.IsLoggedIn; otherwise an empty string takes
 * its place.
 */
using UnityEngine;

public static class MATHandler {
	public const string Event_AccountLevel = "Account_Level";
	public static void Login()
	{
		// The "Installed" key marks whether Login ran before. On the first run, the key is created
		// and "" is sent; on every later run, the key exists and "true" is sent.
		bool installed = true;
		if (!PlayerPrefs.HasKey("Installed"))
		{
			PlayerPrefs.SetInt("Installed", 1);
			installed = false;
		}

		// The activity is looked up again on every call rather than cached.
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject java = unity.GetStatic<AndroidJavaObject>("currentActivity");

		// The array order is id, nickname, FB user id, installed flag, and the Java method reads
		// it by position.
		string[] arr = new string[4];
		arr[0] = AccountInfo.UniqueIdentifier;
		arr[1] = Singleton<AccountInfo>.instance.Account.NickName;
		arr[2] = FB.IsLoggedIn ? FB.UserId : string.Empty;
		arr[3] = installed ? "true" : "";

		java.Call("MATLogin", arr);
	}
	
	public static void CompletedTutorial()
	{
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject java = unity.GetStatic<AndroidJavaObject>("currentActivity");
		
		string[] arr = new string[2];
		arr[0] = AccountInfo.UniqueIdentifier;
		arr[1] = FB.IsLoggedIn ? FB.UserId : string.Empty;

		java.Call("MATCompleteTutorial", arr);
	}
	
	public static void EventAttribute(string EventName, int Value)
	{
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject java = unity.GetStatic<AndroidJavaObject>("currentActivity");
		
		string[] arr = new string[4];
		arr[0] = AccountInfo.UniqueIdentifier;
		arr[1] = FB.IsLoggedIn ? FB.UserId : string.Empty;
		arr[2] = EventName;
		// The value is sent as its decimal text. For example, 5 becomes "5".
		arr[3] = Value.ToString();

		java.Call("MATEventAttribute", arr);
	}
}
