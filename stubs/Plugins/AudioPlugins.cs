// Stand-ins for the audio plug-ins: SoundConverter (time-stretch of a clip, plain: only the clip's
// length changes) and SavWav (writes a clip as a 16-bit PCM WAV file).
using System;
using System.IO;
using UnityEngine;

public static class SoundConverter
{
	// Stretches the clip in place so that it lasts length / rate.
	public static void convert(AudioClip clip, float rate)
	{
		if (clip == null || rate <= 0f)
			return;
		clip.samples = (int)Math.Round(clip.samples / rate);
	}

	// Deletes the converter's temporary files.
	public static void clearTempDir()
	{
		string dir = Application.persistentDataPath + "/temp/";
		if (!Directory.Exists(dir))
			return;
		foreach (string f in Directory.GetFiles(dir))
			File.Delete(f);
	}
}

public static class SavWav
{
	// A relative filename is taken under Application.persistentDataPath.
	public static bool Save(string filename, AudioClip clip)
	{
		string path = Path.Combine(Application.persistentDataPath, filename);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		var data = new float[clip.samples * clip.channels];
		clip.GetData(data, 0);
		using (var w = new BinaryWriter(File.Create(path)))
		{
			int bytes = data.Length * 2;
			w.Write("RIFF".ToCharArray());
			w.Write(36 + bytes);
			w.Write("WAVEfmt ".ToCharArray());
			w.Write(16);
			w.Write((short)1);
			w.Write((short)clip.channels);
			w.Write(clip.frequency);
			w.Write(clip.frequency * clip.channels * 2);
			w.Write((short)(clip.channels * 2));
			w.Write((short)16);
			w.Write("data".ToCharArray());
			w.Write(bytes);
			foreach (float s in data)
				w.Write((short)(Math.Clamp(s, -1f, 1f) * short.MaxValue));
		}
		return true;
	}
}
