using raldano;
using System;
using UnityEngine;
using UnityEngine.UI;

/**
 * 紹介コード
 */
[RequireComponent(typeof(PopupWindow))]
public class InviteFriend : MonoBehaviour
{
	public RectTransform panelForSmartphone;
	public RectTransform panelForPC;
	PopupWindow popup;

	/* プレハブ名 */
	private const string PREFAB_NAME = "InvitePopup";

	/* Fragment生成.
	*
	* @return 生成されたControllerのインスタンス
	*/
	public static InviteFriend create()
	{
		GameObject obj = Util.loadPrefabToUIRoot(PREFAB_NAME, true);
		return obj.GetComponent<InviteFriend>();
	}

	void Awake()
	{
		#if UNITY_EDITOR
		panelForPC.gameObject.SetActive(true);
		panelForSmartphone.gameObject.SetActive(false);
		#elif UNITY_STANDALONE
		Destroy(panelForSmartphone.gameObject);
		#endif
		popup = GetComponent<PopupWindow>();
	}

	public void inviteByLine(Button btn)
	{
		if (btn)
			btn.interactable = false;

		string message = StringsRes.format("MSG_INVITE_MAIL_BODY", new string[] { UserData.instance.user_name, UserData.instance.invite_url });
		LineSDK.sendMessage(message);
		popup.hide();
	}
	public void inviteBySms(Button btn)
	{
		if (btn)
			btn.interactable = false;
		popup.hide();
		WaitDlg.popup(StringsRes.get("TXT_PLZ_WAIT"), 1.5f);
		string message = StringsRes.format("MSG_INVITE_MAIL_BODY", new string[] { UserData.instance.user_name, UserData.instance.invite_url });
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidUtils.sendSms(message);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			IOSUtils.sendSms(message);
		}
	}
	public void inviteByEmail(Button btn)
	{
		if (btn)
			btn.interactable = false;
		popup.hide();
		var subject = StringsRes.format("MSG_INVITE_MAIL_TITLE", UserData.instance.user_name);
		var body = StringsRes.format("MSG_INVITE_MAIL_BODY", UserData.instance.user_name, UserData.instance.invite_url);
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidUtils.sendEmail("Send e-mail", subject, body);
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			IOSUtils.sendEmail(subject, body);
		}
	}
	public void inviteByFacebook(Button btn)
	{
		if (btn)
			btn.interactable = false;
		Uri url = new Uri(UserData.instance.invite_url);
		string title = StringsRes.get("MSG_INVITE_APP_TITLE");
		string body = StringsRes.get("MSG_INVITE_APP_BODY");
		Facebook.Unity.FB.ShareLink(url, title, body);
		popup.hide();
	}
	public void inviteByTwitter(Button btn)
	{
		if (btn)
			btn.interactable = false;
		popup.hide();

		var token = TwitterManager.loadTAccToken();
		if (TwitterManager.isValidToken(token))
		{
			confirmTweet();
		}
		else
		{
			TwitterManager.instance.getRequestToken(OnRequestTokenCallback);
		}
	}

	void OnPostTweet(bool success)
	{
		print("OnPostTweet - " + (success ? "succedded." : "failed."));
		if (success)
		{
			MessagePopup.popup("つぶやきました。");
		}
		else
		{
			MessagePopup.popup("つぶやきに失敗しました。");
		}
	}

	void OnRequestTokenCallback(bool success, Twitter.RequestTokenResponse response)
	{
		if (success)
		{
			if (Defines.Build.DEBUG_MODE)
			{
				string str = "OnRequestTokenCallback - succeeded";
				str += "\n    Token : " + response.Token;
				str += "\n    TokenSecret : ***";
				print(str);
			}

			TwitterManager.instance.openAuthDlg(OnTwitterAuth);
		}
		else
		{
			print("OnRequestTokenCallback - failed.");
			MessagePopup.popup("OnRequestTokenCallback - failed.");
		}
	}

	void OnTwitterAuth(bool success)
	{
		if (!success)
		{
			MessagePopup.popup("OnAccessTokenCallback - failed.");
			return;
		}
		confirmTweet();
	}

	void confirmTweet()
	{
		string message = StringsRes.format("MSG_INVITE_FOR_PC", UserData.instance.invite_url);
		new MessagePopup.Builder().
			setMessage(message).
			setOkButton("つぶやく", () =>
			{
				TwitterManager.instance.sendTweet(message, OnPostTweet);
			}).
			setCancelButton(StringsRes.get("TXT_CANCEL"), () =>
			{
			}).
			popup();
	}
	public void coptyToClipboard(Button btn)
	{
		if (btn)
			btn.interactable = false;
		string message = StringsRes.format("MSG_INVITE_FOR_PC", UserData.instance.invite_url);
		GUIUtility.systemCopyBuffer = message;
		MessagePopup.popup("クリップボードにコピーしました。");
		if (btn)
			btn.interactable = true;
	}
}
