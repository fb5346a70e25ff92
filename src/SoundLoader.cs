using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps sound clips loaded from Resources by name until release().
/// </summary>
public class SoundLoader
{
	Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	public void loadFromResource(string resPath, string name)
	{
		var clip = Resources.Load<AudioClip>(resPath);
		if (clip)
			clips[name] = clip;
	}

	public void release()
	{
		foreach (var clip in clips.Values)
			Resources.UnloadAsset(clip);
		clips.Clear();
	}
}
