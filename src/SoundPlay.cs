using UnityEngine;

/// <summary>
/// Plays the short effect sounds (Resources "sounds/SND_*") on one shared AudioSource.
/// </summary>
public static class SoundPlay
{
	static AudioSource source;

	/// <summary>
	/// force plays even when sound effects are turned off (the sound check).
	/// </summary>
	public static void play(string name, bool force = false)
	{
		if (!force && !Settings.instance.isSoundEnabled)
			return;
		var clip = Resources.Load<AudioClip>("sounds/" + name);
		if (!clip)
			return;
		if (!source)
		{
			var go = new GameObject();
			go.name = "SoundPlay";
			Object.DontDestroyOnLoad(go);
			source = go.AddComponent<AudioSource>();
		}
		source.clip = clip;
		source.Play();
	}
}
