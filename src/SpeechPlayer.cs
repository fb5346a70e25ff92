/*
 * Popup that plays pronunciation clips one after another. showPLayer loads the prefab and slides
 * it into view; startPlayAll pauses any running BGM, then either resumes a paused run or starts a
 * coroutine over all enabled items or only the selected chapter IDs, repeated loop_cnt times. Item
 * data comes from a zip unpacked into the basic data folder and parsed into pronunDB once per
 * popup. Each clip is loaded from a local file and waited on until it ends. stopPlay cancels the
 * run and restores the idle buttons, and OnDestroy restarts any BGM this popup paused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using raldano;
using System.IO;
using System.Linq;

public class SpeechPlayer : MonoBehaviour
{
    public TweenPos tween;
    public Text progress;
    public Button btnPlay;
    public Button btnPause;
    public Button btnChapters;
    public AudioSource player;
    /// <summary>
    /// Set by pause and cleared by resume or setStopStatus; while it is true, playSound keeps
    /// waiting, and startPlayAll resumes the run instead of restarting it.
    /// </summary>
    private bool is_paused = false;
	/// <summary>
	/// Guards the instance loadData, so the zip is unpacked and parsed at most once per popup.
	/// </summary>
	private bool loaded = false;
	private bool play_bgm_after_end = false;
    /// <summary>
    /// The number of passes over the item list; changeLoopCount cycles it through 1, 2, 3 and then
    /// int.MaxValue for unlimited.
    /// </summary>
    private int loop_cnt = 1;
	private List<int> selected_chapters = new List<int>();
	private PronunData pronunDB = new PronunData();

    public void show()
    {
        this.progress.text = StringsRes.get("TXT_PRONUN_SPEECH");
        RectTransform screen = App.instance.getUIRoot().GetComponent<RectTransform>();
        RectTransform rt = this.tween.gameObject.GetComponent<RectTransform>();
		// The target y is minus half the screen height plus half the panel height; for a 1920-high
		// screen and a 400-high panel, that is -960 + 200 = -760.
		this.tween.moveTo = new Vector2(0, -screen.sizeDelta.y / 2 + rt.sizeDelta.y / 2);
        this.tween.startTween();
    }

    public void hide()
    {
        // The GameObject is destroyed only after the return tween finishes, and the screen fade is
        // lifted at the same moment.
        this.tween.returnTween(() =>
            {
				Util.fadein();
                GameObject.Destroy(this.gameObject);
            });
    }

	public static SpeechPlayer showPLayer()
	{
		raldano.Util.fadeout(100);

		GameObject popup = raldano.Util.loadPrefabToUIRoot("SpeechPlayer", true);
		SpeechPlayer ctrl = popup.GetComponent<SpeechPlayer>();
		ctrl.show();
		return ctrl;
	}
	
	private void loadSettings()
	{
		this.selected_chapters.Clear ();
		this.selected_chapters.AddRange (Settings.instance.loadSelectedPronunIDs ());
	}

	public void startPlayAll()
	{
		this.btnPlay.gameObject.SetActive(false);
		this.btnChapters.interactable = false;

		App.clearUnused ();

		// The flag is only set here, so OnDestroy restarts BGM only if BGM was playing when
		// playback started.
		if (AppEvent.isPlayingBGM ()) { //BGM再生中だったら
			this.play_bgm_after_end = true;
			AppEvent.pauseBGM (); //ポーズ
		}
		
		this.btnPause.gameObject.SetActive(true);

		//再開処理
		if (this.is_paused)
		{
			this.resume();
			return;
		}

		// The selection is reread on each fresh start, so changes saved in the chapter dialog take
		// effect.
		this.loadSettings ();
		if (Settings.instance.selected_pronuns.Equals ("all"))
			StartCoroutine (this.playAll ());
		else
			StartCoroutine (this.playSelected ());
	}

	void OnDestroy()
	{
		if (this.play_bgm_after_end)
			AppEvent.playBGM ();
	}

	private void updateProgress(int cnt, int max_cnt, string title)
	{
		this.progress.text = StringsRes.format ("FMT_PRONUN_SPEECH_PROGRESS", cnt, max_cnt, title);
	}

	private static void removeCsv()
	{
		try
		{
			System.IO.File.Delete(Defines.Path.BASIC_DATA + "prn_csv.csv");
		}
		catch (System.Exception e)
		{
			Debug.Log(e);
		}
	}

	private void loadData()
	{
		if (this.loaded == true)
			return;

		SpeechPlayer.loadData (this.pronunDB);
		this.loaded = true;
	}

	/// <summary>
	/// Reads the extracted CSV into db and then deletes the CSV; removeCsv only logs a failed
	/// delete.
	/// </summary>
	public static void loadData(PronunData db)
	{
		DownloadManager.unzip_withDefPass ("" + Defines.Path.DOWNLOAD + "prn_csv.zip", Defines.Path.BASIC_DATA);
		
		FileInfo info = new FileInfo (Defines.Path.BASIC_DATA + "prn_csv.csv");
		using(StreamReader st = info.OpenText())
		{
			db.load (st);
		}
		
		SpeechPlayer.removeCsv();
	}

	private IEnumerator playAll()
	{
		yield return null;

		this.loadData ();
		// The query is deferred, so Count() below evaluates it again for each item.
		var target_items = from item in pronunDB.items where item.enabled == true select item;
		for(int loop = 0; loop < this.loop_cnt; loop++)
		{
			int cnt = 1;
			foreach (PronunData.Item data in target_items)
			{
				// cnt is 1-based and resets on each pass, so the progress reads 1/N up to N/N on
				// every repetition.
				this.updateProgress (cnt++, target_items.Count(), data.title);
				yield return StartCoroutine(this.playSound(data));
			}
		}

		this.setStopStatus ();
	}
	
	private IEnumerator playSelected()
	{
		yield return null;

		this.loadData ();
		var target_items = from item in pronunDB.items where this.selected_chapters.Contains(item.id) && item.enabled == true select item;
		int count = target_items.Count ();
		// An empty selection shows an error popup and falls through to setStopStatus, which
		// restores the idle buttons.
		if (count < 1)
		{
			MessagePopup.popup(StringsRes.get("ERR_EMPTY_SPEECH"));
		}
		else
		{
			for(int loop = 0; loop < this.loop_cnt; loop++)
			{
				int cnt = 1;
				foreach (PronunData.Item data in target_items)
				{
					this.updateProgress (cnt++, count, data.title);
					yield return StartCoroutine(this.playSound(data));
				}
			}
		}

		this.setStopStatus ();
	}

	private void setStopStatus()
	{
		this.is_paused = false;
		this.btnPlay.gameObject.SetActive (true);
		this.btnPause.gameObject.SetActive (false);
		this.btnChapters.interactable = true;
	}

	private IEnumerator playSound(PronunData.Item data)
	{
		// The WWW is disposed once the clip has been taken, before playback begins.
		using(WWW www = new WWW ("file://" + Defines.Path.BASIC_DATA + data.sound))
		{
			yield return www;
			if(Defines.Build.DEBUG_MODE)
				Debug.Log ("load sound: " + Defines.Path.BASIC_DATA + data.sound);

			this.player.clip = www.GetAudioClip ();
		}

		this.player.Play ();
		// The loop also waits while paused, because a paused AudioSource reports isPlaying as
		// false.
		while (this.player.isPlaying || this.is_paused )
			yield return null;
	}

    public void resume()
    {
        this.player.UnPause();
        this.is_paused = false;
    }

    public void pause()
    {
        this.btnPause.gameObject.SetActive(false);
		this.btnChapters.interactable = false;
		// After this, the play button is shown again, so the next startPlayAll call takes the
		// resume branch.
		this.is_paused = true;
        this.player.Pause();
        this.btnPlay.gameObject.SetActive(true);
    }

	public void stopPlay()
	{
		// Stopping all coroutines ends both the item loop and the nested playSound, so playback
		// never moves on to the next item.
		StopAllCoroutines ();
		this.player.Stop ();

		this.setStopStatus();
	}

	public void changeLoopCount(Text label)
	{
		// Taps run 1, 2, 3, then 4, which becomes int.MaxValue; from int.MaxValue the next tap
		// wraps back to 1 because that value is not below 4.
		if (this.loop_cnt < 4)
			this.loop_cnt ++;
		else
			this.loop_cnt = 1;

		if(this.loop_cnt >= 4) //無限大
		{
			this.loop_cnt = int.MaxValue;
			label.text = StringsRes.format("FMT_PLAYER_LOOP_CNT", StringsRes.get("TXT_LOOP_UNLIMITED"));
		}
		else
		{
			label.text = StringsRes.format("FMT_PLAYER_LOOP_CNT", StringsRes.format("FMT_N_COUNT", this.loop_cnt));
		}

	}

	public void openChapter(Button btn)
	{
		if(!!btn)
			btn.interactable = false;

		// Data is loaded first, so the dialog receives the parsed pronunDB and does not unpack the
		// zip itself.
		this.loadData ();

		SpeechPlayerChaptersCtrl.create (this.pronunDB);

		if(!!btn)
			btn.interactable = true;
	}
}
