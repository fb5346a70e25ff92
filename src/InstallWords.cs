/*
 * Drives a vocabulary drill screen that either auto-plays a word list at three speeds or, in
 * pronunciation mode, lets the learner step through words, record themselves and check their
 * speech. Start reads the word list, favourites and playback settings from the bundle (falling
 * back to the local CSV and the server), builds the speed table, and then calls startTraining
 * directly or from the start-message popup. In the auto-play path, playAll runs playWords once per
 * speed per loop, and playWords runs playWord for each word. play_word_idx is the shared cursor
 * that favourites, recording, playback and speech checking all index into examples with.
 * Favourites are held in favData, and batch additions are queued in addFavIdxs until the playback
 * loops end.
 */
using raldano;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class InstallWords : TrainingCtrlBase {
	const float SPD_RATE_STEP = 0.5f;   // 再生速度変更幅（単位：倍率）
	/// <summary>
	/// Recording length in seconds: it is passed to Microphone.Start as the clip length, and Update
	/// stops recording once this much time has passed.
	/// </summary>
	const int RECORD_LEN = 11;

	public Text txtWord;
	public Image imgWord;
	public Text txtInstallProgress;	// 単語学習の進捗表示：Text
	public Text txtSpdInfo;			// 再生速度情報：Text

	public Text txtSpeechText;
	public Text recordTime;
	public Button btnRecStart;
	public Button btnRecStop;
	public Button btnMoveNextWord;
	public Button btnMovePrevWord;
	public Button btnAddFav;
	public Button btnAddFav_Batch;
	public Image icon_fav;

	public RectTransform mainBoard;

	public GameObject	pronunMoveCtrls;
	public GameObject	pronunRecCtrls;
	public AudioSource	speaker_for_record;

	private int				loaded_level = 0;	// 学習パック　レベルコード
	private int				total_word_count = 0;	// 学習する語彙数
	private List<WordData>	examples = new List<WordData>();	// 復習内容
	private bool			is_PRONUNCIATION_MODE;			// 発音練習モード
	private int				pattern_id = 0;					// パターン学習の学習パターンID

	/// <summary>
	/// Ordered fastest first: index 0 is the base rate plus two steps and index 2 is the base rate
	/// itself, so the last pass in each loop is the slowest.
	/// </summary>
	private float[]			spd_rate_list = new float[3];			// ３倍速再生番組表
	/// <summary>
	/// Current word in examples. Auto-play resets it to -1 at the start of every pass, while
	/// pronunciation mode moves it only through moveNextWord and movePrevWord.
	/// </summary>
	private int 			play_word_idx = -1;	// 再生中の単語ID:examples
	private AudioSource		audioSrc;
	private SoundLoader		sndPool = new SoundLoader();
	private EngTest.Settings	playConfig = new EngTest.Settings();
	/// <summary>
	/// Speed labels for the passes still to come; playAll removes the head after each pass, so
	/// element 0 is always the label for the pass now playing.
	/// </summary>
	private List<string>	spd_text = new List<string>();
	private bool			paused;
	private AudioClip       rec_audio = null;
	private float           rec_start_time = 0;
	private FavoriteData    favData = new FavoriteData();

	/// <summary>
	/// pkidx values queued by the batch favourite button, sent in one request after every loop has
	/// finished.
	/// </summary>
	private List<int> addFavIdxs = new List<int>();
	private Button btnSpeechInput;

	void Awake() {
		updateSpeechBox();
		addFavIdxs.Clear();
		// The batch button stays hidden until playWords decides, per word, whether the current
		// pass allows it.
		btnAddFav_Batch.gameObject.SetActive(false);	// #1935
	}

	//
	void OnDestroy() {
		// Ends any microphone recording still running when the screen is torn down.
		Microphone.End(null);
		IOSUtils.releaseOpenEars();
	}

	private bool is_pattern_mode {
		get { return pattern_id > 0; }
	}

	public static InstallWords show() {
		var obj = Util.loadPrefabToUIRoot("InstallWords");
		return obj.GetComponent<InstallWords>();
	}

	// #1897 : お気に入り一覧をサーバから再取得する
	void updateFavoriteListFromServer() {
		GameServerApi.getInstance().getFavorite((www)=>{
			var result = new GameServerApi.Result(www);
			if (result.is_success) {
				Debug.Log("update a favorite list from Server");
				this.favData.loadFromJSON(result.jsonNode);
				// update favorite button
				refreshFavoriteBtn(this.play_word_idx);
			}
		});
	}

	// #1897 : 単語の index からお気に入り情報の更新
	void refreshFavoriteBtn(int word_idx) {
		if (0 <= word_idx && word_idx < this.examples.Count) {
			var word = this.examples[word_idx];
			refreshFavoriteBtn(word);
		} else {
			refreshFavoriteBtn(null);
		}
	}

	void refreshFavoriteBtn(WordData data) {
		// #1947 無料トライアルではお気に入りには関わらないように
		if (UserData.instance.is_trial) {
			return;
		}
		var label = btnAddFav.GetComponentInChildren<Text>();
		// A null word, as when the index is out of range, is shown as not being a favourite.
		var exist = (data != null) ? this.favData.contains(data.pkidx) : false;
		if (exist) {
			this.btnAddFav_Batch.interactable = false;
			label.text = "お気に入り解除";
			this.icon_fav.gameObject.SetActive(true);
		} else {
			this.btnAddFav_Batch.interactable = true;
			label.text = "お気に入り追加";
			this.icon_fav.gameObject.SetActive(false);
		}
	}

	// 初期化
	void Start() {
		App.clearUnused();
		btnRecStop.gameObject.SetActive(false);

		var level = bundle.get(BundleParams.Params.LV, playConfig.level);
		// When the caller passes a word list, it is used as is and tagged with the bundle level;
		// otherwise the words for that level are read from the local CSV.
		var data = bundle.get(BundleParams.Params.DATA, (IEnumerable<WordData>)null);
		if (data != null) {
			examples.AddRange(data);
			Debug.Log("load data: mode1");
			loaded_level = level;
		} else {
			// ローカルデータから単語の表示リスト生成
			Debug.Log("load data: mode2");
			loadData(level);
		}

		// #1897 : サーバからお気に入り情報を取得する
		// #1947 : 追加取得
		if (!UserData.instance.is_trial) {
			// A favourite list handed over by the previous screen avoids a round trip. Otherwise
			// the server is queried, and its callback refreshes the button later, once data has
			// arrived.
			var tmp = bundle.get (BundleParams.Params.FAVORITE_LIST, (FavoriteData)null);
			if (tmp != null) {
				this.favData = tmp;
			} else {
				updateFavoriteListFromServer ();
			}
		}

		playConfig.playRate = bundle.get (BundleParams.Params.SPEED, playConfig.playRate);
		playConfig.loopCount = bundle.get (BundleParams.Params.LOOP, playConfig.loopCount);

		// テスト総数を計算
		total_word_count = 0;
		// Counts the loaded words; the count is the denominator of the progress text in both
		// modes.
		foreach (var word in examples) {
			total_word_count += 1;
		}

		// ３倍速計算
		float base_spd_rate = bundle.get (BundleParams.Params.SPEED, 0f);
		// SPEED is read again with a default of 0, so that a missing or non-positive value falls
		// back to playConfig.playRate.
		if (base_spd_rate <= 0f) {
			base_spd_rate = playConfig.playRate;
		}

		playConfig.playType = bundle.get (BundleParams.Params.PLAY_TYPE, playConfig.playType);

		// With a base rate of 1.0 the passes play at 2.0, 1.5 and 1.0; the step is added, never
		// subtracted.
		spd_rate_list [0] = base_spd_rate + SPD_RATE_STEP*2;
		spd_rate_list [1] = base_spd_rate + SPD_RATE_STEP*1;
		spd_rate_list [2] = base_spd_rate + SPD_RATE_STEP*0;

		// 音声再生の AudioSrc
		audioSrc = this.GetComponent<AudioSource> ();

		// Pronunciation mode forces English-only playback at rate 1 after the speed table has been
		// built, so the table is still computed but is not used by this mode.
		is_PRONUNCIATION_MODE = bundle.get (BundleParams.Params.PRONUNCIATION_MODE, false);
		pronunMoveCtrls.SetActive(is_PRONUNCIATION_MODE);
		pronunRecCtrls.SetActive(is_PRONUNCIATION_MODE);
		if (is_PRONUNCIATION_MODE) {
			playConfig.playType = EngTest.PlayType.ENG;
			playConfig.playRate = 1;
			updateMoveWordBtns();
		}

		// #626
		pattern_id = bundle.get(BundleParams.Params.PATTERN_ID, 0);

		var top_msg = bundle.get(BundleParams.Params.START_MSG, string.Empty);
		// A non-empty start message hides the board and delays startTraining until OK is pressed;
		// the guide speech can run behind the popup.
		if (!string.IsNullOrEmpty(top_msg)) {
			mainBoard.gameObject.SetActive(false);
			new MessagePopup.Builder()
				.setMessage(top_msg)
				.setOkButton(StringsRes.get("TXT_START"), startTraining)
				.popup();
			if (bundle.get(BundleParams.Params.ENABLE_GUIDE, false)) {
				// #814・#815：発音練習では「5つ目」から案内ボイスを流す
				// #1616: 一般化
				// #1897: フル解説に変更
				var guide = GetComponent<PlayGuideSpeech>();
				if (guide) {
					guide.startGuide();
				}
			}
		} else {
			startTraining();
		}
	}

	void startTraining() {
		mainBoard.gameObject.SetActive(true);

		PlayGuideSpeech.stopAllSpeech();
		// START_FROM is 0-based (the favourite list's row index) and the index is kept one before
		// it, because moveNextWord pre-increments before showing. A START_FROM of 0 gives -1, so
		// the first word shown is index 0.
		play_word_idx = bundle.get(BundleParams.Params.START_FROM, 0) - 1;

		if (is_PRONUNCIATION_MODE) {
			// #814・#815：発音練習では「5つ目」から案内ボイスを流す
			moveNextWord();
		} else {
			// 単語リストの再生ルーチン開始
			StartCoroutine (playAll ());
		}
	}

	void loadData(int level) {
		Debug.Log ("load level(1 base): " + level);

		WordDB loader = new WordDB ();
		FileInfo csv = new FileInfo (Defines.Path.getLocalCsvFilename(level));
		// The reader is disposed once the words have been copied out, so examples keeps its own
		// list of WordData.
		using (StreamReader reader = csv.OpenText ()) {
			loader.loadFromDownloadCSV (reader, level);
			examples.AddRange (loader.getWords ());
		}
		loaded_level = level;
	}

	// ----
	IEnumerator playAll() {
		// ---- ３倍速ループ
		for (int i = 0; i < playConfig.loopCount; ++i) {
			spd_text.Clear ();
			// 上から 1.3, 0.8, 0.3倍
			spd_text.Add (StringsRes.get ("TXT_TR_SPD1"));
			spd_text.Add (StringsRes.get ("TXT_TR_SPD2"));
			spd_text.Add (StringsRes.get ("TXT_TR_SPD3"));

			// Each pass plays the whole list at one rate, and the next pass starts only when the
			// previous coroutine finishes.
			for (int spd_idx = 0; spd_idx < 3; ++spd_idx) {
				float spd_rate = spd_rate_list[spd_idx];
				yield return StartCoroutine (playWords (spd_rate));
				// Dropping the finished pass's label keeps spd_text[0] in step with spd_idx for
				// the next pass.
				spd_text.RemoveAt (0);
			}
		}

		// #626
		if (is_pattern_mode) {
			// 単語追加学習の履歴作り
			var record = getTrainingRecordFromParam();
			record.pushTempRecord(DateTime.Now, "pattern", pattern_id.ToString());
			record.save();
			Debug.Log("pattern id: " + pattern_id);
		}

		// Sound resources are released before the favourite request, so nothing is still playing
		// while the next sequence waits on the server.
		releaseSounds ();

		// Batch favourites are only sent once every loop has finished. The next sequence starts
		// after the server replies, once a failure has been shown.
		if (this.addFavIdxs.Count > 0) {
			var wait_dlg = WaitDlg.popup();
			GameServerApi.getInstance().addFavorite (this.addFavIdxs, (www) => {
				wait_dlg.hide();
				if (new GameServerApi.Result(www).is_success) {
					moveNextSequence ();
				} else {
					MessagePopup.popup(StringsRes.get("ERR_NET"), moveNextSequence);
				}
			});
		} else {
			moveNextSequence ();
		}
	}

	// 単語単位の再生ループ
	IEnumerator playWords(float play_rate) {
		int installed_words = 0;
		// A non-positive rate is replaced by 1, which keeps the later division by play_rate in the
		// wait times valid.
		if (play_rate <= 0) {
			play_rate = 1;
		}
		
		// 発音練習モードでは、再生速度は 1倍速固定：ここに来るのはおかしい
		if (!is_PRONUNCIATION_MODE) {
			// Not resetting the index in pronunciation mode leaves the learner's position
			// untouched.
			play_word_idx = -1;
		}
		foreach (var word in examples) {
			if (!is_PRONUNCIATION_MODE) {
				play_word_idx++;
			}
			// 再生前処理
			txtInstallProgress.text = StringsRes.format("FMT_INSTALL_P", ++installed_words, total_word_count);

			// #1897 : お気に入りの追加ボタン
			// #1957 : 標準の処理から外す
			// #1966 : 速度変更ボタンが一番遅いときのみ、可能にする
			// #1966 : パターン学習では有効にしない
			if (!is_PRONUNCIATION_MODE && !UserData.instance.is_trial && !is_pattern_mode) {
				// The batch favourite button is shown only on the slowest pass.
				this.btnAddFav_Batch.gameObject.SetActive(play_rate == spd_rate_list[2]);
				refreshFavoriteBtn(word);
			} else {
				this.btnAddFav_Batch.gameObject.SetActive(false);
			}

			// 再生処理
			yield return null;
			// ENG and JP play one side only, JP_ENG plays Japanese then English, and any other
			// type plays English then Japanese.
			switch(playConfig.playType) {
			case EngTest.PlayType.ENG:
				yield return StartCoroutine (playWord (word, true, play_rate));
				break;
			case EngTest.PlayType.JP:
				yield return StartCoroutine (playWord (word, false, play_rate));
				break;
			case EngTest.PlayType.JP_ENG:
				yield return StartCoroutine (playWord (word, false, play_rate));
				yield return StartCoroutine (playWord (word, true, play_rate));
				break;
			default:
				yield return StartCoroutine (playWord (word, true, play_rate));
				yield return StartCoroutine (playWord (word, false, play_rate));
				break;
			}
		}
	}

	IEnumerator playWord(WordData word, bool isEng, float play_rate, bool play_sound = true) {
		App.clearUnused();
		// cancelTraining sets paused, so each word waits here before drawing, and resumes once
		// resumeTraining clears it.
		while(paused) {
			yield return null;
		}
		if (spd_text.Count > 0) {
			txtSpdInfo.text = spd_text[0];
		} else {
			txtSpdInfo.text = string.Empty;
		}
		{
			var filepath = string.Empty;
			// Pattern drills take images and sounds from BASIC_DATA; other words resolve a
			// per-level folder through getResourcePath.
			if (is_pattern_mode) {
				filepath = Defines.Path.BASIC_DATA + word.img_name;
			} else {
				filepath = getResourcePath(word) + word.img_name;
			}
			imgWord.sprite = SpriteLoader.loadOrFindSprite(filepath);
			imgWord.color = Color.white;
			if (is_PRONUNCIATION_MODE) {
				txtWord.text = word.word_en + "\n" + word.word_jp;
			} else {
				txtWord.text = isEng ? word.word_en : word.word_jp;
			}
			yield return null;
		}
		if (play_sound) {
			string snd_name = isEng ? word.snd_en : word.snd_jp;
			// Outside pronunciation mode, the platform player or sound stretching is tried first.
			// Pronunciation mode always uses the AudioSource path.
			if (!is_PRONUNCIATION_MODE && Defines.Environment.USE_PLATFORM_PLAYER) {
				var path = string.Empty;
				if (is_pattern_mode) {
					path = Defines.Path.BASIC_DATA + snd_name;
				} else {
					path = getResourcePath(word) + snd_name;
				}
				var length = PlatformSoundPlay.play(path, play_rate);
				// The wait is scaled to the rate, with a 0.1 s margin: a 2 s clip at rate 2.0
				// waits 1.1 s.
				yield return new WaitForSeconds(length / play_rate + 0.1f);
			} else if (!is_PRONUNCIATION_MODE && Defines.Environment.USE_SOUND_STRETCH) {
				yield return StartCoroutine(loadAudioClip(word.level, snd_name));
				SoundConverter.convert(audioSrc.clip, play_rate);
				var length = audioSrc.clip.length;
				audioSrc.Play();
				yield return new WaitForSeconds(length / play_rate + 0.1f);
			} else {
				yield return StartCoroutine(playAudioSource(word.level, snd_name, play_rate));
			}
		}
	}

	string getResourcePath(WordData word) {
		// A word with level 0 or lower uses the level the whole list was loaded with.
		var word_lv = word.level > 0 ? word.level : loaded_level;
		if (Defines.Build.DEBUG_MODE) {
			Debug.Log("getResourcePath lv: " + word_lv + " / word.level: " + word.level);
		}
		return Defines.Path.getTrDataPathByLv(word_lv);
	}

	string getResourcePath(int level) {
		return Defines.Path.getTrDataPathByLv(level);
	}

	//
	IEnumerator loadAudioClip(int level, string snd_name) {
		// Level 0 or lower loads from BASIC_DATA instead of a level folder.
		if (level > 0) {
			var path = getResourcePath(level) + snd_name;
			if (Defines.Build.DEBUG_MODE) {
				Debug.Log("loadAudioClip: " + path);
			}
			using (WWW www = new WWW("file://" + path)) {
				yield return www;
				audioSrc.clip = www.GetAudioClip ();
			}
		} else {
			using (WWW www = new WWW("file://" + Defines.Path.BASIC_DATA + snd_name)) {
				yield return www;
				audioSrc.clip = www.GetAudioClip ();
			}
		}
	}

	IEnumerator playAudioSource(int level, string snd_name, float play_rate, bool fromRecord = false) {

		AudioClip audio_clip = null;
		AudioSource output = this.audioSrc;

		// For a recording, snd_name is already a full path, and the clip goes to the separate
		// speaker_for_record source instead of audioSrc.
		if (level > 0 || fromRecord) {
			var path = string.Empty;
			if (fromRecord) {
				path = snd_name;
				output = this.speaker_for_record;
			} else {
				path = getResourcePath(level) + snd_name;
			}
			using (WWW www = new WWW("file://" + path)) {
				yield return www;
				audio_clip = www.GetAudioClip ();
			}
			if (!Defines.Build.RELEASE_MODE) {
				#pragma warning disable 162
				Debug.Log("userType: " + UserData.instance.userType);
				Debug.Log("load a sound: " + getResourcePath(level) + snd_name);
				if (audio_clip) {
					Debug.Log("+---- length: " + audio_clip.length);
				}
				#pragma warning restore 162
			}
		} else {
			using (WWW www = new WWW("file://" + Defines.Path.BASIC_DATA + snd_name)) {
				yield return www;
				audio_clip = www.GetAudioClip ();
			}
		}

		// 再生速度を変える
		output.pitch = play_rate;

		// 再生
		output.clip = audio_clip;
		// Pitch was set to the rate just above, so the wait below divides the clip length by the
		// same rate to match how long the clip actually plays.
		output.Play ();

		// 再生終了待ち
		yield return new WaitForSeconds (audio_clip.length / play_rate + 0.1f);
	}

	void releaseSounds() {
		// 作成された音声を削除する
		sndPool.release ();
		SoundConverter.clearTempDir ();
	}

	//
	protected override void stopTraining() {
		// Stopping releases the pooled and converted sounds and pauses the platform player before
		// the base class handles the stop itself.
		releaseSounds();
		if (Defines.Environment.USE_PLATFORM_PLAYER) {
			PlatformSoundPlay.pause ();
		}
		base.stopTraining ();
	}

	/* *************************************
	 *	発音チェック機能
	 */

	void Update() {
		// Everything below (the recording timer, the record-button state and the keyboard
		// shortcuts) applies only in pronunciation mode.
		if (!is_PRONUNCIATION_MODE)
			return;

		if (rec_audio) {
			var time_length = Time.time - rec_start_time;
			recordTime.text = string .Format ("{0:00.00}", time_length);
			// This stops the recording at the same length the clip was created with, so a
			// recording that is never stopped by hand is still saved after 11 s.
			if (time_length >= RECORD_LEN) {
				stopRecordAudio ();
			}
		}
		if (audioSrc.isPlaying) {
			btnRecStart.interactable = false;
		} else {
			btnRecStart.interactable = true;
		}
		// Right and Left step through the words; Space plays the English audio, and Return plays
		// Japanese then English.
		if (Input.GetKeyUp(KeyCode.RightArrow)) {
			moveNextWord();
		} else if (Input.GetKeyUp(KeyCode.LeftArrow)) {
			movePrevWord();
		} else if (Input.GetKeyUp(KeyCode.Space)) {
			playCurrentPronun();
		} else if (Input.GetKeyUp(KeyCode.Return)) {
			playCurrentPronun(english_only:false);
		}
	}

	public void recordAudio() {
		btnRecStart.gameObject.SetActive(false);
		btnRecStop.gameObject.SetActive(true);

		recordTime.text = "00.00";
		rec_start_time = Time.time;

		// A second press while recording acts as stop and saves the clip; the buttons and the
		// timer above have already been reset.
		if (rec_audio) {
			stopRecordAudio();
			return;
		}
			
		int freq_min, freq_max;
		Microphone.GetDeviceCaps(null, out freq_min, out freq_max);
		if (Microphone.devices.Length < 1) {
			MessagePopup.popup(StringsRes.get("ERR_NO_MIC"));
			cancelRecord();
			return;
		}

		// Operate @ 44.1kHz
		if (freq_min == 0 && freq_max == 0)
			freq_max = 44100;

		// When the device reports 0 for both minimum and maximum frequency, 44100 Hz is used
		// instead. The clip does not loop, so it lasts RECORD_LEN seconds.
		rec_audio = Microphone.Start(null, false, RECORD_LEN, freq_max);
		if (!rec_audio) {
			// #1388 resolve: another way to enable mic on iOS /////////////////
			rec_audio = Microphone.Start(Microphone.devices[0], false, RECORD_LEN, freq_max);
			// If the default device and then the first named device both fail, an error is shown
			// and the UI is reset through cancelRecord.
			if (!rec_audio) {
				MessagePopup.popup(StringsRes.get("ERR_RECORD"));
				cancelRecord();
				return;
			}
			////////////////////////////////////////////////////////////////////
		}
		if (Defines.Build.DEBUG_MODE) {
			Debug.Log("Microphone.devices: " + Microphone.devices);
			Debug.Log("minFreq: " + freq_min);
			Debug.Log("maxFreq: " + freq_max);
			foreach(var item in Microphone.devices) {
				Debug.Log("Microphone.devices: " + item);
			}
		}
	}

	// #1388 : startしても、Microphoneが動得できない現象対策
	private IEnumerator excute_start_record(int freq) {
		yield return null;

		rec_audio = null;
		float sum_t = 0;
		WaitDlg wait_dlg = null;
		if (audioSrc.isPlaying) {
			wait_dlg = WaitDlg.popup("録音を準備中です");
			// すべての音声停止を待つ
			while(!audioSrc.isPlaying) {
				yield return null;
			}
		}

		while (rec_audio == null) {
			rec_audio = Microphone.Start(null, false, RECORD_LEN, freq);
			yield return null;
			if (!rec_audio) {
				// ////////////////////////////////////////////////////////////
				rec_audio = Microphone.Start(Microphone.devices[0], false, RECORD_LEN, freq);
				if (!rec_audio && sum_t > 30.0f) {
					MessagePopup.popup(StringsRes.get("ERR_RECORD"));
					cancelRecord();
					break;
				}
				// ////////////////////////////////////////////////////////////
			}
			sum_t += Time.deltaTime;
			yield return null;
		}
		if (wait_dlg) {
			wait_dlg.hide();
		}
		rec_start_time = Time.time;
	}
	
	string getRecFilePath(WordData data) {
		// The file name comes only from the word's pkidx, so recording the same word again
		// overwrites the earlier file.
		return Defines.Path.RECORD_PATH + data.pkidx + ".wav";
	}

	public void stopRecordAudio() {
		btnRecStop.gameObject.SetActive(false);
		Microphone.End(null);

		// レコード音声は、単語IDから固定 // #1541
		var data = examples[play_word_idx];
		// The clip is written as WAV under the current word's path, with a wait dialog shown while
		// it saves.
		if (data != null) {
			var filename = getRecFilePath(data);
			Debug.Log("record to: " + filename);
			// 保存中の表示：#1324
			var wait_dlg = WaitDlg.popup (StringsRes.get ("MSG_SAVE_NOW"));
			try {
				SavWav.Save (filename, rec_audio);
				wait_dlg.hide();
			}
			catch (Exception e) {
				Debug.Log (e);
				MessagePopup.popup(StringsRes.get("ERR_RECORD"));
			} finally {
				try {
					wait_dlg.hide();
				} catch (Exception e) {
					Debug.Log (e);
				}
			}
		}
		// Clearing rec_audio stops Update's timer and lets the next recordAudio call start a new
		// recording.
		rec_audio = null;

		btnRecStart.gameObject.SetActive(true);
	}

	/// <summary>
	/// 再生中の音声を録音したファイルを再生する
	/// </summary>
	public void playRecordAudio() {
		// レコード音声は、単語IDから固定 //#1541
		var data = examples[play_word_idx];
		if (data != null) {
			var filename = getRecFilePath(data);
			if (File.Exists(filename)) {
				// When the both-sounds setting is on, the word's English audio plays before the
				// recording.
				StartCoroutine(excuteRecordAudio(data, filename, Settings.instance.wp_opt_both));
			}
		}
	}

	IEnumerator excuteRecordAudio(WordData word, string rec_filename, bool play_both) {
		// #1277 英語 + 録音された音も再生したい
		if (play_both) {
			yield return StartCoroutine(playWord(word, true, playConfig.playRate, true));
		}
		// #1364
		yield return StartCoroutine(playAudioSource(word.level, rec_filename, playConfig.playRate, true));
	}

	/// <summary>
	/// 録音中の音声を停止
	/// </summary>
	private void cancelRecord() {
		// Discards the recording without saving and returns the buttons and timer to their idle
		// state.
		Microphone.End(null);
		btnRecStop.gameObject.SetActive(false);
		btnRecStart.gameObject.SetActive(true);
		rec_audio = null;
		recordTime.text = "00.00";
	}

	/// <summary>
	/// 次の単語に移動する
	/// </summary>
	public void moveNextWord() {
		if (rec_audio) {
			cancelRecord();
		} else {
			recordTime.text = "00.00";
		}
		// At the last word the index stays put, but the recording state, speech text and buttons
		// are still reset.
		if (play_word_idx < examples.Count - 1) {
			showCurrentPronunWord(++play_word_idx);
		}
		txtSpeechText.text = string.Empty;
		updateSpeechBox();
		updateMoveWordBtns();
	}

	/// <summary>
	/// ひとつ前の単語に移動する
	/// </summary>
	public void movePrevWord() {
		if (rec_audio) {
			cancelRecord();
		} else {
			recordTime.text = "00.00";
		}
		// At index 0 nothing moves; that is also why movePrevWord cannot reach index -1.
		if (play_word_idx > 0) {
			showCurrentPronunWord(--play_word_idx);
		}
		txtSpeechText.text = string.Empty;
		updateSpeechBox();
		updateMoveWordBtns();
	}

	/// <summary>
	/// 次の単語、前の単語移動ボタンの状態を制御
	/// </summary>
	private void updateMoveWordBtns() {
		// Buttons are greyed at either end of the list, and the favourite state follows the word
		// now shown.
		btnMovePrevWord.interactable = (play_word_idx > 0);
		btnMovePrevWord.targetGraphic.color = btnMovePrevWord.interactable ? Color.white : Color.gray;
		btnMoveNextWord.interactable = (play_word_idx < examples.Count - 1);
		btnMoveNextWord.targetGraphic.color = btnMoveNextWord.interactable ? Color.white : Color.gray;

		// #1897: お気に入りボタン
		refreshFavoriteBtn(this.play_word_idx);
	}

	// #1897 : toggle favorite flag of current word
	public void toggleFav(Button btn) {
		// The button stays disabled until the server answers, or until the prompt is cancelled.
		btn.interactable = false;
		var word = this.examples[this.play_word_idx];
		// Whether the word was already a favourite is captured when the prompt opens, and that
		// value decides between add and remove when OK is pressed.
		var added = this.favData.contains(word.pkidx);
		new MessagePopup.Builder()
			.setMessage(added ? "お気に入りがら削除しますか？" : "お気に入りに追加しますか？")
			.setOkButton(() => {
				var wait_dlg = WaitDlg.popup();
				if (!added) {
					var item = new FavoriteData.Item();
					item.plays_num = word.pkidx;
					GameServerApi.getInstance().addFavorite(new int[]{item.plays_num}, (www)=>{
						var result = new GameServerApi.Result(www);
						if (result.is_success) {
							this.favData.add(item);
						} else {
							// #1452 失敗の時はもう一度トライさせる
							MessagePopup.popup(result.message);
						}
						btn.interactable = true;
						refreshFavoriteBtn(this.play_word_idx);
						wait_dlg.hide();
					} );
				} else {
					GameServerApi.getInstance().removeFavorite(new int[]{word.pkidx}, (www)=>{
						var result = new GameServerApi.Result(www);
						if (result.is_success) {
							this.favData.remove(word.pkidx);
						} else {
							// #1452 失敗の時はもう一度トライさせる
							MessagePopup.popup(result.message);
						}
						btn.interactable = true;
						refreshFavoriteBtn(this.play_word_idx);
						wait_dlg.hide();
					} );
				}
			})
			.setCancelButton(() => { btn.interactable = true; })
			.popup();
	}

	// #1935
	public void addFavorite_BatchMode(Button btn) {
		// The word is only queued and marked locally; refreshFavoriteBtn makes the button usable
		// again for the next non-favourite word.
		btn.interactable = false;
		var word = this.examples[this.play_word_idx];
		this.addFavIdxs.Add(word.pkidx);
		this.icon_fav.gameObject.SetActive(true);
	}

	/// <summary>
	/// idx番目の単語を表示する
	/// </summary>
	private void showCurrentPronunWord(int idx) {
		var data = examples[idx];
		// The progress text is 1-based, and the word is drawn without sound (play_sound false), so
		// it does not play automatically when navigating.
		txtInstallProgress.text = StringsRes.format("FMT_INSTALL_P", idx + 1, total_word_count);
		StartCoroutine(playWord(data, true, playConfig.playRate, false));
	}

	/// <summary>
	/// 再生中の単語の音声を再生する
	/// </summary>
	public void playCurrentPronun(bool english_only = true) {
		// English-only plays at playConfig.playRate, which pronunciation mode has set to 1.
		if (english_only) {
			var data = examples[play_word_idx];
			if (data != null) {
				StartCoroutine(playWord(data, true, playConfig.playRate, true));
			}
		} else {
			StartCoroutine(playCurrentPronun_Both());
		}
	}

	IEnumerator playCurrentPronun_Both() {
		// ボタンを押した直後は前の録音音声が再生されるのを防ぐ
		yield return null;
		// Japanese plays first and English second, each one waiting for the previous clip to end.
		var data = examples[play_word_idx];
		if (data != null) {
			yield return StartCoroutine(playWord(data, false, playConfig.playRate, true));
			yield return StartCoroutine(playWord(data, true, playConfig.playRate, true));
		}
	}

	/* *************************************
	 *	強制停止機能
	 */
	public override void cancelTraining() {
		// Pausing before the base cancel keeps playWord from moving on to the next word while the
		// cancel is being handled.
		paused = true;
		base.cancelTraining();
	}
	protected override void resumeTraining() {
		paused = false;
	}

	/* **************************************************
	 *	抑揚認識
	 */
	//抑揚認識中はそれ以外の操作をさせない
	public void speechChecker(Button btn) {
		// #1500 : ボタン連打
		if (btn) {
			btn.interactable = false;
			this.btnSpeechInput = btn;
		}
		// #1693 : 音声認識しているとき黒くなる問題
		AppEvent.ENABLE_REFRESH_AFTER_RETURN = false;
		// Android reports the result by calling onSpeechResponse on this object by name. iOS uses
		// SpeechInputDlg with a cancel callback, and other platforms just re-enable the button.
		switch (Application.platform) {
		case RuntimePlatform.Android:
			// The Android button is re-enabled at once, while the iOS button stays disabled until
			// a response or a cancel.
			AndroidUtils.startSpeechToText (string.Format ("「{0}」", this.txtWord.text), base.name, "onSpeechResponse");
			// #1500 : 認識前に戻るボタンは常に有効にする
			if (btn) {
				btn.interactable = true;
			}
			break;
		case RuntimePlatform.IPhonePlayer:
			if (!Defines.Environment.is_support_siri) {
				MessagePopup.popup ("この機能は「iOS 10」以上が必要です。");
				if (btn) {
					btn.interactable = true;
				}
				return;
			}
			SpeechInputDlg.popup (string.Format ("「{0}」を\n発音してください", this.txtWord.text), null, this.onSpeechResponse, 
				() => {
					// キャンセルしたとき
					if (btn) {
						btn.interactable = true;
					}
				});
			break;
		default:
			if (btn) {
				btn.interactable = true;
			}
			break;
			// 音声認識実装無し

		}
	}

	/// <summary>
	/// 認識完了時のメソッド: OnResult後
	/// </summary>
	/// <param name="text">Text.</param>
	public void onSpeechResponse(string text) {
		// Qustion
		txtSpeechText.text = text;
		updateSpeechBox();

		// button activate
		AppEvent.ENABLE_REFRESH_AFTER_RETURN = true;
		// check answer
		if (!string.IsNullOrEmpty (text)) {
			checkAnswer (text);
		}
		// Whether the result matched or not, the speech button comes back after one second, using
		// the button saved by speechChecker.
		StartCoroutine (enableButtonAfter (btnSpeechInput, 1.0f));
	}

	private IEnumerator enableButtonAfter(Button btn, float seconds) {
		yield return new WaitForSeconds (seconds);
		if (btn) {
			btn.interactable = true;
		}
	}

	public void onSpeechUpdate(string text) {
	}

	private void checkAnswer(string text) {
		// Both the recognised text and the expected words go through DataLib.getOnlyAlphanumeric
		// before an exact, case-sensitive comparison.
		var answer = DataLib.getOnlyAlphanumeric(text);

		var data = examples [play_word_idx];
		var word_en = DataLib.getOnlyAlphanumeric(data.word_en);
		string speech_eng = null;
		if (!string.IsNullOrEmpty(data.speech_eng)) {
			speech_eng = DataLib.getOnlyAlphanumeric (data.speech_eng);
		}

		// A match with either word_en or the optional speech_eng alternative counts as correct,
		// turns the text green and plays the correct sound.
		if (answer.Equals(word_en) || (!string.IsNullOrEmpty (speech_eng) && answer.Equals (speech_eng))) {
			// correct
			txtSpeechText.color = Color.green;
			SoundPlay.play ("SND_CORRECT");
		} else {
			// wrong
			txtSpeechText.color = Color.red;
			SoundPlay.play ("SND_WRONG");
		}
	}

	private void updateSpeechBox() {
		// The box behind the speech text is transparent (alpha 0) when there is no text, and dark
		// with alpha 180 once text is present.
		txtSpeechText.transform.parent.GetComponent<Image> ().color = new Color32 (0, 0, 0, (byte)(string.IsNullOrEmpty (txtSpeechText.text) ? 0 : 180));
	}

}
