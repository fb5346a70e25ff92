/*
 * Runs today's training screen. startTraining silences guide speech and BGM, shows a ready popup,
 * then looks for training done about a month, two weeks or one week ago, and the user can review
 * such a level or go on to today's level. Either path fetches ten words for the level from the
 * game server, lets DownloadManager check their content, and queues TrainingSequence steps on the
 * shared seq_loader. A review is a single English test that leads into today's training when it
 * ends. Today's training runs four steps and returns to the top menu when done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DlcsWordData = System.Collections.Generic.List<WordData>;
using raldano;
using WordList = System.Collections.Generic.List<WordData>;
using IntList = System.Collections.Generic.List<int>;

/*
 * 今日のトレーニングトップ画面処理.
 *
 */
public class TodayTraining : UIFragmentContent
{

    /* プレハブ名 */
    private const string PREFAB_NAME = "TodayTr";
    /// <summary>
    /// Shared by the review path and today's run; each run clears it and sets new callbacks, and
    /// those callbacks decide where control goes on finish or cancel.
    /// </summary>
    private SequenceableLoader seq_loader = new SequenceableLoader();

    /* Fragment生成.
     *
     * @return 生成されたControllerのインスタンス
     */
    public static TodayTraining create()
    {
        GameObject obj = Util.loadPrefabToUIRoot(PREFAB_NAME, UnityEngine.Vector2.zero, true);
        return obj.GetComponent<TodayTraining>();
    }


    private void Start()
    {
        // The bottom menu is created only to be hidden on this screen; the system menu's back
        // action returns to the top menu.
        var menu = BottomMenuCtrl.create(this.fragment);
        menu.hide();
        SystemMenuCtrl.create(this.transform, null, null, this.returnToBack);
    }

    private void returnToBack()
    {
        // Also used as the finish callback of a full training run.
        fragment.changeTo(TopMenuCtrl.create());
    }

    private void OnDestroy()
    {
        // Stops guide speech so it does not outlive the screen.
        stopGuideSpeech();
    }

    private void stopGuideSpeech()
    {
        var guide = GetComponent<PlayGuideSpeech>();
        if (guide)
        {
            guide.stop();
        }
    }

    public void startTraining()
    {
        // Guide speech and BGM are silenced before the ready popup; a cancelled run restores them
        // in onTrainingCanceled.
        stopGuideSpeech();
        AppEvent.pauseBGM();
        TodayReadyCtrl.create(() =>
        {
            popupTodayStep();
        });
    }

    /// <summary>
    /// Cancelling restarts the BGM, and the guide is restarted only when the guide-sound setting is
    /// on.
    /// </summary>
    private void onTrainingCanceled()
    {
        AppEvent.playBGM();
        if (Settings.instance.isGuideSoundEnabled)
        {
            var guide = GetComponent<PlayGuideSpeech>();
            if (guide)
            {
                guide.startGuide();
            }
        }
    }

    /// <summary>
    /// Pairs a level to review with the text shown for it in the past-study popup.
    /// </summary>
    public class PastStudyInfo
    {
        public int level;
        public string message;
        public PastStudyInfo(int level, string message)
        {
            this.level = level;
            this.message = message;
        }
    }

    /// <summary>
    /// Checks three windows counted back from now: 32–30 days (one month), 16–14 days (two weeks)
    /// and 9–7 days (one week), the last only when the two-week window finds nothing. The two-week
    /// lookup reassigns found first, so a one-month hit never blocks the one-week check, and the
    /// list holds at most two entries.
    /// </summary>
    private List<PastStudyInfo> getPastStudyList()
    {
        var result = new List<PastStudyInfo>();
        var today = DateTime.Now;
        {
            var records = UserData.instance.trRecords.todayTr_record;
            TodayTrRecord.Item found = null;
            DateTime begin_d = today.AddDays(-32);
            DateTime end_d = today.AddDays(-30);
            found = records.find(begin_d, end_d);
            if (found != null)
            {
                result.Add(new PastStudyInfo(found.level, StringsRes.format("FMT_STUDY_AGAIN_INFO", StringsRes.get("TXT_1MONTH"), found.level)));
            }
            begin_d = today.AddDays(-16);
            end_d = today.AddDays(-14);
            found = records.find(begin_d, end_d);
            if (found != null)
            {
                result.Add(new PastStudyInfo(found.level, StringsRes.format("FMT_STUDY_AGAIN_INFO", StringsRes.get("TXT_2WEEK"), found.level)));
            }
            if (found == null)
            {
                begin_d = today.AddDays(-9);
                end_d = today.AddDays(-7);
                found = records.find(begin_d, end_d);
                Debug.Log("begin_d: " + begin_d.Month + "-" + begin_d.Day);
                Debug.Log("end_d: " + end_d.Month + "-" + end_d.Day);
                if (found != null)
                {
                    result.Add(new PastStudyInfo(found.level, StringsRes.format("FMT_STUDY_AGAIN_INFO", StringsRes.get("TXT_1WEEK"), found.level)));
                }
            }
        }
        return result;
    }

    private void popupTodayStep()
    {
        var past_step = getPastStudyList();
        if (past_step.Count > 0)
        {
            PastStudyPopup.create(past_step, (int level) =>
            {
                // The popup reports a level below 1 to mean today's training instead of a review.
                if (level < 1)
                {
                    prepareTodayTraining();
                }
                else
                {
                    //届け直し
                    loadWordDataFromServer_forStudyAgain(level);
                }
            });
        }
        else
        {
            //届け直しない
            new MessagePopup.Builder().
                setMessage(StringsRes.format("FMT_GUIDE_TODAY_TR_STEP", UserData.instance.getTodayTrainingLv())).
                setOkButton(prepareTodayTraining).
                popup();
        }

    }

    private void loadWordDataFromServer_forStudyAgain(int level)
    {
        var wait_dlg = WaitDlg.popup(null);

        // Contents are fetched ten per level: level 3 gives begin = 21, so items 21–30.
        int begin = (level - 1) * 10 + 1;
        GameServerApi.getInstance().getContents(begin, 10, (WWW www) =>
        {
            var result = new GameServerApi.Result(www);
            if (result.is_success)
            {
                var data = new WordDB();
                data.loadFromJson(result.jsonNode["items"].AsArray, level);

                // The parsed words go through the content check, and the test starts only from its
                // completion callback.
                DownloadManager.instance.showCheckDlcPopup3(data.items, () =>
                {
                    jumpToTestForStudyAgain(level, data);
                });
            }
            else
            {
                MessagePopup.popup(StringsRes.get("ERR_NET"));
            }
            // The wait dialog closes once the reply is handled, whether or not the request
            // succeeded.
            wait_dlg.hide();
        });
    }

    private void jumpToTestForStudyAgain(int level, WordDB data)
    {
        Settings.instance.last_study_again_lv = level;
        seq_loader.clear();
        seq_loader.onEnterSequence = null;
        // Finishing and cancelling the review both lead to prepareTodayTraining, so a review
        // always flows on to today's training. onEnterSequence is cleared, so today_step is left
        // alone.
        seq_loader.onFinished = prepareTodayTraining;
        seq_loader.onCancled = prepareTodayTraining;

        {
            var param = new BundleParams();
            param.put(BundleParams.Params.START_MSG, StringsRes.format("TXT_GUIDE_ENG_TEST_PLAY_RANK", level));
            param.put(BundleParams.Params.LV, level);
            param.put(BundleParams.Params.DATA, data.items);
            param.put(BundleParams.Params.CHECK_CLEAR, true);
            // The review is a single EnglishTest in repeat mode that reports under the TODAY type.
            param.put(BundleParams.Params.REPEAT_TEST_MODE, true);
            param.put(BundleParams.Params.SVR_REPORT_TYPE, EngTest.ServerReportType.TODAY);

            var seq = new TrainingSequence("EnglishTest", param);
            seq_loader.push(seq);
        }

        seq_loader.startSequence();
    }

    public void prepareTodayTraining()
    {
        var wait_dlg = WaitDlg.popup(null);

        int lv = UserData.instance.getTodayTrainingLv();
        // Uses the same ten-per-level range as the review path, but at today's level from
        // UserData.
        int begin = (lv - 1) * 10 + 1;
        GameServerApi.getInstance().getContents(begin, 10, (WWW www) =>
        {
            var result = new GameServerApi.Result(www);
            if (result.is_success)
            {
                var data = new WordDB();
                data.loadFromJson(result.jsonNode["items"].AsArray, lv);

                DownloadManager.instance.showCheckDlcPopup3(data.items, () =>
                {
                    do_StartTraining(data.items);
                });
            }
            else
            {
                MessagePopup.popup(StringsRes.get("ERR_NET"));
            }
            wait_dlg.hide();
        });

    }


    public void do_StartTraining(DlcsWordData plays_source = null)
    {
        seq_loader.clear();
        // Each sequence that is entered stores its index in today_step, which is reset to 0 before
        // the run starts.
        seq_loader.onEnterSequence = (int seqNum) =>
        {
            Settings.instance.today_step = seqNum;
        };
        seq_loader.onFinished = returnToBack;
        // A completed run goes back to the top menu; a cancel stays on this screen and restores
        // BGM and, if enabled, the guide.
        seq_loader.onCancled = onTrainingCanceled;

        int lv = UserData.instance.getTodayTrainingLv();
        Settings.instance.today_step = 0;

        {

            var param = new BundleParams();
            param.put(BundleParams.Params.LV, lv);

            param.put(BundleParams.Params.START_MSG, StringsRes.get("MSG_FLASHBACK_START"));
            param.put(BundleParams.Params.END_MSG, StringsRes.get("MSG_FLASHBACK_END"));
            param.put(BundleParams.Params.CANCEL_MSG, StringsRes.get("MSG_FLASHBACK_CANCEL"));
            // DATA is omitted when no word list is passed; the same check repeats for the next two
            // sequences.
            if (plays_source != null) param.put(BundleParams.Params.DATA, plays_source);
            var seq = new TrainingSequence("FlashBackTr", param);
            // Sequences run in push order: FlashBackTr, InstallWords, EnglishTest, then
            // BrainResult.
            seq_loader.push(seq);
        }
        {
            var param = new BundleParams();
            param.put(BundleParams.Params.LV, lv);
            param.put(BundleParams.Params.SPEED, 1f);
            param.put(BundleParams.Params.PLAY_TYPE, EngTest.PlayType.JP_ENG);
            param.put(BundleParams.Params.CANCEL_MSG, StringsRes.get("TXT_CANCEL_INSTALL_WORDS"));
            param.put(BundleParams.Params.CANCEL_TO, "TodayTr");
            param.put(BundleParams.Params.START_MSG, StringsRes.format("TXT_GUIDE_TODAY_ENG", lv));
            param.put(BundleParams.Params.ENABLE_GUIDE, true);
            if (plays_source != null) param.put(BundleParams.Params.DATA, plays_source);

            var seq = new TrainingSequence("InstallWords", param);
            seq.setEnabled(true);
            seq_loader.push(seq);
        }
        {
            var param = new BundleParams();
            // The test and the result screen receive the same today record object.
            param.put(BundleParams.Params.RECORD, UserData.instance.trRecords.todayTr_record);
            param.put(BundleParams.Params.LV, lv);
            param.put(BundleParams.Params.CANCEL_TO, "TodayTr");
            param.put(BundleParams.Params.START_MSG, StringsRes.get("TXT_GUIDE_TODAY_ENG_TEST"));
            param.put(BundleParams.Params.CANCEL_MSG, StringsRes.get("TXT_CANCEL_TR"));
            param.put(BundleParams.Params.SVR_REPORT_TYPE, EngTest.ServerReportType.TODAY);
            param.put(BundleParams.Params.CHECK_CLEAR, true);
            if (plays_source != null) param.put(BundleParams.Params.DATA, plays_source);

            var seq = new TrainingSequence("EnglishTest", param);
            seq.setEnabled(true);
            seq_loader.push(seq);
        }

        {
            var param = new BundleParams();
            param.put(BundleParams.Params.RECORD, UserData.instance.trRecords.todayTr_record);
            // The result screen is given APPLY_TEMP_RECORD along with the record whose temp record
            // is reset below.
            param.put(BundleParams.Params.APPLY_TEMP_RECORD, true);
            param.put(BundleParams.Params.TAB, BrainDocResult.Tab.TODAY);

            var seq = new TrainingSequence("BrainResult", param);
            seq_loader.push(seq);
        }

        // The temp record is cleared after all sequences are queued but before any of them starts,
        // so each run begins with it empty.
        UserData.instance.trRecords.todayTr_record.getTempRecord().reset();

        seq_loader.startSequence();
    }

    /* プレハブ解放 */
    public void release()
    {
        Destroy(gameObject);
    }

    /* Fragment表示
     *
     * @return 生成されたControllerのインスタンス
     */
    public static TodayTraining show()
    {
        // Unlike create, this loads the prefab without the Vector2.zero position argument.
        GameObject obj = Util.loadPrefabToUIRoot(PREFAB_NAME, true);
        return obj.GetComponent<TodayTraining>();
    }

    public void openSettings()
    {
        // Fades the screen out before opening the training settings popup.
        raldano.Util.fadeout(100);
        TodayTrSettings.create();
    }
}
