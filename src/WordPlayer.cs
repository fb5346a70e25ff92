/*
 * Slides in a panel that plays spoken word pairs for five consecutive levels, starting at
 * begin_lv. show picks the start level and downloads the word list into word_db, then starts the
 * slide-in tween whether or not the download worked. startPlayAll runs the playAll coroutine,
 * which plays each word's Japanese sound and then its English sound through one of three audio
 * paths. pause and resume toggle is_paused, which playAll's wait loops poll. Speed and loop count
 * are read live while playing. Destroying the panel restarts the BGM and clears the converter's
 * temp directory.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WordPlayer : MonoBehaviour
{
	public TweenPos tween;
	public Text message;
	public Text progress;
	public Button btnPlay;
	public Button btnPause;

	public AudioSource player;

	/// <summary>
	/// This is the base speed, picked from play_rate_arr by the index that cahngePlayRate cycles.
	/// </summary>
	private float play_rate { get {
		return play_rate_arr [play_rate_idx];
	} }

	private int play_rate_idx = 0;
	private float[] play_rate_arr = new float[]{
		1.0f, 1.2f, 1.5f, 1.8f, 2.0f, 2.5f,
	};

	private bool is_paused = false;

	private int begin_lv = 1;
	/// <summary>
	/// The range covers five levels inclusive, so begin_lv 3 gives levels 3 to 7.
	/// </summary>
	private int end_lv { get { return begin_lv+4; } }

	/// <summary>
	/// This is the number of full passes playAll makes, and changeLoopCount sets it to int.MaxValue
	/// for unlimited passes.
	/// </summary>
	private int loop_cnt = 1;

	private WordDB word_db = new WordDB();

	public void show( int from_lv = -1 )
	{
		// An explicit from_lv of 0 or more wins, while the default of -1 falls through to the
		// trial or per-user start level.
		if ( from_lv >= 0 )
		{
			begin_lv = from_lv;
		}
		else
		if ( Defines.Build.APP_INFO.isTrial() )
		{
			begin_lv = 1;
		}
		else
		{
			begin_lv = UserData.instance.getTestGroupBeginLv();
		}
		Debug.Log( "begin_lv: " + begin_lv );
		message.text = string.Empty;
		updateProgress( 0 );

		var uiRootRect = App.instance.getUIRoot().GetComponent<RectTransform>();
		var tweenRect = tween.gameObject.GetComponent<RectTransform>();
		// The panel is moved down by half the root height minus half its own height, so a root of
		// 1000 and a panel of 400 give y = -300.
		tween.moveTo = new Vector2( 0, -uiRootRect.sizeDelta.y/2 + tweenRect.sizeDelta.y/2 );

		//最初に、用意する音源の一覧リストをDLしておき、用意しておく
		{
			word_db.clear();
			var _wait_dlg = WaitDlg.popup( null, 0 );
			// The id math uses ten words per level, so begin_lv 3 starts at id 21 and 50 items
			// span the five levels up to end_lv.
			var _from_word_id = (begin_lv-1)*10+1;
			GameServerApi.getInstance().getContents( _from_word_id, 50, ( WWW www ) => 
			{
				var result = new GameServerApi.Result( www );
				if ( result.is_success )
				{
					word_db.loadFromJson( result.jsonNode["items"].AsArray, begin_lv);

					DownloadManager.instance.showCheckDlcPopup3( word_db.items, null, null );
				}
				else
				{
					MessagePopup.popup( StringsRes.get( "ERR_NET" ), null );
				}
				_wait_dlg.hide();

				tween.startTween();
			});
		}
	}

	public void hide()
	{
		// The panel fades back in and is destroyed only after the return tween finishes, and that
		// destruction triggers OnDestroy.
		tween.returnTween( ()=> 
		{
			raldano.Util.fadein();
			Destroy( this.gameObject );
		});
	}
	
	public static WordPlayer showPLayer( int from_lv = -1 )
	{
		raldano.Util.fadeout(100);
		var _go = raldano.Util.loadPrefabToUIRoot( "WordPlayer", true );
		var _player = _go.GetComponent<WordPlayer>();
		_player.show( from_lv );
		return _player;
	}

	public void startPlayAll()
	{
		btnPlay.gameObject.SetActive( false );

		App.clearUnused();

		AppEvent.pauseBGM();

		// A paused run resumes the existing coroutine rather than starting a second playAll.
		if ( is_paused == true )
		{
			resume();
		}
		else 
		{
			StartCoroutine( playAll() );
		}

		btnPause.gameObject.SetActive( true );
	}

	private void updateProgress( int word_cnt )
	{
		// This shows the level reached within the range, so begin_lv 3 with word_cnt 25 gives 3 +
		// 25/10 = 5 of 7.
		progress.text = StringsRes.format( "FMT_LISTEN_SPEECH_PROGRESS", begin_lv+word_cnt/10, end_lv );
	}

	void OnDestroy()
	{
		AppEvent.playBGM();

		SoundConverter.clearTempDir();
	}

	private string getSoundSourcePath( int level )
	{
		return Defines.Path.getTrDataPathByLv( level );
	}

	private IEnumerator loadAudioClip( int level, string snd_name )
	{
		var path = getSoundSourcePath(level) + snd_name;

		using ( WWW www = new WWW( "file://" + path ) )
		{
			yield return www;

			player.clip = www.GetAudioClip();
		}
	}
	

	IEnumerator playAll()
	{
		message.gameObject.SetActive( true );

		yield return null;

		// Each level is played three times, adding these amounts to the base rate, so at 1.2x the
		// passes run at 1.2, 2.2 and 1.7.
		var play_rates_added = new float[]
		{
			0, 1.0f, 0.5f,
		};

		for ( int cnt = 0; cnt < loop_cnt; cnt++ ) 
		{
			for ( int lv = begin_lv; lv <= end_lv; lv++ )
			{
				Debug.Log( "play Lv: " + lv );

				foreach ( var add_rate in play_rates_added ) 
				{
					int word_cnt = 0;

					var words = word_db.getWords( lv );
					foreach ( var word_data in words ) 
					{
						Debug.Log( "**play Lv: " + lv );

						word_cnt ++;

						if ( !Defines.Build.RELEASE_MODE )
						{
							Debug.Log( "word_data: "  + word_data.word_en );
						}

						progress.text = StringsRes.format( "FMT_PLAYER_PROGRESS", lv, end_lv );
						yield return null;

						var snd_list = new string[]
						{
							word_data.snd_jp,
							word_data.snd_en,
						};
						var word_list = new string[]
						{
							word_data.word_jp,
							word_data.word_en,
						};

						int load_lv = lv;

						int i_word = 0;
						foreach ( var snd_name in snd_list ) 
						{
							if ( !Defines.Build.RELEASE_MODE )
							{
								Debug.Log( "play sound: " + snd_name );
							}

							// The counter is shown against a fixed total of ten, so the third word
							// shows 3/10.
							message.text = string.Format( "{0}\n＜{1}/{2}＞", word_list[i_word], word_cnt, 10 );

							float rate = play_rate+add_rate;

							if ( Defines.Environment.USE_PLATFORM_PLAYER )
							{
								var path = Defines.Path.getTrDataPathByLv(load_lv) + snd_name;
								PlatformSoundPlay.play( path, rate );
								// The loop waits while the sound plays or while paused, which
								// holds the coroutine on this word during a pause.
								while ( PlatformSoundPlay.isPlaying() || is_paused )
								{
									yield return null;
								}
							}
							else
							if ( Defines.Environment.USE_SOUND_STRETCH )
							{
								yield return StartCoroutine( loadAudioClip( load_lv, snd_name ) );

								// In this path the rate is applied by converting the loaded clip
								// rather than by changing pitch.
								SoundConverter.convert( player.clip, rate );

								player.Play();
								while ( player.isPlaying == true || is_paused )
								{
									yield return null;
								}

								yield return new WaitForSeconds( 0.1f );
							}
							else
							{
								using ( WWW www = new WWW( "file://"+ Defines.Path.getTrDataPathByLv(load_lv) + snd_name ) )
								{
									if ( Defines.Build.DEBUG_MODE == true ) 
									{
										Debug.Log( "open: " + Defines.Path.getTrDataPathByLv(load_lv) + snd_name );
									}

									yield return www;
			
									player.clip = www.GetAudioClip();
									// In this path the combined rate is applied as pitch, which
									// also shifts the voice's tone.
									player.pitch = play_rate+add_rate;
			
									player.Play();
									while ( player.isPlaying == true || is_paused )
									{
										yield return null;
									}
								}
							}

							i_word++;
						}
					}
				}
			}
		}
		// Clearing the flag lets the next startPlayAll start a fresh playAll instead of calling
		// resume.
		is_paused = false;

		message.gameObject.SetActive( false );
		btnPlay.gameObject.SetActive( true );
		btnPause.gameObject.SetActive( false );
	}

	public void resume()
	{
		if ( Defines.Environment.USE_PLATFORM_PLAYER )
		{
			PlatformSoundPlay.resume();
		}
		else 
		{
			player.UnPause();

		}

		is_paused = false;
	}

	public void pause()
	{
		btnPause.gameObject.SetActive( false );

		is_paused = true;

		if ( Defines.Environment.USE_PLATFORM_PLAYER )
		{
			PlatformSoundPlay.pause();
		}
		else 
		{
			player.Pause();
		}

		btnPlay.gameObject.SetActive( true );
	}

	public void cahngePlayRate( Text label )
	{
		// The index wraps from 2.5 back to 1.0, which uses its own fixed label instead of the
		// numeric format.
		play_rate_idx = (play_rate_idx +1) % play_rate_arr.Length;
		if ( play_rate_idx == 0 )
		{
			label.text = StringsRes.get( "FMT_PLAYER_PLAY_RATE_1X" );
		}
		else 
		{
			label.text = StringsRes.format( "FMT_PLAYER_PLAY_RATE", play_rate );
		}
	}

	public void changeLoopCount( Text label )
	{
		// Presses step through 1, 2 and 3, and the fourth becomes int.MaxValue. The press after
		// that resets to 1, because int.MaxValue is not below 4.
		if ( loop_cnt < 4 )
		{
			loop_cnt ++;
		}
		else 
		{
			loop_cnt = 1;
		}

		if ( loop_cnt >= 4 )
		{
			loop_cnt = int.MaxValue;	//無限ループ
			label.text = StringsRes.format( "FMT_PLAYER_LOOP_CNT", StringsRes.get( "TXT_LOOP_UNLIMITED" ) );
		}
		else 
		{
			label.text = StringsRes.format( "FMT_PLAYER_LOOP_CNT", StringsRes.format( "FMT_N_COUNT", loop_cnt ) );
		}
	}
}
