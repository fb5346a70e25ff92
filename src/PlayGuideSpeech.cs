/*
 * Plays a guide voice clip and shows a LoadingMarker gauge that fills with playback progress.
 * Update creates the marker whenever the clip plays without one and removes it when playback ends,
 * but only while guide sound is enabled. With guide sound disabled, startGuide shows the marker
 * without playing, and the marker stays until stop runs. The marker is a separate object, so stop
 * and OnDestroy destroy it explicitly.
 */
using UnityEngine;
using UnityEngine.Events;
using raldano;

public class PlayGuideSpeech : MonoBehaviour {

    public enum LoadingMarkerPosition
    {
        LeftTop,
        InAlertBox
    }

    public AudioSource sound;
    public LoadingMarkerPosition positionType = LoadingMarkerPosition.LeftTop;

    public bool playOnStart = true;

    GaugeFill loading;

    float play_start_time;
    
    AudioSource getSound()
    {
        if(!sound){
            sound = GetComponent<AudioSource>();
        }
        return sound;
    }

	// Use this for initialization
	void Start () {
        if(playOnStart) startGuide();
	}

    void makeLoadingObj()
    {
        var obj = Util.loadPrefabToUIRoot("LoadingMarker");
        loading = obj.GetComponent<GaugeFill>();

        var rc = obj.GetComponent<RectTransform>();
        // The marker gets one of two fixed anchored positions, chosen by positionType.
        if(positionType == LoadingMarkerPosition.InAlertBox){
            rc.anchoredPosition = new Vector2(-501, 312);
        }
        else{
            rc.anchoredPosition = new Vector2(-828, 257);
        }
    }
	// Update is called once per frame
	void Update () {
        if(!loading && getSound().isPlaying){
            makeLoadingObj();
        } else if(loading && !getSound().isPlaying && Settings.instance.isGuideSoundEnabled){
            Destroy(loading.gameObject);
            return;
        }

        if(getSound().isPlaying)
        {
            // Progress is elapsed time over clip length, capped at 1; for example, 3 s into a 12 s
            // clip gives 0.25.
            float progress = Time.time - play_start_time;
            float amount = progress / getSound().clip.length;
            if(amount > 1) amount = 1;
            loading.setFill(amount);
        }
	}

    public void togglePlay()
    {
        if(getSound().isPlaying)stop();
        else play();
    }

    public void startGuide()
    {
        if(!Settings.instance.isGuideSoundEnabled){
            makeLoadingObj();
        }
        else{
            play();
        }
    }

    public void play()
    {
        // In silent mode the clip still plays, at volume 0, so the marker still advances.
        if(AndroidUtils.isSilentMode())
        {
            getSound().volume = 0;
        }
        else
        {
            getSound().volume = 1;   
        }
        getSound().Play();
        play_start_time = Time.time;
    }

    public void stop()
    {
        if(getSound() && getSound().isPlaying) getSound().Stop();
        if(loading) Destroy(loading.gameObject);
    }

    public void stop_dontDestroyWhenNoPlay()
    {
        // Unlike stop, this leaves the marker in place when nothing is playing.
        if(getSound() && getSound().isPlaying) stop();
    }

    public void pause()
    {
        // Uses Stop, so a later play restarts the clip from the beginning; with guide sound
        // enabled, Update then removes the marker.
        if(getSound() && getSound().isPlaying) getSound().Stop();
    }

    void OnDestroy()
    {
        stop();
    }

    static public void stopAllSpeech()
    {
        var speech = FindObjectsOfType<PlayGuideSpeech>();
        foreach(var s in speech){
            // Each failure is only logged, so the remaining speeches are still stopped.
            try{
                s.stop();
            }
            catch(System.Exception e)
            {
                Debug.Log(e);
            }
        }
    }
}
