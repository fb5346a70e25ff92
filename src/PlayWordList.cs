using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// First half of the listening memory drill: shows and plays each word of RememberWordsSettings in
/// turn ("[word].ogg" among the brain-doc sounds), then reports completion.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class PlayWordList : MonoBehaviour
{
	public Text txtWord;
	// Seconds each word stays at least on screen.
	public float interval = 2f;
	public bool pause;

	public void startTraining(Action onComplete)
	{
		StartCoroutine(playAll(onComplete));
	}

	IEnumerator playAll(Action onComplete)
	{
		AudioSource audioSrc = GetComponent<AudioSource>();
		foreach (string word in RememberWordsSettings.instance.words)
		{
			while (pause) yield return null;

			txtWord.text = word;
			using (WWW www = new WWW("file://" + Defines.Path.BraindDocSound + word + ".ogg"))
			{
				yield return www;
				audioSrc.clip = www.GetAudioClip();
			}
			audioSrc.Play();
			yield return new WaitForSeconds(interval);
			while (pause || audioSrc.isPlaying) yield return null;
		}
		txtWord.text = string.Empty;
		onComplete();
	}
}
