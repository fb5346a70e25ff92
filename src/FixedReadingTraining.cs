/*
 * Runs a fixed-pace reading drill: words from a shared text are shown seven per line with a tick
 * over three timed speed levels, then a clear_fix record is pushed and the next sequence starts. A
 * start message, when set, is shown first and its button begins the run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FixedReadingTraining : TrainingCtrlBase {
	private const int WORDS_PER_LINE = 7;
	public Text txtGuide;
	public Text txtContent;

	//==============================
	private bool paused;

	private void Start() {
		txtContent.text = string.Empty;

		//ガイドを表示
		var msg = bundle.get(BundleParams.Params.START_MSG, string.Empty);
		if (!string.IsNullOrEmpty(msg)) {
			new MessagePopup.Builder()
				.setMessage(msg)
				.setOkButton(StringsRes.get("TXT_START"), () => {
					StartCoroutine(startTrainig());
				})
				.popup();
		} else {
			StartCoroutine(startTrainig());
		}
	}

	private IEnumerator startTrainig() {
		//通常・長い文章
		bool long_ver = bundle.get(BundleParams.Params.LONG_VER, false);

		//再生
		yield return play(long_ver ? new float[]{19,24,19} : new float[]{11,13,11},
				new float[]{0.5f, 0.15f, 0.3f},
				new string[]{StringsRes.get("TXT_GUIDE_READ_STEP1"),
					StringsRes.get("TXT_GUIDE_READ_STEP2"),
					StringsRes.get("TXT_GUIDE_READ_STEP3")});

		endTraining();
	}

	/// <summary>
	/// Builds each line without yielding and shows it only on every seventh word (cnt 7, 14, ...),
	/// then waits that level's delay. The enumerator wraps to the first word when the text runs
	/// out, and the level ends once its play time has passed.
	/// </summary>
	private IEnumerator play(float[] play_times,
			float[] delays, string[] msgs) {

		for (int spd_lv=0; spd_lv < play_times.Length; spd_lv++) {
			txtGuide.text = msgs[spd_lv];

			string[] strs = Defines.DATA_SPD_READING
				.Split(' ');
			var en = strs.GetEnumerator();

			int cnt = 1;
			var start_t = Time.time;
			var str = string.Empty;
			while (Time.time - start_t < play_times[spd_lv]) {
				while (paused) yield return null;

				if (!en.MoveNext()) {
					en.Reset();
					en.MoveNext();
				}
				str += en.Current + " ";
				if (cnt++ % WORDS_PER_LINE != 0) continue;

				txtContent.text = str;
				SoundPlay.play("SND_TOK");
				yield return new WaitForSeconds(delays[spd_lv]);
				str = string.Empty;
			}
			// Clears the last line so no text lingers between levels.
			txtContent.text = string.Empty;
		}
	}

	private void endTraining() {
		getTrainingRecordFromParam().pushTempRecord(DateTime.Now, "clear_fix", "1");
		moveNextSequence();
	}

	//==============================
	override public void cancelTraining() {
		paused = true;
		base.cancelTraining();
	}

	override protected void resumeTraining() {
		paused = false;
	}

}
