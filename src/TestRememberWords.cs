/*
 * Runs the timed word-recall test: startTrainig clones btnSample into a 6×5 grid of 30 buttons,
 * labels them with random words from the remembered words plus the extra words, and starts a
 * 30-second clock that Update shows and checks. Each tap disables its button and counts a hit if
 * the word is in the remembered list; the test ends after ten taps or at timeout, and onComplete
 * gets a rank from the hit ratio plus the hit count. TrainingCtrlBase reads parameters from its
 * TrainingSequence bundle, runs the cancel, stop and resume steps, and advances or stops the
 * sequence.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine.UI;
using System.Linq;

public class TestRememberWords : MonoBehaviour
{
    public Text txtTime;
    public Text txtCorrectCnt;
    public Button btnSample;

    Action<TrainingRank, int> onComplete;

    bool started = false;
    float start_time;
    int correctCnt = 0;
    int total_click_cnt = 0;

    /// <summary>
    /// Set by the owning training screen; while true, Update neither redraws nor checks the clock.
    /// </summary>
    public bool pause;

    const float limit_time_sec = 30f;

    List<Button> choiceBtns = new List<Button>();

    const float BTN_CELL_WIDTH = 360f;
    const float BTN_CELL_HEGIHT = 110f;

    const float BTN_RECT_WIDTH = 1440f;
    const float BTN_RECT_HEIGHT = 440f;
    
    public Transform btnParent;

    float btn_rect_left;
    float btn_rect_top;

    void Start()
	{
        btnSample.gameObject.SetActive(false);
    }

    void Update()
    {
        if (!started || pause) return;

        float spend_sec = Time.time - start_time;
        float remain_sec = limit_time_sec - spend_sec;
        // The cast binds before the division: with 29.6 s left, (int)29.6 is 29, giving "00:29".
        int m = (int)remain_sec / 60;
        int s = (int)remain_sec % 60;
        txtTime.text = string.Format("{0:00}:{1:00}", m, s);

        // endTraining disables this component, so Update stops after the first timeout.
        if (remain_sec <= 0)
        {
            endTraining();
        }

    }

    void createButtons()
    {
        choiceBtns.Clear();

        // Left and top edges of a 1440×440 area centred on the sample: five columns 360 apart run
        // from left to left + 1440, and six rows 110 apart run down from top.
        btn_rect_left = btnSample.transform.localPosition.x - (BTN_RECT_WIDTH / 2);
        btn_rect_top = btnSample.transform.localPosition.y + (BTN_RECT_HEIGHT / 2);

        for (int i = 0; i < 30; i++)
        {
            int row = i / 5;
            int col = i % 5;
            var btn = createButton(row, col);
            // btn is declared inside the loop, so each listener captures its own button.
            btn.onClick.AddListener(() => onBtnClick(btn));
            choiceBtns.Add(btn);
        }

        // The sample is destroyed after cloning, so createButtons, and with it startTrainig, can
        // run only once per component.
        Destroy(btnSample.gameObject);
    }

    Button createButton(int row, int col)
    {
        var obj = GameObject.Instantiate<GameObject>(btnSample.gameObject);
        obj.transform.SetParent(this.btnParent);
        obj.transform.localScale = new Vector2(1, 1);
        var pos = new Vector2(btn_rect_left + col * BTN_CELL_WIDTH, btn_rect_top - row * BTN_CELL_HEGIHT);
        obj.transform.localPosition = pos;
        obj.SetActive(true);
        return obj.GetComponent<Button>();
    }

    public void startTrainig(Action<TrainingRank, int> onComplete)
    {
        this.onComplete = onComplete;

        createButtons();
        prepareData();
        
        started = true;
        start_time = Time.time;
        total_click_cnt = 0;
        correctCnt = 0;
    }

    void prepareData()
    {
        // The two lists together need at least 30 words, or indexing the emptied list throws; each
        // pick removes its entry, so a word lands on one button unless a list holds it twice.
        List<string> list = new List<string>(30);
        list.AddRange(RememberWordsSettings.instance.words);
        list.AddRange(RememberWordsSettings.instance.extra_words);

        foreach (var btn in choiceBtns)
        {
            int ndx = UnityEngine.Random.Range(0, list.Count);
            Text txt = btn.GetComponentInChildren<Text>();
            txt.text = list[ndx];
            list.RemoveAt(ndx);
        }
    }

    public void onBtnClick(Button btn)
    {
        // Taps after the end (time out or ten taps) count for nothing.
        if (!started) return;

        // Disabled so the same button cannot be counted twice.
        btn.interactable = false;
        string click_word = btn.GetComponentInChildren<Text>().text;

        const int limit_click_cnt = 10;
        total_click_cnt++;

        if (RememberWordsSettings.instance.words.Contains(click_word))
        {
            SoundPlay.play("SND_CORRECT");
            this.txtCorrectCnt.text = StringsRes.format("FMT_CORRECT_CNT", ++correctCnt, RememberWordsSettings.instance.words.Count);
        }
        else
        {
            SoundPlay.play("SND_WRONG");
        }

        if (total_click_cnt >= limit_click_cnt)
        {
            endTraining();
        }
    }

    void endTraining()
    {
        started = false;
        this.enabled = false;

        if (onComplete != null)
        {
            onComplete(getResultRank(), correctCnt);
        }
    }

    TrainingRank getResultRank()
    {
        // With 10 remembered words, 7 hits give 0.7, rank B, and 4 hits give 0.4, rank D.
        float ratio = (float)correctCnt / RememberWordsSettings.instance.words.Count;
        if (ratio >= 1.0f) return TrainingRank.S;
        if (ratio >= 0.9f) return TrainingRank.A;
        if (ratio >= 0.7f) return TrainingRank.B;
        if (ratio >= 0.5f) return TrainingRank.C;
        if (ratio >= 0.4f) return TrainingRank.D;
        return TrainingRank.E;
    }

    void release()
    {
        Destroy(this.gameObject);
    }

}

public class TrainingCtrlBase : SequenceCtrlBase
{
	protected TrainingSequence sequence;

	/// <summary>
	/// A sequence that is not a TrainingSequence leaves this null, and bundle then returns an empty
	/// BundleParams. The time scale is reset so a zero scale left by a cancel, as in
	/// SpeedRememberTraining, does not carry into this screen.
	/// </summary>
	public override void setSequence (ISequence sequence)
	{
		this.sequence = sequence as TrainingSequence;
		Time.timeScale = 1;
	}


	protected BundleParams bundle
	{
		get
		{
			return sequence == null ? new BundleParams() : sequence.getBundle();
		}
	}

	protected virtual string getCancelReturnPrefab()
	{
		return bundle.get<string>(BundleParams.Params.CANCEL_TO, null);
	}


	public virtual void cancelTraining()
	{
        string cancel_msg = bundle.get<string>(BundleParams.Params.CANCEL_MSG, string.Empty);

        if (Defines.Build.DEBUG_MODE)
        {
            Debug.Log("cancel Training: " + cancel_msg);
            Debug.Log("cancel to: " + getCancelReturnPrefab());
        }


        // With a message, OK stops and Cancel resumes; without one the training stops at once.
        if (!string.IsNullOrEmpty(cancel_msg))
        {
            new MessagePopup.Builder().setMessage(cancel_msg).setOkButton(() =>
            {
                stopTraining();
            }).setCancelButton(() =>
            {
                resumeTraining();
            }).popup();
            return;
        }

        stopTraining();
    }

    protected virtual void stopTraining()
    {
        // Coroutines stop before release, then stopAllSequence ends the whole sequence; sequence
        // must be set here.
        StopAllCoroutines();
        release();
        sequence.stopAllSequence();
    }

    protected virtual void resumeTraining()
    {
    }

    public void moveNextSequence()
    {
        // Release runs before the sequence advances, and runs even when no sequence is set.
        release();

        if (sequence != null)
        {
            sequence.moveNextSequence();
        }
    }

    public virtual void release()
    {
    }

    protected ITrRecord getTrainingRecordFromParam()
    {
        return bundle.get<ITrRecord>(BundleParams.Params.RECORD, null);
    }
}
