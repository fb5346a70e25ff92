/*
 * Static helpers for Unity UI code: hex color parsing, prefab loading from Resources with
 * parenting and unit scale, a stack of full-screen dark overlays, and reading sprites and file
 * bytes. The fade helpers share fadeObj_list, newest overlay first, so each fadein undoes the most
 * recent fadeout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace raldano {
	public static class Assert {
		public delegate void TestDelegate();
		
		public static void True(bool cond) {
		}
		public static void False(bool cond) {
		}

		public static void Catch<E>(TestDelegate code) where E : Exception {
		}
	}

	public static class Util {
		/// <summary>
		/// Parses the HTML color.
		/// http://answers.unity3d.com/questions/146366/how-to-convert-a-html-color-to-unitys-color-object.html
		/// Usage: Util.ParseHexColor("#FF336644");
		/// </summary>
		/// <returns>The HTML color.</returns>
		/// <param name="hexstring">Hexstring.</param>
		public static Color ParseHexColor(string hexstring)
		{
			//trim the string so it only contains digits and uppercase letters
			//ex. "#FF336699" or "0xFF336699" or "FF336699"
			//use System.StartWith to strip it down
			
			if (hexstring.StartsWith("#"))
				hexstring = hexstring.Substring(1);
			
			// After stripping an optional # or 0x prefix, exactly eight hex digits in RRGGBBAA
			// order are required and any other length throws; "FF336644" gives r 255, g 51, b 102
			// and alpha 68.
			if (hexstring.StartsWith("0x"))
				hexstring = hexstring.Substring(2);
			
			//use the Substring function to find each color 
			byte alpha = 1;
			
			if (hexstring.Length == 8)
			{
				alpha = byte.Parse(hexstring.Substring(6,2), System.Globalization.NumberStyles.HexNumber);
			}
			else
			{
				throw new Exception(string.Format("{0} is not a valid color string.", hexstring));
			}
			
			byte r = byte.Parse(hexstring.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
			byte g = byte.Parse(hexstring.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
			byte b = byte.Parse(hexstring.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
			
			return new Color32(r, g, b, alpha);
		}
		
		/*** load prefab ***/
		public static GameObject loadPrefabToUIRoot(string prefab_res, bool is_active = true) {
			// The loaded prefab asset itself is set active before cloning, so the clone starts
			// active.
			var res = Resources.Load<GameObject> (prefab_res);
			if (is_active)
				res.SetActive (true);
			return loadPrefabToUIRoot (res);
		}
		
		public static GameObject loadPrefabToUIRoot(string prefab_res, Vector2 localPosition, bool is_active = true) {
			var res =  Resources.Load<GameObject> (prefab_res);
			if (is_active)
				res.SetActive (true);
			return loadPrefabToUIRoot (res, localPosition);
		}

		public static GameObject loadPrefabToUIRoot(GameObject prefab, Vector2 localPosition) {
			var res = loadPrefabToUIRoot (prefab);
			res.transform.localPosition = localPosition;
			return res;
		}
		
		/// <summary>
		/// Returns null for a missing prefab; otherwise the clone is placed under the UI root with
		/// its scale reset to one.
		/// </summary>
		public static GameObject loadPrefabToUIRoot(GameObject prefab) {
			if (!prefab) {
				return null;
			}
			var res = GameObject.Instantiate (prefab) as GameObject;
			res.transform.SetParent (App.instance.getUIRoot().transform);
			res.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			return res;
		}
		
		public static GameObject loadPrefab(string prefab_res, Transform parent, Vector2 localPosition, bool set_active = true) {
			var res = loadPrefab (prefab_res, parent, set_active);
			res.transform.localPosition = localPosition;
			if (set_active)
				res.SetActive (set_active);
			return res;
		}
		
		public static GameObject loadPrefab(string prefab_res, Transform parent, bool set_active = true) {
			var prefab = Resources.Load<GameObject> (prefab_res);
			var result = GameObject.Instantiate (prefab, parent) as GameObject;
			result.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			if (set_active) {
				result.SetActive(set_active);
			}
			return result;
		}
		
		/// <summary>
		/// Unlike loadPrefab, this keeps the prefab's own scale and always activates the clone.
		/// </summary>
		public static GameObject loadPrefab_noscale(string prefab_res, Transform parent = null) {
			var prefab = Resources.Load<GameObject> (prefab_res);
			var result = GameObject.Instantiate (prefab, parent) as GameObject;
			result.SetActive (true);
			return result;
		}
	
		/// <summary>
		/// Overlays are kept newest first: fadeout inserts at index 0 and fadein removes index 0,
		/// so two fadeouts need two fadeins.
		/// </summary>
		private static List<GameObject> fadeObj_list = new List<GameObject>();
        /*** fade ***/
		public static GameObject fadeout(byte alpha = 100) {
			var o = new GameObject ();
			var img = o.AddComponent<Image> ();
			img.color = new Color32 (0, 0, 0, alpha);
			img.transform.SetParent(App.instance.getUIRoot().transform);
			img.transform.localScale = new Vector3(Screen.width, Screen.height, 1.0f);
			fadeObj_list.Insert (0, o);

			return o;
		}
		
		public static void fadein() {
			if (fadeObj_list.Count > 0) {
				GameObject obj = fadeObj_list[0];
				fadeObj_list.RemoveAt(0);
				GameObject.Destroy (obj);
			}
		}

		/// <summary>
		/// Destroys every overlay, however many fadeouts are pending.
		/// </summary>
		public static void fadein_all() {
			foreach (var o in fadeObj_list) {
				GameObject.Destroy (o);
			}
			fadeObj_list.Clear ();
		}

		public static bool is_fadeout() {
			return fadeObj_list.Count > 0;
		}

		public static Sprite loadSpriteFromWWW(WWW from) {
			// Disposes the WWW when done; the sprite covers the whole texture with its pivot at
			// the center.
			using (from) {
				var texture = from.texture;
				return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			}
		}

		public static byte[] ReadAllBytes(string fileName) {
			byte[] buffer = null;
			// Sizes the buffer to the file length and fills it with a single Read call.
			using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
				buffer = new byte[fs.Length];
				fs.Read(buffer, 0, (int)fs.Length);
			}
			
			return buffer;
		}
		
		public static byte[] ReadAllBytes(System.IO.FileStream fs) {
			byte[] buffer = null;
			// Disposes the stream passed in, so the caller must not use it afterwards.
			using (fs) {
				buffer = new byte[fs.Length];
				fs.Read(buffer, 0, (int)fs.Length);
			}
			return buffer;
		}
	}
}
