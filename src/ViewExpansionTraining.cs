/*
 * Shows a start popup, then on the board animates a circle for one second followed by a box for
 * one second, looping a beep if sound is allowed. When the box finishes it writes "clear_viewex"
 * to the training record and moves to the next sequence.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ViewExpansionTraining : TrainingCtrlBase
{
    CircleDrawer circleDr;
	BoxDrawer boxDr;
	public RectTransform board;

	public AudioSource beepPlayer;
 
    void Awake()
    {
        circleDr = GetComponentInChildren<CircleDrawer>();
        boxDr = GetComponentInChildren<BoxDrawer>();

        board.gameObject.SetActive(false);
    }

    void Start()
    {        
        new MessagePopup.Builder().setMessage(StringsRes.get("TXT_GUIDE_VIEW_EX_START")).setOkButton(StringsRes.get("TXT_START"), startTrainig).popup();
    }



    void startTrainig()
    {
        var guide = GetComponent<PlayGuideSpeech>();
        if (guide)
        {
            guide.stop();
        }

        board.gameObject.SetActive(true);

        // The box stays disabled during the circle phase; the enabled flags tell stop and resume
        // which drawer is active.
        boxDr.enabled = false;
        
		circleDr.startTween(1f, () =>
        {
            circleDr.gameObject.SetActive(false);
            circleDr.enabled = false;

            boxDr.enabled = true;
            boxDr.startTween(1f, () =>
            {
                boxDr.gameObject.SetActive(false);
                endTraining();
            });
        });

        if (Settings.instance.checkSoundPlayable())
        {
            beepPlayer.loop = true;
            beepPlayer.Play();
        }

    }

    void endTraining()
    {
        beepPlayer.Stop();

        ITrRecord tr_record = getTrainingRecordFromParam();
        tr_record.pushTempRecord(DateTime.Now, "clear_viewex", "1");

		moveNextSequence();
    }


    public override void cancelTraining()
    {
        Debug.Log("cancel training");

		beepPlayer.Pause ();

        // Both drawers are paused whatever the phase, while resume restarts only the enabled one.
        circleDr.pause();
		boxDr.pause();


        base.cancelTraining();
    }

    protected override void stopTraining()
    {
        beepPlayer.Stop();

		if (circleDr.enabled)
		{
			circleDr.pause();
		}
		if (boxDr.enabled)
		{
			boxDr.pause();
		}

        base.stopTraining();
    }

    protected override void resumeTraining()
    {
        beepPlayer.UnPause ();

		if (circleDr.enabled)
		{
			circleDr.resume();
		}
		if (boxDr.enabled)
		{
			boxDr.resume();
		}
    }

}
