/*
 * Gates the rank-up test: startTest(Button) locks the button, asks checkRankupTest whether the
 * level allows it, then has DownloadManager fetch the current rank's content and runs the test
 * start on success. checkRankupTest shows a popup with the reason on both paths where it returns
 * false.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartRankupTest : MonoBehaviour
{

    public void startTest(Button btn)
    {
        if (btn != null)
        {
            // Disabled to block repeated taps while the check and download run; re-enabled on
            // a failed check, after download, or when the download is cancelled or fails.
            btn.interactable = false;
        }

        if (!checkRankupTest("FMT_RANK_UP_UNDER_LV"))
        {
            if (btn != null)
            {
                btn.interactable = true;
            }
            return;
        }

        DownloadManager.instance.downloadEngRankContents(UserData.instance.rank, false, () =>
        {
            startTest();

            if (btn != null)
            {
                btn.interactable = true;
            }
        }, () => 
        {
            //cancel
            if (btn != null)
            {
                btn.interactable = true;
            }
        });
    }

    void startTest()
    {
    }

    /// <summary>
    /// The required level is 5 while next_rank is 2 or less and 5 × (next_rank − 2) above that, and
    /// the level must exceed it by one: at rank 3 the next rank 4 needs 10, so level 11 passes and
    /// 10 fails. At MAX_LV it fails with ERR_MAX_LV; must_failed true skips the pass and shows the
    /// format message with the required level.
    /// </summary>
    public static bool checkRankupTest(string msg_format_key, bool must_failed = false)
    {
        int cur_rank = UserData.instance.rank;
        int next_rank = cur_rank + 1;

        int req_lv_1base = 5;       //init data required lv
        if (next_rank > 2)
        {
            req_lv_1base = (next_rank - 2) * 5;
        }

        int curr_lv_1base = UserData.instance.level;

        if (!Defines.Build.RELEASE_MODE)
        {
            Debug.Log("curr rank: " + cur_rank);
            Debug.Log("next rank: " + next_rank);
            Debug.Log("curr_lv_1base: " + curr_lv_1base);
            Debug.Log("req_lv_1base: " + req_lv_1base);
        }

        if (curr_lv_1base >= UserData.instance.MAX_LV)
        {
            MessagePopup.popup(StringsRes.get("ERR_MAX_LV"));
            return false;
        }

        if (!must_failed && curr_lv_1base >= req_lv_1base + 1)
        {
            return true;
        }

        MessagePopup.popup(StringsRes.format(msg_format_key, req_lv_1base));
        return false;
    }

}
