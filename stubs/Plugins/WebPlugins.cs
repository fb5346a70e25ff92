// Stand-ins for the web view, Twitter and Facebook plug-ins: nothing is shown or posted; each call is
// printed through StandInHost.Output.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	/// <summary>
	/// None of the callbacks ever runs here, whereas the real web view calls ld when a page has
	/// loaded and err when loading fails.
	/// </summary>
	public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null, Action<string> ld = null, bool enableWKWebView = false)
	{
		StandInHost.Output("WebViewObject.Init");
	}

	public void LoadURL(string url)
	{
		StandInHost.Output("WebViewObject.LoadURL: " + url);
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		StandInHost.Output(string.Format("WebViewObject.SetMargins: {0} {1} {2} {3}", left, top, right, bottom));
	}

	public void SetVisibility(bool v)
	{
		StandInHost.Output("WebViewObject.SetVisibility: " + v);
	}
}

namespace Twitter
{
	public class RequestTokenResponse
	{
		public string Token;
	}

	public class AccessTokenResponse
	{
		public string Token;
		public string TokenSecret;
		public string UserId;
		public string ScreenName;
	}
}

namespace Facebook.Unity
{
	public interface IShareResult { }

	public delegate void FacebookDelegate<T>(T result);

	public sealed class FB
	{
		public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			StandInHost.Output(string.Format("FB.ShareLink: {0} \"{1}\" \"{2}\"", contentURL, contentTitle, contentDescription));
		}
	}
}
