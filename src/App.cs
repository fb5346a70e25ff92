/*
 * Registers one App component as an instance that survives scene loads, sets a windowed
 * resolution, 30 fps and single touch when it wakes, and, if an entry prefab is set, loads it
 * under the tagged UI root one frame plus one second after start.
 */
using UnityEngine;
using System.Collections;

public class App : MonoBehaviour {

	//---------------------------------------------------------------------------
	#region Singleton
	static App __instance = null;
	/// <summary>
	/// If no instance is registered yet, searches the scene for one and marks it to survive scene
	/// loads.
	/// </summary>
	public static App instance { get {
			if (!__instance) { 
				__instance = FindObjectOfType<App> ();
				DontDestroyOnLoad (__instance);
			}
			return __instance;
		}
	}
	#endregion

	//---------------------------------------------------------------------------
	#region Fields
	public GameObject entryPrefab;
	RectTransform ui_root = null;
	public Vector2 standaloneResolution = new Vector2(1024, 578); // pc resolution eg. 1024x768
	public bool disableFullscreen = true;
	#endregion

    //--------------------------------------------------------------------
    #region publics
    public RectTransform getUIRoot()
    {
		// Unity's null check is also true for a destroyed object, so the tag lookup runs again
		// once the cached root is gone.
		if (!ui_root) {	//instとUIはCanvasオブジェクトにアタッチされている
			ui_root = GameObject.FindGameObjectWithTag(Defines.Tags.UIRoot).GetComponent<RectTransform>();
        }
        return ui_root;
    }
    #endregion

	//---------------------------------------------------------------------------
	#region GameObject Messaging
	void Awake(){
		if (!__instance) {
			__instance = this;
			DontDestroyOnLoad (__instance);
		}

		Screen.SetResolution((int)standaloneResolution.x, (int)standaloneResolution.y, false); // Pc resolution %
		Application.targetFrameRate = 30;
		Screen.fullScreen = false;
		Input.multiTouchEnabled = false;
	}

	// Use this for initialization
	IEnumerator Start()
    {
		if (entryPrefab) {
			yield return null;	//Wait for finishing Awake.
			yield return new WaitForSeconds( 1f );	//Wait for UI visual anchors sync.
			raldano.Util.loadPrefabToUIRoot (entryPrefab);
		}
	}
	#endregion

	public void quit() {
		Application.Quit ();	//アプリ終了
	}

	public static void clearUnused() {
		// The unload runs asynchronously and is not awaited, so the collection can run before it
		// completes.
		Resources.UnloadUnusedAssets ();	//Unloadするとどっかでエラー
		System.GC.Collect ();
	}
}
