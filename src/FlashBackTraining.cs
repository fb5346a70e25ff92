/*
 * Flashes word cards, each an image with English and Japanese text, in three phases that each have
 * their own beep sound, then shows the end message and moves on. Words come from the bundle or,
 * failing that, are fetched ten at a time from the game server for the current level. Images are
 * loaded once, before the start popup launches the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FlashBackTraining : TrainingCtrlBase {
	private int loaded_lv;
	private List<WordData> source;
	private Sprite[] images;

	public Image image;
	public Text text_word;
	public AudioSource[] beep_sounds;

	//==============================
	private bool is_paused;
	private bool is_canceling;

	private void Start() {
		loaded_lv = bundle.get(BundleParams.Params.LV, 1);
		source = bundle.get<List<WordData>>(BundleParams.Params.DATA, null);
		if (source == null) {
			loadData();
		} else {
			startTraining();
		}
	}

	private void loadData() {
		var wait_dlg = WaitDlg.popup();
		// Level 3, for example, asks for items 21 to 30.
		var s_no = (loaded_lv-1) * 10 + 1;
		GameServerApi.getInstance().getContents(s_no, 10, (www) => {
			var result = new GameServerApi.Result(www);
			if (result.is_success) {
				var db = new WordDB();
				db.loadFromJson(result.jsonNode["items"].AsArray, loaded_lv);
				source = db.items;
				startTraining();
			} else {
				MessagePopup.popup(StringsRes.get("ERR_NET"));
			}
			// The wait dialog closes on success and on failure alike; after a failure the training
			// does not start.
			wait_dlg.hide();
		});
	}

	private void startTraining() {
		//画像を読み込み
		images = new Sprite[10];
		var idx = 0;
		foreach (var word in source) {
			var img_path = Defines.Path.getTrDataPathByLv(word.level) + word.img_name;
			images[idx++] = SpriteLoader.loadOrFindSprite(img_path);
		}

		//ガイドを表示
		var msg = bundle.get(BundleParams.Params.START_MSG, "トレーニングを始めます。");
		MessagePopup.popup(msg, () => {
			StartCoroutine(excuteTrainingPlan());
		});
	}

	private IEnumerator excuteTrainingPlan() {
		yield return null; //次のフレームから開始

		App.clearUnused();

		int i_play = 0;
		// Phase i uses delay_list[i] and repeat_count_list[i], so there can be at most three beep
		// sounds. With ten words each phase lasts about 3.08 s (4 × 10 × 0.0769, 3 × 10 × 0.1026,
		// 1 × 10 × 0.3077).
		float[] delay_list = new float[]{0.076923076f, 0.102564104f, 0.30769232f};
		int[] repeat_count_list = new int[]{4,3,1};
		foreach (var beep_snd in beep_sounds) {
			beep_snd.Play();

			//repeat
			for (int cnt=0; cnt<repeat_count_list[i_play]; cnt++) {
				//play
				int i_img = 0;
				foreach (var word in source) {
					image.sprite = images[i_img++];
					image.color = Color.white;
					text_word.text = word.word_en + "\n" + word.word_jp;
					yield return new WaitForSeconds(delay_list[i_play]);

					//check pauseing
					if (is_paused) {
						// The phase's beep is held while paused and started again afterwards.
						beep_snd.Pause();
						while (is_paused) yield return null;
						beep_snd.Play();
					}
				}
			}
			beep_snd.Stop();
			i_play++;
		}

		//ガイドを表示
		var msg = bundle.get(BundleParams.Params.END_MSG, "トレーニングを終了します。");
		MessagePopup.popup(msg, moveNextSequence);
	}

	protected override void stopTraining() {
		base.stopTraining();
	}

	private void OnDestroy() {
		App.clearUnused();
	}
	/// <summary>
	/// Backgrounding the app pauses the run just as cancelTraining does; coming back resumes it
	/// unless the cancel prompt is still open.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus) {
		if (pauseStatus) {
			Debug.Log("** App: onPuase");
			is_paused = true;
		} else {
			Debug.Log("** App: onResume");
			is_paused = is_canceling;
		}
	}

	//==============================
	override public void cancelTraining() {
		is_paused = is_canceling = true;
		base.cancelTraining();
	}

	override protected void resumeTraining() {
		is_paused = is_canceling = false;
	}
}
