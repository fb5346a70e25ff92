/*
 * Runs the eye-movement exercise: one lit ball at a time steps over rows of GameObjects with a
 * tick, through timed speed levels, and then the scene moves to the next sequence. Start either
 * launches the second advanced run at once or shows the guide popup, whose start button calls
 * startTrainig to pick the today, advanced or normal run. Each run chains playBall, which sweeps a
 * row in order, and playBall_adv, which hops between listed indices. All loops wait on the shared
 * paused flag after every step; cancelTraining sets it and resumeTraining clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EyeMuscleTraining : TrainingCtrlBase {
	public Text txtGuide;
	public Text txtSpeed;
	public GameObject[] balls_1;
	public GameObject[] balls_2;
	public GameObject[] balls_today;
	public RectTransform step1;
	public RectTransform step2;
	public RectTransform step_today;

	private bool paused;

	/// <summary>
	/// Starts with every ball hidden and only the first panel showing; the run coroutines switch
	/// panels as they go.
	/// </summary>
	private void Awake() {
		hideBalls();
		step1.gameObject.SetActive(true);
		step2.gameObject.SetActive(false);
		step_today.gameObject.SetActive(false);
	}

	private new void Start() {
		Debug.Log("--- EyeMuscleTraining ---");

		if (bundle.get(BundleParams.Params.ADV2_MODE, false)) {
			StartCoroutine(playBalls_Adv2());
			return;
		}

		//ガイドを表示
		new MessagePopup.Builder()
			.setMessage(StringsRes.get("TXT_GUIDE_EYE_MUSCLE_START"))
			.setOkButton(StringsRes.get("TXT_START"), startTrainig)
			.popup();

		//ガイド音声
		var tts = GetComponent<PlayGuideSpeech>();
		if (tts) tts.startGuide();
	}

	public void startTrainig() {
		//ガイド音声
		var tts = GetComponent<PlayGuideSpeech>();
		if (tts) tts.stop();

		// The today flag wins over the advanced flag when both are set.
		bool today = bundle.get(BundleParams.Params.TODAY_MODE, false);
		bool adv = bundle.get(BundleParams.Params.ADV_MODE, false);
		if (today) {
			Debug.Log("Eye: Today Training");
			StartCoroutine(playBalls_today());
		} else {
			StartCoroutine(adv ? playBalls_Adv() : playBalls());
		}
	}

	private void hideBalls() {
		foreach (var it in balls_1) it.SetActive(false);
		foreach (var it in balls_2) it.SetActive(false);
		foreach (var it in balls_today) it.SetActive(false);
	}

	private IEnumerator playBalls() {
		yield return playBalls_step1();
		yield return playBalls_step2();

		moveNextSequence();
	}

	private IEnumerator playBalls_step1() {
		txtGuide.text = StringsRes.get("TXT_EYE_STEP3");
		yield return playBall(balls_1, new float[]{9.5f},
				new float[]{0.475f}, null);
	}

	private IEnumerator playBalls_step2() {
		step1.gameObject.SetActive(false);
		step2.gameObject.SetActive(true);
		yield return playBall(balls_2, new float[]{7, 3, 5},
				new float[]{0.4375f, 0.1875f, 0.3125f},
				new string[]{StringsRes.get("TXT_EYE2_STEP1"),
					StringsRes.get("TXT_EYE2_STEP2"),
					StringsRes.get("TXT_EYE2_STEP3")},
				false);
	}

	/// <summary>
	/// Runs one speed level per play_times entry, using the delay and message at the same index, so
	/// delays and msgs (when given) need as many entries. A level is at most one pass to the right
	/// and, with enable_reverse, one pass back, and it ends early once its play time has passed;
	/// step 1's 9.5 s at 0.475 s allows about 20 steps. skip_balls hides that many leading balls
	/// only once, because its count is not reset between levels.
	/// </summary>
	private IEnumerator playBall(GameObject[] balls, float[] play_times,
			float[] delays, string[] msgs, bool enable_reverse = true, int skip_balls = 0) {

		yield return null; //次のフレームから開始

		GameObject prev_ball = null;
		for (int spd_lv=0; spd_lv<play_times.Length; spd_lv++) {
			//処理時間を記録
			var start_time = Time.time;

			if (msgs != null) {
				var msg = msgs[spd_lv];
				txtSpeed.text = msg;
				txtGuide.text = msg;
			}

			//球を左から右へ移動
			foreach (var ball in balls) {
				if (prev_ball) prev_ball.SetActive(false);
				// When the previous level ended back on this first ball, the ball has just been
				// hidden and is skipped here, so the next level starts one ball in instead of
				// showing the same position twice.
				if (prev_ball == ball) continue;
				if (skip_balls > 0) {
					skip_balls--;
					continue; //スキップ
				}
				ball.SetActive(true);
				prev_ball = ball;

				SoundPlay.play("SND_TOK");
				yield return new WaitForSeconds(delays[spd_lv]);
				while (paused) yield return null;

				//処理時間を確認
				if (Time.time - start_time >= play_times[spd_lv])
					break;
			}

			//球を右から左へ移動
			if (enable_reverse) {
				// Starts at the second-to-last ball, because the last one closes a full forward
				// pass, and runs back to index 0, which the forward check then skips on the next
				// level.
				for (int i=balls.Length-2; i>=0; i--) {
					if (prev_ball) prev_ball.SetActive(false);
					var ball = balls[i];
					ball.SetActive(true);
					prev_ball = ball;

					SoundPlay.play("SND_TOK");
					yield return new WaitForSeconds(delays[spd_lv]);
					while (paused) yield return null;

					//処理時間を確認
					if (Time.time - start_time >= play_times[spd_lv])
						break;
				}
			} else {
				// With no return pass, the ball still lit is hidden so the next level starts from
				// the left.
				if (prev_ball) prev_ball.SetActive(false);
			}
		}
	}

	private IEnumerator playBalls_Adv() {
		{ //横方向
			int[] idx_list_h = new int[]{0, 8, 1, 9};
			string[] msgs = new string[]{StringsRes.get("TXT_EYE_STEP1"),
				StringsRes.get("TXT_EYE_STEP2"), StringsRes.get("TXT_EYE_STEP3")};
			var delays = new float[]{0.5f, 0.15f, 0.3f};
			yield return playBall_adv(balls_1, idx_list_h, delays, 15, msgs);
		}
		{ //縦方向
			int[] idx_list_v = new int[]{8, 9, 0, 1};
			string[] msgs = new string[]{StringsRes.get("TXT_EYE_V_STEP1"),
				StringsRes.get("TXT_EYE_V_STEP2"), StringsRes.get("TXT_EYE_V_STEP3")};
			var delays = new float[]{0.5f, 0.15f, 0.3f};
			yield return playBall_adv(balls_1, idx_list_v, delays, 15, msgs);
		}

		moveNextSequence();
	}

	/// <summary>
	/// Chains the full daily set: the today row, the first row again with its first ball skipped,
	/// two hop patterns on that row, then the second-row run. A clear_eye record is stored only
	/// when the parameters supply a record.
	/// </summary>
	private IEnumerator playBalls_today() {
		step1.gameObject.SetActive(true);
		step2.gameObject.SetActive(false);
		step_today.gameObject.SetActive(true);
		yield return playBall(balls_today, new float[]{9, 3, 6},
				new float[]{0.45f, 0.15f, 0.3f},
				new string[]{StringsRes.get("TXT_EYE_STEP1"),
					StringsRes.get("TXT_EYE_STEP2"),
					StringsRes.get("TXT_EYE_STEP3")});

		step2.gameObject.SetActive(false);
		step_today.gameObject.SetActive(false);
		yield return playBall(balls_1, new float[]{9, 3, 6},
				new float[]{0.45f, 0.15f, 0.3f},
				new string[]{StringsRes.get("TXT_EYE_V_STEP1"),
					StringsRes.get("TXT_EYE_V_STEP2"),
					StringsRes.get("TXT_EYE_V_STEP3")}, true, 1);

		yield return playBall_adv(balls_1, new int[]{0, 8, 1, 9},
				new float[]{0.666666667f, 0.138888889f, 0.208333333f}, 14,
				new string[]{StringsRes.get("TXT_EYE_X_STEP1"),
					StringsRes.get("TXT_EYE_X_STEP2"),
					StringsRes.get("TXT_EYE_X_STEP3")});
		yield return playBall_adv(balls_1, new int[]{0, 1, 8, 9},
				new float[]{0.666666667f, 0.138888889f, 0.208333333f}, 14,
				new string[]{StringsRes.get("TXT_EYE_XV_STEP1"),
					StringsRes.get("TXT_EYE_XV_STEP2"),
					StringsRes.get("TXT_EYE_XV_STEP3")});

		yield return playBalls_step2();

		var record = getTrainingRecordFromParam();
		if (record != null)
			record.pushTempRecord(DateTime.Now, "clear_eye", "1");

		moveNextSequence();
	}

	/// <summary>
	/// Hops between the balls at the idx_list positions in turn for exactly three levels, so
	/// delay_list and msg_list need three entries. Each level lasts play_time / 3 seconds; for
	/// example 15 / 3 = 5 s gives about 10 hops at 0.5 s. The index i carries over between levels,
	/// so the pattern continues instead of restarting.
	/// </summary>
	private IEnumerator playBall_adv(GameObject[] balls, int[] idx_list, float[] delay_list, float play_time, string[] msg_list) {

		yield return null; //次のフレームから開始

		int i = 0;
		GameObject prev_ball = null;
		for (int spd_lv=0; spd_lv<3; spd_lv++) {
			//処理時間を記録
			var start_t = Time.time;

			txtGuide.text = msg_list[spd_lv];

			while (Time.time - start_t < play_time/3) {
				if (prev_ball) prev_ball.SetActive(false);

				var idx = idx_list[i];
				var ball = balls[idx];
				ball.SetActive(true);
				prev_ball = ball;
				i = (i+1) % idx_list.Length;

				SoundPlay.play("SND_TOK");
				yield return new WaitForSeconds(delay_list[spd_lv]);
				while (paused) yield return null;
			}
		}
		if (prev_ball) prev_ball.SetActive(false);
	}

	private IEnumerator playBalls_Adv2() {
		step1.gameObject.SetActive(false);
		step2.gameObject.SetActive(true);
		yield return playBall(balls_2, new float[]{13, 3, 5},
				new float[]{0.8125f, 0.1875f, 0.3125f},
				new string[]{StringsRes.get("TXT_EYE2_STEP1"),
					StringsRes.get("TXT_EYE2_STEP2"),
					StringsRes.get("TXT_EYE2_STEP3")},
				false);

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
