/*
 * Sends numeric tracking event ids to a method on the current Android activity. Constants and an
 * enum name the ids, and the enum overload casts its key to int before calling the int overload.
 */
using UnityEngine;

public static class PartyTrackHandler {
	public const int EVENT_RegisterUser = 40184;
	public const int EVENT_CompletedTutorial = 40185;
	public const int EVENT_AchievedLV5 = 40186;
	public const int EVENT_AchievedLV10 = 40187;

	/// <summary>
	/// Each enum member takes its value from an event constant. For example, NickGachaInput equals
	/// EVENT_RegisterUser, 40184.
	/// </summary>
	public enum ePartyTrackKey
	{
		NickGachaInput = EVENT_RegisterUser,	// 닉네임을 정해 가입을 마쳤다
	}

	public static void SetEvent_PartyTrack(ePartyTrackKey key)
	{
		SetEvent_PartyTrack((int)key);
	}

	public static void SetEvent_PartyTrack(int index) 
	{
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject java = unity.GetStatic<AndroidJavaObject>("currentActivity");
		
		// The id crosses to Java as decimal text. For example, 40184 is sent as "40184".
		java.Call("SetEvent_PartyTrack", index.ToString()); 
	}
}
