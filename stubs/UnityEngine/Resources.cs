// Stand-in for Unity's Resources and the asset types it loads from the Resources folder: prefabs from
// <name>.prefab.json, TextAsset from text files, Texture2D/Sprite from PNG (size from the header),
// AudioClip from WAV/Ogg.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Any type not handled below, other than a component, gives null in this stub, whereas Unity
	/// loads an asset of any type from a Resources folder.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
		internal static void ClearCache() => cache.Clear();

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

		public static Object Load(string path, Type type)
		{
			if (cache.TryGetValue((path, type), out var cached) && cached)
				return cached;
			if (typeof(Component).IsAssignableFrom(type))
				return Load<GameObject>(path)?.GetComponent(type);
			string name = Path.GetFileName(path);
			Object asset = null;
			if (type == typeof(GameObject)) {
				var file = Find(path, ".prefab.json");
				if (file != null)
					return PrefabReader.Read(name, File.ReadAllText(file), go => cache[(path, type)] = go);
			} else if (type == typeof(TextAsset)) {
				var file = Find(path, ".txt", ".csv", ".json", ".bytes");
				if (file != null)
					asset = new TextAsset { name = name, bytes = File.ReadAllBytes(file) };
			} else if (type == typeof(AudioClip)) {
				var file = Find(path, ".wav", ".ogg");
				if (file != null)
					asset = AudioClip.FromBytes(name, File.ReadAllBytes(file));
			} else if (type == typeof(Texture2D) || type == typeof(Sprite)) {
				var file = Find(path, ".png");
				if (file != null) {
					var tex = new Texture2D(2, 2) { name = name };
					tex.LoadImage(File.ReadAllBytes(file));
					asset = type == typeof(Texture2D) ? tex : Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
					asset.name = name;
				}
			}
			if (asset != null)
				cache[(path, type)] = asset;
			return asset;
		}

		static string Find(string path, params string[] extensions) =>
			extensions.Select(e => Path.Combine(StandInHost.ResourcesPath, path + e)).FirstOrDefault(File.Exists);

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var key in cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList())
				cache.Remove(key);
		}

		// Assets are plain objects here: the garbage collector frees what is unused.
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
		public string text => new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd();
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		// Takes the size from a PNG's IHDR; other data leaves the texture as Unity's 8x8 error image.
		public bool LoadImage(byte[] data)
		{
			bool png = data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
			width = png ? ReadBigEndian(data, 16) : 8;
			height = png ? ReadBigEndian(data, 20) : 8;
			return png;
		}

		static int ReadBigEndian(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		/// <summary>
		/// The pivot argument is ignored in this stub, unlike Unity, whose Sprite keeps the pivot
		/// passed to Sprite.Create.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
			new Sprite { texture = texture, rect = rect, name = texture.name };
	}
}
