using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Sprites made from image files, kept by path.
/// </summary>
public static class SpriteLoader
{
	static Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();

	/// <summary>
	/// Null when the file is missing or not an image.
	/// </summary>
	public static Sprite loadOrFindSprite(string path)
	{
		Sprite sprite;
		if (cache.TryGetValue(path, out sprite) && sprite)
			return sprite;
		if (!File.Exists(path))
			return null;
		var tex = new Texture2D(2, 2);
		if (!tex.LoadImage(raldano.Util.ReadAllBytes(path)))
			return null;
		sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
		cache[path] = sprite;
		return sprite;
	}
}
