// Stand-in for the Facebook SDK for Unity (FB, FBResult, Facebook.HttpMethod): it initializes and signs nobody in; a login completes as not logged in, Graph API calls answer "not logged in".
using System.Collections.Generic;

namespace Facebook
{
	public enum HttpMethod
	{
		GET,
	}
}

// What the SDK hands to its callbacks: the answer's text, or the error.
public class FBResult
{
	readonly string text;
	readonly string error;

	public FBResult(string text, string error)
	{
		this.text = text;
		this.error = error;
	}

	public string Text { get { return text; } }
	public string Error { get { return error; } }
}

public delegate void InitDelegate();
public delegate void FacebookDelegate(FBResult result);

public static class FB
{
	const string NotLoggedIn = "not logged in";

	static bool isInitialized;

	public static bool IsInitialized { get { return isInitialized; } }

	// Nobody signs in here.
	public static bool IsLoggedIn { get { return false; } }

	public static string UserId { get { return string.Empty; } }

	public static void Init(InitDelegate onInitComplete)
	{
		isInitialized = true;
		if (onInitComplete != null)
			onInitComplete();
	}

	// App events: nothing is sent anywhere.
	public static void ActivateApp()
	{
	}

	// The login dialog closes without a session.
	public static void Login(string scope, FacebookDelegate callback)
	{
		if (callback != null)
			callback(new FBResult("{\"is_logged_in\":false}", null));
	}

	public static void Logout()
	{
	}

	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData)
	{
		if (callback != null)
			callback(new FBResult("{}", NotLoggedIn));
	}

	// Requests (invitations) and feed posts need a session.
	public static void AppRequest(string message, string[] to, FacebookDelegate callback)
	{
		if (callback != null)
			callback(new FBResult("{}", NotLoggedIn));
	}

	public static void Feed(string linkDescription, string picture, FacebookDelegate callback)
	{
		if (callback != null)
			callback(new FBResult("{}", NotLoggedIn));
	}
}
