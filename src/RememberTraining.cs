/*
 * Runs a two-phase memory drill: PlayWordList shows the words, then after a guide popup
 * TestRememberWords quizzes them on a grid. The test's rank and correct count go into the training
 * record from the bundle, which is then saved, and a second popup leads on to the next sequence.
 * Cancel and stop pause both views before the base handling runs; resume unpauses them.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using UnityEngine.UI;


public class RememberTraining : TrainingCtrlBase
{
    PlayWordList wordListView;
    TestRememberWords testView;
	public const string PARAM_CANCLE_TO = "cancle_to";

    void Start()
    {
        testView = GetComponentInChildren<TestRememberWords>();
        // Kept hidden during the word phase and shown only once the guide popup is confirmed.
        testView.gameObject.SetActive(false);

        wordListView = GetComponentInChildren<PlayWordList>();
        wordListView.startTraining(onPlayWordsComplete);

    }

    public override void release()
    {
        GetComponent<PopupWindow>().hide();
    }

    void onPlayWordsComplete()
    {
        MessagePopup.popup(StringsRes.get("TXT_GUIDE_REM_TEST"), () =>
        {
            testView.gameObject.SetActive(true);
            testView.startTrainig(endTraining);
        });

    }

    private void endTraining(TrainingRank rank, int correct_cnt)
    {
        // The record comes from the bundle parameters and may be absent; then nothing is stored,
        // but the flow still moves on.
        ITrRecord tr = getTrainingRecordFromParam();
        if (tr != null)
        {
            tr.pushTempRecord(DateTime.Now, "eng_remember", new TrainingRank[]{rank});
            tr.pushTempRecord(DateTime.Now, "remember_cnt", correct_cnt.ToString());
            tr.saveTempRecord();
        }

        MessagePopup.popup(StringsRes.get("TXT_GUIDE_NEXT_TO_ENG"), goNext);
    }

    void goNext()
    {
        moveNextSequence();
    }

	public override void cancelTraining ()
	{
        // Paused before base.cancelTraining so both views stay frozen while its confirm popup is
        // open.
        wordListView.pause = true;
        testView.pause = true;
		base.cancelTraining ();
	}

    protected override void stopTraining()
    {
        wordListView.pause = true;
        testView.pause = true;
        base.stopTraining();
    }

    protected override void resumeTraining()
    {
        wordListView.pause = false;
        testView.pause = false;
    }


}
