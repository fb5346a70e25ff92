/*
 * Runs a spoken English test over a word list passed in through the bundle. Each question's text
 * is shown and its sound played, the learner answers by speech recognition, and the recognized
 * text is checked against one or two accepted answers. After the last question the code may raise
 * the user's level, reports the result to the game server (skipped in trial builds) and then opens
 * a result screen with retry and home actions. All steps share the question enumerator and the
 * counters, and Start must load the data before the first question is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class EngSpkTest : TrainingCtrlBase
{
    public Text textQ;
    public Text textAnswer;
    public Text textProgress;
    public AudioSource audioSrc;
    public Button btnAnswer;

    /// <summary>
    /// List&lt;T&gt;.Enumerator is a struct, so keeping it in a field lets MoveNext advance the
    /// stored position. Current is only meaningful after MoveNext has returned true, and restart
    /// replaces the whole enumerator.
    /// </summary>
    private List<EngTestData.Q>.Enumerator i_q;
    private int loaded_level;
    private int correct_cnt;
    /// <summary>
    /// Pre-incremented in showNextQ, so the progress text starts at 1.
    /// </summary>
    private int q_progress;
    /// <summary>
    /// Set only when the user's level was actually raised, and passed on to the result screen.
    /// </summary>
    private bool is_level_up;
    private List<WordData> source;
    private EngTestData testSource = new EngTestData();

    void Start()
    {
        // loadData creates the enumerator that showNextQ advances, so it has to run first.
        loadData();
        showNextQ();
    }

    private void loadData()
    {
        // Falls back to 0 when the bundle has no level.
        loaded_level = bundle.get<int>(BundleParams.Params.LV, 0);
        source = bundle.get<List<WordData>>(BundleParams.Params.DATA, null);
        testSource.load(source);
        // The enumerator is taken after load so that it walks over the filled question list.
        i_q = testSource.q_list.GetEnumerator();
    }

    /// <summary>
    /// Disables the button while recognition runs. Every path that cannot start recognition enables
    /// it again, and otherwise checkAnswer enables it after the answer has been judged.
    /// </summary>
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
                // The recognized text is expected back through this object's name and the method
                // name "onSpeechResponse", which is why that method is public.
                AndroidUtils.startSpeechToText(string.Format("「{0}」", i_q.Current.text), name, "onSpeechResponse");
                break;
            case RuntimePlatform.IPhonePlayer:
                if (!Defines.Environment.is_support_siri)
                {
                    MessagePopup.popup("この機能は「iOS 10」以上が必要です。", null);
                    btn.interactable = true;
                }
                else
                {
                    // Cancelling the dialog enables the button again, while a result goes to
                    // onSpeechResponse.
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

    /// <summary>
    /// Shows the recognized text, then judges it in a coroutine.
    /// </summary>
    public void onSpeechResponse(string text)
    {
        textAnswer.text = text;
        StartCoroutine(checkAnswer());
    }

    public void onSpeechUpdate(string text)
    {
    }

    /// <summary>
    /// Waits one frame first. Both sides go through the same DataLib filter and are compared with
    /// case-sensitive Equals, and correct2 counts only when it is non-empty. An empty answer is not
    /// judged: the question stays and the button comes back so the user can try again.
    /// </summary>
    private IEnumerator checkAnswer()
    {
        yield return null;
        string user_answer = DataLib.getOnlyAlphanumeric(textAnswer.text);
        string correct = DataLib.getOnlyAlphanumeric(i_q.Current.correct);
        string correct2 = DataLib.getOnlyAlphanumeric(i_q.Current.correct2);
        if (!string.IsNullOrEmpty(user_answer))
        {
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
            // Keeps the colored answer on screen for three seconds before moving on.
            yield return new WaitForSeconds(3f);
            showNextQ();
        }
        btnAnswer.interactable = true;
    }

    private void showNextQ()
    {
        textAnswer.text = string.Empty;
        textProgress.text = string.Format("<{0}/{1}>", ++q_progress, testSource.q_list.Count);
        // When there are no questions left, the outcome is settled here instead of showing another
        // question.
        if (!i_q.MoveNext())
        {
            if (Defines.Debug.MUST_PASS_ENG_TEST)
            {
                correct_cnt = 9;
            }
            // Clamps the level to MAX_LV before any increase.
            if (UserData.instance.level > UserData.instance.MAX_LV)
            {
                UserData.instance.level = UserData.instance.MAX_LV;
            }
            if (correct_cnt >= 7)
            {
                // The level goes up only when the test level is at least the current level. For
                // example, with level 3 and loaded_level 3, next_level is 4; with loaded_level 2
                // it stays 3 and nothing changes.
                int next_level = UserData.instance.level + (loaded_level < UserData.instance.level ? 0 : 1);
                if (UserData.instance.level < next_level)
                {
                    UserData.instance.level = next_level;
                    // correct_count is added only together with a level-up.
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
        // A question level of 0 or less falls back to the test level when the sound folder is
        // picked.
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
            // Clears unused resources before loading a new clip from the local file URL.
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
        // The wait dialog stays up until onReportComplete runs.
        WaitDlg dlg = WaitDlg.popup(null, 0f);
        if (Defines.Build.APP_INFO.isTrial())
        {
            onReportComplete(dlg, null);
            return;
        }
        string timestamp = DateTime.Now.Ticks.ToString();
        // onReportComplete runs whatever the server returns. A failing reload is only logged in
        // debug builds, so the result screen still appears.
        GameServerApi.getInstance().insertUserGameStatus(UserData.instance.level, loaded_level, UserData.instance.correct_count, timestamp, testSource.q_list.Count, correct_cnt, "speak", (WWW www) =>
        {
            GameServerApi.Result result = new GameServerApi.Result(www);
            if (result.is_success)
            {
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
        // For example, 8 of 10 gives 0.8 and counts as clear, while 7 of 10 gives 0.7 and does
        // not, even though 7 is enough for a level-up. With an empty list, 0f/0 is NaN, and NaN >
        // 0.79 is false.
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
            // OK starts pronunciation training on the same words, and Cancel only moves on to the
            // next sequence.
            new MessagePopup.Builder()
                .setMessage(StringsRes.get("MSG_JUMP_SPEAK_TR"))
                .setOkButton(jumpToSpeakTraining)
                .setCancelButton(moveNextSequence)
                .popup();
        };
    }

    /// <summary>
    /// Turns on the pronunciation option and queues InstallWords with the same level, word source
    /// and play settings. It then leaves this training through moveNextSequence.
    /// </summary>
    private void jumpToSpeakTraining()
    {
        Settings.instance.eng_opt_pron = true;
        SequenceableLoader loader = new SequenceableLoader();
        BundleParams trainingBundle = new BundleParams();
        trainingBundle.put(BundleParams.Params.LV, loaded_level);
        trainingBundle.put(BundleParams.Params.PLAY_TYPE, Settings.instance.eng_test_settings.play_type);
        trainingBundle.put(BundleParams.Params.SPEED, Settings.instance.eng_test_settings.play_rate);
        trainingBundle.put(BundleParams.Params.LOOP, Settings.instance.eng_test_settings.loop_count);
        trainingBundle.put(BundleParams.Params.PRONUNCIATION_MODE, true);
        trainingBundle.put(BundleParams.Params.CANCEL_MSG, StringsRes.get("TXT_CANCEL_INSTALL_WORDS_PRONUN"));
        trainingBundle.put(BundleParams.Params.DATA, source);
        loader.push(new TrainingSequence("InstallWords", trainingBundle));
        loader.startSequence();
        moveNextSequence();
    }

    /// <summary>
    /// Uses a fresh enumerator and zeroes the counters so the next run is counted on its own.
    /// </summary>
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
        // Frees the iOS speech resources when this object is destroyed.
        IOSUtils.releaseOpenEars();
    }

    private void reloadUserData(SimpleJSON.JSONNode jsonNode)
    {
        // Replaces the local user data with the server's copy, then refreshes the top menu's
        // display of it.
        UserData.instance.loadFromJson(jsonNode);
        TopMenuCtrl.refreshUserDatas();
    }

    protected override void stopTraining()
    {
        base.stopTraining();
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iOS, stopping the training also cancels any speech recognition still running.
            IOSUtils.cancelSpeech();
        }
    }
}
