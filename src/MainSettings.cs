/*
 * Settings popup for the player's nickname and sex, plus actions that manage downloaded data.
 * Start copies current UserData into the fields. onClose sends changes to the game server and
 * writes them into UserData only when the server succeeds. Each data action asks for confirmation
 * first: wiping downloads resets the bulk-download resume point, refreshing patterns goes through
 * DownloadManager with fade handling, and the bulk download hands off to DownloadAllCtrl.
 */
using raldano;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class MainSettings : MonoBehaviour
{

    /* プレハブ名 */
    private const string PREFAB_NAME = "Settings";
    public InputField inputNick;
    public Toggle toggleMale;
    public Toggle toggleFemale;

    /* Fragment生成.
     *
     * @return 生成されたControllerのインスタンス
     */
    public static MainSettings create()
    {
        raldano.Util.fadeout(100);
        GameObject obj = Util.loadPrefabToUIRoot(PREFAB_NAME, true);
        return obj.GetComponent<MainSettings>();
    }


    // Use this for initialization
    void Start()
    {
        inputNick.text = UserData.instance.user_name;
        toggleMale.isOn = UserData.instance.sex == UserData.Sex.MALE;
        toggleFemale.isOn = UserData.instance.sex == UserData.Sex.FEMALE;
    }

    public void onClose(Button btn)
    {
        if (btn)
            btn.interactable = false;
        // A change in either field sets updated; an unchanged form skips the server call entirely.
        bool updated = false;
        if (!inputNick.text.Equals(UserData.instance.user_name))
        {
            updated = true;
        }
        // When the male toggle is off the choice is read as female, whatever the female toggle
        // shows.
        UserData.Sex sex = toggleMale.isOn ? UserData.Sex.MALE : UserData.Sex.FEMALE;
        if (sex != UserData.instance.sex)
        {
            updated = true;
        }
        // Local settings are saved whether or not anything changed.
        Settings.instance.save();

        if (updated)
        {
            var wait_dlg = WaitDlg.popup(null);
            // The server gets the new nickname and a female flag; UserData keeps the old values
            // until a successful reply, so a failure leaves local state as it was.
            GameServerApi.getInstance().registerMembership(inputNick.text, sex == UserData.Sex.FEMALE, (WWW www) =>
            {
                var result = new GameServerApi.Result(www);
                if (result.is_success)
                {
                    UserData.instance.user_name = inputNick.text;
                    UserData.instance.sex = sex;
                    updateUserInfo();
                }
                else if (!string.IsNullOrEmpty(result.message))
                {
                    // A message supplied by the server is shown in preference to the generic
                    // network error.
                    MessagePopup.popup(result.message);
                }
                else
                {
                    MessagePopup.popup(StringsRes.get("ERR_NET"));
                }
                try
                {
                    // Hiding is wrapped so that an exception here is logged instead of escaping
                    // the callback.
                    wait_dlg.hide();
                }
                catch (System.Exception e)
                {
                    Debug.Log(e);
                }
            });
        }
    }

    private void updateUserInfo()
    {
        // Every AvatarView and RankAndUserNameView found in the scene is refreshed so the changed
        // profile shows at once.
        var avatars = FindObjectsOfType<AvatarView>();
        foreach (var ava in avatars)
        {
            ava.refresh();
        }
        var nicknames = FindObjectsOfType<RankAndUserNameView>();
        foreach (var nmv in nicknames)
        {
            nmv.refresh();
        }
    }


    public void refreshData(Button btn)
    {
        if (btn)
            btn.interactable = false;

        new MessagePopup.Builder().
          setMessage(StringsRes.get("MGS_RESET_DATA")).
            setOkButton(() =>
            {
                var loading = WaitDlg.popup("データお削除しています");
                removeOldData();
                // The downloaded packs are gone, so resetting the resume point makes the next bulk
                // download start at rank 1.
                Settings.instance.last_down_in_alldownload = 0;
                Settings.instance.save();
                loading.hide();

                MessagePopup.popup(StringsRes.get("MSG_REMOVED"));
            }).
            setCancelButton(() =>
            {

            }).
            popup();

        if (btn)
            btn.interactable = true;
    }

    public void refreshPatterns(Button btn)
    {
        if (btn)
            btn.interactable = false;

        new MessagePopup.Builder().
          setMessage(StringsRes.get("MGS_DOWNLOAD_PATTERNS")).
            setOkButton(() =>
            {
                Util.fadeout(100);
                // On success only the fade is restored; on failure onDownalodError restores the
                // fade and shows the download error.
                DownloadManager.instance.showCheckDlcPopup(-1, true, true, () =>
                {
                    Util.fadein();

                }, onDownalodError);
            }).
            setCancelButton(() =>
            {

            }).
            popup();

        if (btn)
            btn.interactable = true;
    }

    public void downloadAllData(Button btn)
    {
        if (btn)
            btn.interactable = false;

        new MessagePopup.Builder().
            setMessage(StringsRes.get("MGS_DOWNLOAD_ALL_DATA")).
            setOkButton(() =>
            {
                Util.fadeout(100);
                var downloadAllCtrl = DownloadAllCtrl.create();
                // startDownload resets the bars and may ask about resuming before the popup
                // appears.
                downloadAllCtrl.startDownload();
            }).
            setCancelButton(() =>
            {

            }).
            popup();

        if (btn)
            btn.interactable = true;
    }

    void onDownalodError()
    {
        Util.fadein();
        MessagePopup.popup(StringsRes.get("ERR_DOWNLOAD"));
    }

    private void removeOldData()
    {
        // Every zip in the download folder is removed first, then every subfolder except patterns
        // and 0. An item that fails to delete is skipped and the loop goes on.
        string[] files = Directory.GetFiles(Defines.Path.DOWNLOAD, "*.zip");
        foreach (string file in files)
        {
            try
            {
                File.Delete(file);
            }
            catch (System.Exception e)
            {
                e.GetHashCode();
            }
        }
        string[] dirs = Directory.GetDirectories(Defines.Path.DOWNLOAD);
        foreach (string dir in dirs)
        {
            string name = Path.GetFileName(dir);
            if (name.Equals("patterns") || name.Equals("0"))
            {
                continue;
            }
            try
            {
                Directory.Delete(dir, true);
            }
            catch (System.Exception e)
            {
                e.GetHashCode();
            }
        }
    }
}
