/*
 * Runs a three-step speed-reading drill. Start covers the screen with bg and shows the guide
 * popup; its last callback starts startTrainig, which moves bg behind, stops the guide speech and
 * runs playStep three times with different word delays. Each step plays a named beep, waits for it
 * to end, then flashes words from a fixed text in lines of seven for play_time seconds. Cancel
 * freezes time and audio through Time.timeScale and the paused flag; resume undoes both, and stop
 * restores the time scale and silences every beep.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine.UI;


public class SpeedRememberTraining : TrainingCtrlBase
{
	public RectTransform bg;
	public Text txtGuide;
	public GameObject guideRead;
	public Text txtContent;
	public MessagePopup guidePopup;

	const float BASE_TEXT_DELAY = 0.3f;

	const int WORDS_PER_LINE = 7;

	public AudioSource[] beepSounds;
	public Button btnClose;

	/// <summary>
	/// Set by cancelTraining and cleared by resumeTraining; playStep polls it every half second.
	/// </summary>
	bool paused = false;

	/// <summary>
	/// Last beep started by playBeep, the one cancel pauses and resume unpauses; null until the
	/// first beep plays.
	/// </summary>
	AudioSource playNow;

	
	void Start()
	{
		bg.SetAsLastSibling();

		guidePopup.gameObject.SetActive (false);

		btnClose.gameObject.SetActive (false);

		txtGuide.gameObject.SetActive(false);
		guideRead.SetActive(false);
		txtContent.gameObject.SetActive (false);
		txtContent.text = string.Empty;

		raldano.Util.fadeout (100).transform.SetParent (transform);

		guidePopup.gameObject.SetActive (true);
		guidePopup.transform.SetAsLastSibling ();
		guidePopup.setPopup (null, null, null, () => 
		{
			StartCoroutine(startTrainig());
		});
	}



	IEnumerator startTrainig()
	{
		bg.SetAsFirstSibling ();

        PlayGuideSpeech guide = GetComponent<PlayGuideSpeech>();
        if (guide)
        {
            guide.stop();
        }

        bool long_ver = bundle.get<bool>(BundleParams.Params.LONG_VER, false);

        // Seconds each step shows words: 25 in the long version, 12 otherwise.
        float play_time = long_ver ? 25f : 12f;

        string beep_type = long_ver ? "BEEP" : "BEEP_L";

        btnClose.gameObject.SetActive(true);

        yield return StartCoroutine(playStep(beep_type + "_STEP1", StringsRes.get("TXT_GUIDE_SPD_STEP1"), BASE_TEXT_DELAY, play_time));

        // Word delays are 0.3, 0.05 and 0.1 seconds, so in the same play_time step 2 shows about
        // six times as many words as step 1, frame timing allowing.
        yield return StartCoroutine(playStep(beep_type + "_STEP2", StringsRes.get("TXT_GUIDE_SPD_STEP2"), BASE_TEXT_DELAY/6, play_time));

        yield return StartCoroutine(playStep(beep_type + "_STEP3", StringsRes.get("TXT_GUIDE_SPD_STEP3"), BASE_TEXT_DELAY/3, play_time));

		ITrRecord tr_record = this.getTrainingRecordFromParam ();
		if (tr_record != null)
		{
			tr_record.pushTempRecord (System.DateTime.Now, "clear_speed", "1");
		}
        else
        {
            Debug.Log("getTrainingRecordFromParam -> " + tr_record);
        }

        moveNextSequence();
    }



	/// <summary>
	/// Matches on the AudioSource's GameObject name and returns its clip length; with no match it
	/// returns 0 and playNow keeps its previous value.
	/// </summary>
	float playBeep(string sound)
	{
		foreach (var s in beepSounds)
		{
			if (s.name.Equals(sound))
			{
				s.Play ();
                playNow = s;
                return s.clip.length;
			}
		}
		return 0f;
	}

    IEnumerator playStep(string sound, string guide_msg, float delay_sec, float play_time)
    {
        txtContent.gameObject.SetActive(false);
        txtGuide.gameObject.SetActive(true);
        guideRead.SetActive(false);

        txtGuide.text = guide_msg;

        float beep_sec = playBeep(sound);

		// Holds until the beep has finished and while paused, checking every half second.
		while(paused || playNow.isPlaying)
		{
			yield return new WaitForSeconds(0.5f);
		}

		txtGuide.gameObject.SetActive (false);
		guideRead.SetActive (true);
		txtContent.gameObject.SetActive (true);
		txtContent.text = string.Empty;

		string[] words = Defines.DATA_SPD_READING.Split (new char[]{ ' ' });

		IEnumerator it = words.GetEnumerator ();
		int i = 0;
		// Time.fixedTime and WaitForSeconds both follow Time.timeScale, so the zero scale set in
		// cancelTraining halts both this timer and the word pace.
		float start_time = Time.fixedTime;
		while (Time.fixedTime - start_time < play_time)
		{
			yield return new WaitForSeconds(delay_sec);

            while (paused)
            {
                yield return new WaitForSeconds(0.5f);
            }

            // When the text runs out the enumerator restarts at the first word, so words keep
            // coming until play_time has passed.
            if (!it.MoveNext())
			{
				it.Reset ();
				it.MoveNext ();
			}

			// Lines of 7 words: the line is cleared before words 1, 8, 15, ..., so the 7th word stays
			// shown until the next word starts a new line.
			if (i++ % WORDS_PER_LINE == 0)
			{
                txtContent.text = string.Empty;
			}

			txtContent.text += it.Current + " ";

		}

		txtContent.text = string.Empty;
	}


    public override void cancelTraining()
    {
        Time.timeScale = 0;
        paused = true;

        try
        {
            // playNow is still null before the first beep; the catch logs that and the cancel goes
            // on.
            playNow.Pause();
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex);
        }

        base.cancelTraining();
    }

    protected override void stopTraining()
    {
        Time.timeScale = 1;

        try
        {
            foreach(var a in beepSounds)
            {
                a.Stop();
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex);
        }

        base.stopTraining();
    }

    protected override void resumeTraining()
    {
        Time.timeScale = 1;

        try
        {
            playNow.UnPause();
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex);
        }

         paused = false;
    }


}
