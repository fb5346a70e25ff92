/*
 * At Awake, sets its Image's sprite from one of two resource paths chosen by IS_SMART_ENG_APP, and
 * calls App.clearUnused both then and on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 * @brief 画像を読み込むための、イメージ名取得用のコンポーネント
 */

[RequireComponent(typeof(Image))]
public class SpriteLoaderByDefines : MonoBehaviour {
	private Image img;

	public string resPathForDefault;
	public string resPathForTV;

	void Awake(){
		img = GetComponent<Image>();
		App.clearUnused();

		string res_path = null;
		if(Defines.Build.IS_SMART_ENG_APP){
			res_path = resPathForTV;
		}else{
			res_path = resPathForDefault;
		}

		img.sprite = Resources.Load<Sprite>(res_path);
		img.color = Color.white;
	}

	void OnDestroy(){
		App.clearUnused();
	}
}
