using UnityEngine;
using UnityEngine.UI;

/**
 * @file
 * @brief ボタンを表示するレシーバ
 */

/**
 * @brief ボタンを表示するレシーバ
 */
public class ShowButton : MonoBehaviour {
	/** 対象のボタン */
	public Button target;

	/** 対象のボタンを表示する */
	public void excute(){
		// Only activates the button; nothing here hides it again.
		target.gameObject.SetActive(true);
	}
}
