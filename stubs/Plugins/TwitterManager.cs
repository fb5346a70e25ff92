// Stand-in for the Twitter sign-in and posting service, which is not here: the request token is made
// up and authorised without asking anyone, the token is kept in PlayerPrefs, and a tweet is only logged.
using System;
using UnityEngine;

public class TwitterManager : MonoBehaviour
{
	const string PREF_TOKEN = "twitter_access_token";

	static TwitterManager __instance;
	public static TwitterManager instance
	{
		get
		{
			if (!__instance)
			{
				__instance = GameObject.FindObjectOfType<TwitterManager>();
				if (!__instance)
				{
					var go = new GameObject();
					go.name = "TwitterManager";
					__instance = go.AddComponent<TwitterManager>();
					DontDestroyOnLoad(__instance);
				}
			}
			return __instance;
		}
	}

	Twitter.RequestTokenResponse request_token;

	public static Twitter.AccessTokenResponse loadTAccToken()
	{
		var token = new Twitter.AccessTokenResponse();
		token.Token = PlayerPrefs.GetString(PREF_TOKEN, string.Empty);
		return token;
	}

	public static bool isValidToken(Twitter.AccessTokenResponse token)
	{
		return token != null && !string.IsNullOrEmpty(token.Token);
	}

	public void getRequestToken(Action<bool, Twitter.RequestTokenResponse> callback)
	{
		request_token = new Twitter.RequestTokenResponse();
		request_token.Token = Guid.NewGuid().ToString("N");
		callback(true, request_token);
	}

	/// <summary>
	/// Authorises the last request token.
	/// </summary>
	public void openAuthDlg(Action<bool> callback)
	{
		bool success = request_token != null;
		if (success)
			PlayerPrefs.SetString(PREF_TOKEN, request_token.Token);
		callback(success);
	}

	public void sendTweet(string message, Action<bool> callback)
	{
		bool success = isValidToken(loadTAccToken());
		if (success)
			Debug.Log("Tweet: " + message);
		callback(success);
	}
}
