/*
 * Runs every request as a coroutine on one GameServerApi component. Subclasses supply the base URL
 * and whether to log. The callback runs once the request ends, whatever the outcome.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the game server client: posts forms and hands every finished request, failed or not,
/// to the caller's callback.
/// </summary>
public abstract class ServerAPI : MonoBehaviour
{
	static ServerAPI __instance;
	/// <summary>
	/// The first access looks for a GameServerApi in the scene; if none exists it creates one and
	/// keeps it across scene loads.
	/// </summary>
	public static ServerAPI instance
	{
		get
		{
			if (!__instance)
			{
				__instance = GameObject.FindObjectOfType<GameServerApi>();
				if (!__instance)
				{
					var go = new GameObject();
					go.name = "GameServerApi";
					__instance = go.AddComponent<GameServerApi>();
					DontDestroyOnLoad(__instance);
				}
			}
			return __instance;
		}
	}

	protected abstract string getBaseUrl();
	protected abstract bool isEnableLog();

	public void HttpPost(string api, WWWForm form, Action<WWW> response)
	{
		HttpPost_raw(getBaseUrl() + api, form, response);
	}

	public void HttpPost_raw(string url, WWWForm form, Action<WWW> response)
	{
		StartCoroutine(post(url, form, response));
	}

	IEnumerator post(string url, WWWForm form, Action<WWW> response)
	{
		if (isEnableLog()) Debug.Log("POST " + url);
		// With a null form the request is sent as a plain GET instead of a POST.
		var www = form != null ? new WWW(url, form) : new WWW(url);
		yield return www;
		if (isEnableLog()) Debug.Log(string.IsNullOrEmpty(www.error) ? "response: " + www.text : "error: " + www.error);
		if (response != null) response(www);
	}
}
