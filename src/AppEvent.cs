/*
 * Handles app-wide events. When it wakes, it loads strings, resets user data in release builds,
 * creates the local config folder and caches the music player. Escape asks whether to quit, and
 * quitting saves settings. Private helpers log in again to refresh user data, or tear down the UI
 * and show the login screen.
 */
using UnityEngine;
using System.IO;
using SimpleJSON;
using System;

public class AppEvent : MonoBehaviour
{
    /// <summary>
    /// Cached by Awake or found later under App by pauseBGM; while it is unset, playBGM does
    /// nothing and isPlayingBGM returns false.
    /// </summary>
    static BGMPlayer bgm;
    static MessagePopup quit_dlg;

	public static void playBGM() {
        if (bgm) {
            bgm.play();
        }
    }
    public static void pauseBGM() {
        if (!bgm) {
            bgm = App.instance.GetComponentInChildren<BGMPlayer>();
        }
        if (bgm) { bgm.pause(); }
    }
    public static bool isPlayingBGM() {
        if (bgm) {
            return bgm.isPlaying();
        }
        return false;
    }

    #region GameObject Messaging
    void Awake()
    {
        Time.timeScale = 1;

        StringsRes.loadStrings();
		// RELEASE_MODE is always true, so user data is reset every time this component wakes.
		if (Defines.Build.RELEASE_MODE) {
			UserData.instance.reset();
		}
        if (Defines.Build.DEBUG_MODE && Defines.Debug.USER_IS_REGISTERED) {
            UserData.instance.userType = UserData.UserType.NORMAL;
        }

		Directory.CreateDirectory(Defines.Path.LOCAL_CONFIG_PATH);

        quit_dlg = null;
        bgm = GetComponentInChildren<BGMPlayer>();
        ENABLE_REFRESH_AFTER_RETURN = true;
    }
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape)) {
            quitApp ();
        }
    }

    void OnApplicationQuit()
    {
        Settings.instance.save();
	}

	void OnApplicationPause(bool pauseStatus) {
	}
    #endregion


    #region public
    public static bool ENABLE_REFRESH_AFTER_RETURN = true;

    /**
     * ユーザー情報を再ロード
     */
    void reloadUserData()
    {
        WaitDlg dlg = WaitDlg.popup("ユーザーデータを更新しています", 0);

        GameServerApi.getInstance().login(Settings.instance.saved_id, Settings.instance.saved_pass, (WWW www) =>
        {
            this.onLoginResponse(www, dlg);
        });
    }
    void onLoginResponse(WWW www, WaitDlg dlg)
    {
        try {
            dlg.hide();
        } catch (Exception ex) {
            Debug.Log(ex);
        }

        // A result of 1 loads the returned user data and refreshes the top menu. Any other result
        // with no server message shows the not-registered text. A reply without a result node
        // falls back to the generic network error.
        GameServerApi.Result res = new GameServerApi.Result(www);
        string err_message = res.message;
        JSONNode n_result = res.jsonNode["result"];
        if (n_result != null) {
            if (n_result.AsInt == 1) {
                UserData.instance.loadFromJson(res.jsonNode);
                TopMenuCtrl.refreshUserDatas();
                return;
            } else if (string.IsNullOrEmpty(err_message)) {
                err_message = StringsRes.get("NET_ERR_NOREGISTER");
            }
        }
        if (string.IsNullOrEmpty(err_message)) {
            err_message = StringsRes.get("ERR_NET");
        }
        MessagePopup.popup(err_message);
    }

    void logout()
    {
        // Destroys every screen under the UI root, frees unused assets and clears the login flag
        // before opening the login screen.
        foreach (Transform child in App.instance.getUIRoot().transform) {
            Destroy(child.gameObject);
        }
        App.clearUnused();

        UserData.instance.is_login = false;
        LoginCtrl.create();
	}

	public static bool isWideScreen() {
		float w = Screen.width;
		float h = Screen.height;
		if (w < h) {
			w = Screen.height;
			h = Screen.width;
		}
        return false;
	}
    #endregion

	public static void quitApp() {
        // The static dialog reference stops repeated Escape presses from stacking popups; both
        // buttons clear it so the next press can ask again.
        if (quit_dlg)
            return;
        quit_dlg = new MessagePopup.Builder().setMessage("アプリを終了しますか？").setOkButton(() =>
        {
            quit_dlg = null;
            App.instance.quit();
        }).setCancelButton(() =>
        {
            quit_dlg = null;
        }).popup();
    }

	public static void popupTrialUser() {
		new MessagePopup.Builder ().setMessage (StringsRes.get ("TXT_GUIDE_GO_MEMBERSHIP")).setOkButton (()=>{}).setCancelButton (StringsRes.get ("TXT_GO_MEMBERSHIP"),()=>{GameServerApi.getInstance ().openMembershipPage ();}).popup ();
	}
}
