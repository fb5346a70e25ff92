/*
 * Gates playback of the attached AudioSource on Settings.instance.isMusicEnabled, optionally
 * starting it on each enable and stopping it on destroy.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BGMPlayer : MonoBehaviour
{
    private AudioSource audioSrc;

    public bool playOnAwake = true;

    private void Awake()
    {
        audioSrc = GetComponent<AudioSource>();
    }

    private void OnEnable()
    {
        if (playOnAwake && Settings.instance.isMusicEnabled)
        {
            audioSrc.Play();
        }
    }

    public void play()
    {
        // The isPlaying check keeps a repeated call from restarting the track.
        if (Settings.instance.isMusicEnabled && !audioSrc.isPlaying)
        {
            audioSrc.Play();
        }
    }

    public bool isPlaying()
    {
        // Unity's object bool conversion yields false once the AudioSource is destroyed.
        return audioSrc && audioSrc.isPlaying;
    }

    public void pause()
    {
        if (audioSrc)
        {
            audioSrc.Pause();
        }
    }

    public void stop()
    {
        if (audioSrc)
        {
            audioSrc.Stop();
        }
    }

    private void OnDestroy()
    {
        stop();
    }
}
