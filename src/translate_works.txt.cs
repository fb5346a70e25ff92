using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class BundleParams
{
    private Dictionary<BundleParams.Params, object> param_dic;

    public BundleParams()
    {
        param_dic = new Dictionary<BundleParams.Params, object>();
    }

    public void put<T>(BundleParams.Params key, T value)
    {
        if (Defines.Build.DEBUG_MODE)
        {
            Debug.Log(key + " => " + value);
        }
        // Overwrites an existing key instead of throwing, so a parameter can be set more than
        // once.
        if (param_dic.ContainsKey(key))
        {
            param_dic[key] = value;
        }
        else
        {
            param_dic.Add(key, value);
        }
    }

    /// <summary>
    /// A missing key returns defaultValue. A stored value of a different type throws
    /// InvalidCastException on unboxing, e.g. a float read as int.
    /// </summary>
    public T get<T>(BundleParams.Params key, T defaultValue = default(T))
    {
        if (param_dic.ContainsKey(key))
        {
            return (T)param_dic[key];
        }
        return defaultValue;
    }

    public enum Params
    {
        DEFAULT,
        START_MSG,
        END_MSG,
        ENABLE_GUIDE,
        CANCEL_MSG,
        CANCEL_TO,
        RECORD,
        FRAGMENT,
        COUNT,
        LV,
        SPEED,
        LOOP,
        PLAY_TYPE,
        DATA_FILE,
        DATA,
        PRONUNCIATION_MODE,
        FAVORITE_LIST,
        START_FROM,
        CALL_FROM,
        RESULT_TEXT,
        GUIDE_TEXT,
        CONTINUE,
        ENABLE_RETRY,
        PATTERN_ID,
        BRAIN_DOC_MODE,
        RANKUP_TEST,
        REPEAT_TEST_MODE,
        MUTE_BGM,
        HIDE_RESULT_UI,
        ASK_OTHER_TEST,
        ADV_MODE,
        ADV2_MODE,
        TODAY_MODE,
        LONG_VER,
        SVR_REPORT_TYPE,
        CHECK_CLEAR,
        APPLY_RECORD_NOW,
        APPLY_TEMP_RECORD,
        TITLE,
        TAB,
    }
}

public class CircleDrawer : MonoBehaviour
{
    private float radius;
    private int size;
    private LineRenderer lineRenderer;
    private LTDescr tweenDescr;
    private float theta_scale = 0.01f;

    void Awake()
    {
        // The circle has one vertex per 0.01 of a turn: 2π / 0.01 ≈ 628.3, truncated to 628, plus
        // one = 629 points. The extra point closes the loop.
        float sizeValue = (2f * Mathf.PI) / theta_scale;
        size = (int)sizeValue;
        size++;
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.SetWidth(0.04f, 0.04f);
        lineRenderer.SetVertexCount(size);
        lineRenderer.SetColors(Color.blue, Color.blue);
    }

    public void startTween(float time, Action onTweenComplete)
    {
        // The radius grows from 0 to 5 world units over 'time' seconds. Clamp looping restarts it
        // at 0 each cycle, and the completion callback fires after 6 cycles.
        tweenDescr = LeanTween.value(gameObject, 0f, 5f, time)
            .setLoopClamp()
            .setLoopCount(6)
            .setOnUpdate((float value) =>
            {
                radius = value;
            })
            .setOnComplete(onTweenComplete);
    }

    public void resume()
    {
        if (tweenDescr != null)
        {
            tweenDescr.resume();
        }
        gameObject.SetActive(true);
    }

    void Update()
    {
        float theta = 0f;
        for (int i = 0; i < size; i++)
        {
            // Theta is advanced before the first point, so vertex i sits at (i+1)·2π·0.01 radians.
            // This goes slightly past one full turn and overlaps the start.
            theta += (2f * Mathf.PI) * theta_scale;
            float x = radius * Mathf.Cos(theta);
            float y = radius * Mathf.Sin(theta);
            // Points are offset by the object's world position, with z forced to 0, because the
            // LineRenderer is fed world coordinates here.
            x += gameObject.transform.position.x;
            y += gameObject.transform.position.y;
            lineRenderer.SetPosition(i, new Vector3(x, y, 0f));
        }
    }

    public void pause()
    {
        if (tweenDescr != null)
        {
            tweenDescr.pause();
        }
        // Deactivating the object also stops Update, so the circle is not redrawn while paused.
        // resume() reactivates it.
        gameObject.SetActive(false);
    }
}

public class EngPatternListItem : MonoBehaviour
{
    public Image imgCheck;
    public Text[] cells;
    public EnglishPatternData.Group pattern;

    public void setData(EnglishPatternData.Group group)
    {
        pattern = group;
        cells[0].text = group.group_id.ToString();
        cells[1].text = group.summary_jp;
        cells[2].text = group.summary_eng;
        refresh();
    }

    public void refresh()
    {
        int count = Settings.instance.pattern_opt_basic
            ? UserData.instance.trRecords.pattern_record.getCount(pattern.group_id)
            : UserData.instance.trRecords.pattern_adv_record.getCount(pattern.group_id);
        int lastPlayedId = Settings.instance.pattern_opt_basic
            ? Settings.instance.last_played_engpattern_id_basic
            : Settings.instance.last_played_engpattern_id_adv;
        if (count >= 1)
        {
            cells[3].text = StringsRes.format("FMT_N_COUNT", count);
        }
        else
        {
            cells[3].text = StringsRes.get("TXT_NOT_STUDY");
        }
        // Only the last-played pattern for the current basic/advanced mode shows the check mark.
        imgCheck.gameObject.SetActive(pattern.group_id == lastPlayedId);
    }

    public void refreshAll()
    {
        EngPatternListItem[] items = FindObjectsOfType<EngPatternListItem>();
        foreach (EngPatternListItem item in items)
        {
            item.refresh();
        }
    }

    public void selectThis(Button btn)
    {
        PlayGuideSpeech[] speeches = FindObjectsOfType<PlayGuideSpeech>();
        foreach (PlayGuideSpeech speech in speeches)
        {
            speech.stop();
        }
        if (Settings.instance.pattern_opt_basic)
        {
            Settings.instance.last_played_engpattern_id_basic = pattern.group_id;
        }
        else
        {
            Settings.instance.last_played_engpattern_id_adv = pattern.group_id;
        }
        imgCheck.gameObject.SetActive(true);
        // The button is disabled around a synchronous call and re-enabled right after, so it is
        // blocked only while startEnglishPatternTraining runs.
        btn.interactable = false;
        startEnglishPatternTraining();
        btn.interactable = true;
        refreshAll();
    }

    private void startEnglishPatternTraining()
    {
        // Trial users may open only patterns with group_id up to 3. Higher ids show the trial
        // popup and start nothing.
        if (UserData.instance.is_trial && pattern.group_id > 3)
        {
            AppEvent.popupTrialUser();
            return;
        }

        SequenceableLoader loader = new SequenceableLoader();
        loader.clear();
        // The BGM is paused once the sequence starts, and both cancel and finish resume it.
        // Finishing also refreshes the pattern list so the counts update.
        loader.onCancled = resumeBgm;
        loader.onFinished = () =>
        {
            ShowPatternList patternList = FindObjectOfType<ShowPatternList>();
            if (patternList)
            {
                patternList.refresh_content();
            }
            resumeBgm();
        };

        List<WordData> words = new List<WordData>();
        foreach (EnglishPatternData.Item item in pattern.items)
        {
            WordData word = new WordData();
            word.word_en = item.eng;
            word.word_jp = item.jp;
            word.snd_en = item.snd_eng;
            word.snd_jp = item.snd_jp;
            word.level = 0;
            word.img_name = item.img;
            words.Add(word);
            if (Defines.Build.DEBUG_MODE)
            {
                Debug.Log("WordData::snd_en = " + word.snd_en);
                Debug.Log("WordData::snd_jp = " + word.snd_jp);
            }
        }

        BundleParams bundle = new BundleParams();
        bundle.put<PatternRecord>(BundleParams.Params.RECORD, Settings.instance.pattern_opt_basic
            ? UserData.instance.trRecords.pattern_record
            : UserData.instance.trRecords.pattern_adv_record);
        bundle.put<List<WordData>>(BundleParams.Params.DATA, words);
        bundle.put<int>(BundleParams.Params.PATTERN_ID, pattern.group_id);
        bundle.put<EngTest.PlayType>(BundleParams.Params.PLAY_TYPE, Settings.instance.eng_test_settings.play_type);
        bundle.put<float>(BundleParams.Params.SPEED, Settings.instance.eng_test_settings.play_rate);
        bundle.put<int>(BundleParams.Params.LOOP, Settings.instance.eng_test_settings.loop_count);
        loader.push(new TrainingSequence("InstallWords", bundle));
        loader.startSequence();
        AppEvent.pauseBGM();
    }

    private void resumeBgm()
    {
        AppEvent.playBGM();
        // The guide is restarted through the controller only when guide sound is enabled in
        // settings.
        if (Settings.instance.isGuideSoundEnabled)
        {
            EngPatternsCtrl ctrl = FindObjectOfType<EngPatternsCtrl>();
            if (ctrl)
            {
                ctrl.guidePlayer.startGuide();
            }
        }
    }
}

public class EngSpkTest : TrainingCtrlBase
{
    public Text textQ;
    public Text textAnswer;
    public Text textProgress;
    public AudioSource audioSrc;
    public Button btnAnswer;

    private List<EngTestData.Q>.Enumerator i_q;
    private int loaded_level;
    private int correct_cnt;
    private int q_progress;
    private bool is_level_up;
    private List<WordData> source;
    private EngTestData testSource = new EngTestData();

    void Start()
    {
        loadData();
        showNextQ();
    }

    private void loadData()
    {
        loaded_level = bundle.get<int>(BundleParams.Params.LV, 0);
        source = bundle.get<List<WordData>>(BundleParams.Params.DATA, null);
        testSource.load(source);
        i_q = testSource.q_list.GetEnumerator();
    }

    public void listenAnswer(Button btn)
    {
        if (btn)
        {
            btn.interactable = false;
        }
        textAnswer.text = string.Empty;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                AndroidUtils.startSpeechToText(string.Format("「{0}」", i_q.Current.text), name, "onSpeechResponse");
                break;
            case RuntimePlatform.IPhonePlayer:
                if (!Defines.Environment.is_support_siri)
                {
                    MessagePopup.popup("この機能は「iOS 10」以上が必要です。", null);
                    // This branch uses btn without the null check applied in the Android and
                    // default paths.
                    btn.interactable = true;
                }
                else
                {
                    SpeechInputDlg.popup("正解を英語で回答してください", null, onSpeechResponse, () =>
                    {
                        btn.interactable = true;
                    });
                }
                break;
            default:
                if (btn)
                {
                    btn.interactable = true;
                }
                break;
        }
    }

    public void onSpeechResponse(string text)
    {
        textAnswer.text = text;
        StartCoroutine(checkAnswer());
    }

    public void onSpeechUpdate(string text)
    {
    }

    /// <summary>
    /// Waits one frame before reading textAnswer, so the answer text set in onSpeechResponse is in
    /// place before it is compared.
    /// </summary>
    private IEnumerator checkAnswer()
    {
        yield return null;
        string user_answer = DataLib.getOnlyAlphanumeric(textAnswer.text);
        string correct = DataLib.getOnlyAlphanumeric(i_q.Current.correct);
        string correct2 = DataLib.getOnlyAlphanumeric(i_q.Current.correct2);
        // An empty or all-symbol answer is neither scored nor advanced; only the button is
        // re-enabled, so the same question can be answered again.
        if (!string.IsNullOrEmpty(user_answer))
        {
            // Both sides are reduced to alphanumerics, so punctuation and spacing in speech
            // results never affect the match. correct2 counts only when it is non-empty, which
            // keeps an empty alternative from matching.
            if (user_answer.Equals(correct) || (!string.IsNullOrEmpty(correct2) && user_answer.Equals(correct2)))
            {
                correct_cnt++;
                textAnswer.color = Color.green;
                SoundPlay.play("SND_CORRECT", false);
            }
            else
            {
                textAnswer.color = Color.red;
                SoundPlay.play("SND_WRONG", false);
            }
            yield return new WaitForSeconds(3f);
            showNextQ();
        }
        btnAnswer.interactable = true;
    }

    private void showNextQ()
    {
        textAnswer.text = string.Empty;
        // q_progress is incremented before MoveNext, so after the last question the label briefly
        // shows one past the count, e.g. "<11/10>", before the test ends.
        textProgress.text = string.Format("<{0}/{1}>", ++q_progress, testSource.q_list.Count);
        // The enumerator starts before the first item, so the first call from Start moves onto
        // question one. A false result means all questions have been asked and ends the test.
        if (!i_q.MoveNext())
        {
            if (Defines.Debug.MUST_PASS_ENG_TEST)
            {
                correct_cnt = 9;
            }
            // Clamps the stored level to MAX_LV before the level-up step, so the increment starts
            // from a value in range.
            if (UserData.instance.level > UserData.instance.MAX_LV)
            {
                UserData.instance.level = UserData.instance.MAX_LV;
            }
            // A pass needs at least 7 correct answers, independent of the question count. The
            // result screen judges clear by rate instead, so the two can disagree when the count
            // is not 10.
            if (correct_cnt >= 7)
            {
                // The level rises by one only when the test was taken at or above the user's
                // current level. Taking a lower-level test leaves next_level equal to the current
                // level, so the branch below is skipped.
                int next_level = UserData.instance.level + (loaded_level < UserData.instance.level ? 0 : 1);
                if (UserData.instance.level < next_level)
                {
                    UserData.instance.level = next_level;
                    UserData.instance.correct_count += correct_cnt;
                    is_level_up = true;
                }
            }
            reportToServer();
            return;
        }
        textQ.text = i_q.Current.text;
        StartCoroutine(playQSound(i_q.Current.snd_name));
    }

    private IEnumerator playQSound(string sound_name)
    {
        if (!Defines.Build.RELEASE_MODE)
        {
            Debug.Log("play sound: " + sound_name);
        }
        // A question-specific level selects the sound folder. A level of 0 or less falls back to
        // the level the test was loaded with.
        int lv = i_q.Current.level > 0 ? i_q.Current.level : loaded_level;
        string snd_path = Defines.Path.getTrDataPathByLv(lv) + sound_name;
        yield return StartCoroutine(playSound(snd_path));
    }

    private IEnumerator playSound(string sound_path)
    {
        if (Defines.Build.DEBUG_MODE)
        {
            Debug.Log("play sound: " + sound_path);
        }
        if (Settings.instance.isSoundEnabled)
        {
            App.clearUnused();
            using (WWW www = new WWW("file://" + sound_path))
            {
                yield return www;
                audioSrc.clip = www.GetAudioClip();
                audioSrc.Play();
            }
        }
    }

    private void reportToServer()
    {
        WaitDlg dlg = WaitDlg.popup(null, 0f);
        if (Defines.Build.APP_INFO.isTrial())
        {
            // Trial builds skip the server call and go straight to the result screen.
            onReportComplete(dlg, null);
            return;
        }
        string timestamp = DateTime.Now.Ticks.ToString();
        GameServerApi.getInstance().insertUserGameStatus(UserData.instance.level, loaded_level, UserData.instance.correct_count, timestamp, testSource.q_list.Count, correct_cnt, "speak", (WWW www) =>
        {
            GameServerApi.Result result = new GameServerApi.Result(www);
            if (result.is_success)
            {
                // A failure while parsing the returned user data is swallowed, so the result
                // screen still appears after a successful report.
                try
                {
                    reloadUserData(result.jsonNode);
                }
                catch (Exception e)
                {
                    if (Defines.Build.DEBUG_MODE)
                    {
                        Debug.Log(e);
                    }
                }
            }
            // Runs on both success and failure, so the wait dialog is always hidden and the test
            // always ends.
            onReportComplete(dlg, www);
        });
    }

    private void onReportComplete(WaitDlg dlg, WWW www)
    {
        if (dlg)
        {
            dlg.hide();
        }
        endTest();
    }

    private void endTest()
    {
        TrainingResult result = TrainingResult.create();
        result.correctCount = correct_cnt;
        result.totalCount = testSource.q_list.Count;
        // An empty question list gives 0/0 = NaN here, and isClear is false because NaN > 0.79 is
        // false. With 10 questions, 8 correct (0.8) is the lowest clear.
        float rate = (float)correct_cnt / testSource.q_list.Count;
        result.isClear = rate > 0.79f;
        result.isLevelUp = is_level_up;
        result.level = loaded_level;
        result.isTodayTr = true;
        // Retry restarts from the first question with counters and is_level_up reset; a level
        // already raised is kept.
        result.onRetryClick = () =>
        {
            restart(false);
        };
        result.onHomeClick = () =>
        {
            new MessagePopup.Builder()
                .setMessage(StringsRes.get("MSG_JUMP_SPEAK_TR"))
                .setOkButton(jumpToSpeakTraining)
                .setCancelButton(moveNextSequence)
                .popup();
        };
    }

    private void jumpToSpeakTraining()
    {
        Settings.instance.eng_opt_pron = true;
        SequenceableLoader loader = new SequenceableLoader();
        BundleParams trainingBundle = new BundleParams();
        trainingBundle.put<int>(BundleParams.Params.LV, loaded_level);
        trainingBundle.put<EngTest.PlayType>(BundleParams.Params.PLAY_TYPE, Settings.instance.eng_test_settings.play_type);
        trainingBundle.put<float>(BundleParams.Params.SPEED, Settings.instance.eng_test_settings.play_rate);
        trainingBundle.put<int>(BundleParams.Params.LOOP, Settings.instance.eng_test_settings.loop_count);
        trainingBundle.put<bool>(BundleParams.Params.PRONUNCIATION_MODE, true);
        trainingBundle.put<string>(BundleParams.Params.CANCEL_MSG, StringsRes.get("TXT_CANCEL_INSTALL_WORDS_PRONUN"));
        trainingBundle.put<List<WordData>>(BundleParams.Params.DATA, source);
        loader.push(new TrainingSequence("InstallWords", trainingBundle));
        loader.startSequence();
        // The pronunciation training sequence is queued before this screen moves to its next
        // sequence.
        moveNextSequence();
    }

    private void restart(bool wrong_only = false)
    {
        i_q = testSource.q_list.GetEnumerator();
        correct_cnt = 0;
        q_progress = 0;
        is_level_up = false;
        showNextQ();
    }

    private void OnDestroy()
    {
        IOSUtils.releaseOpenEars();
    }

    private void reloadUserData(SimpleJSON.JSONNode jsonNode)
    {
        UserData.instance.loadFromJson(jsonNode);
        TopMenuCtrl.refreshUserDatas();
    }

    protected override void stopTraining()
    {
        base.stopTraining();
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            IOSUtils.cancelSpeech();
        }
    }
}
