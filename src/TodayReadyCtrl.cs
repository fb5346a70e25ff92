/*
 * Shows a greeting with the user's name, plays its voice if sound is playable, and grows a bar
 * from zero to its prefab width over six seconds. When the tween completes it fades in, invokes
 * onComplete and destroys itself, so create sets onComplete before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 * @brief 「今日のレッスン」開始画面コンポーネント
 */
public class TodayReadyCtrl : MonoBehaviour {
	private const string PREFAB_NAME = "TodayReady";

	/** ユーザの名前を表示するフィールド */
	public Text txtMessage;
	/** メッセージのフォーマット */
	public string msgFormat;
	/** マーキーアニメーションさせるゲージ */
	public RectTransform imgBar;
	/** メッセージ読み上げの音声ファイル */
	public AudioSource sound;

	public System.Action onComplete;

	public static TodayReadyCtrl create(System.Action onComplete){
		raldano.Util.fadeout(100);

		GameObject obj = raldano.Util.loadPrefabToUIRoot(PREFAB_NAME, true);
		TodayReadyCtrl ret = obj.GetComponent<TodayReadyCtrl>();
		ret.onComplete = onComplete;
		return ret;
	}

	void Awake(){
		//ユーザ名を表示
		txtMessage.text = string.Format(msgFormat, UserData.instance.user_name);
	}

	// Use this for initialization
	void Start () {
		//音声とゲージの伸長を開始
		if(Settings.instance.checkSoundPlayable()){
			sound.Play();
		}

		//サウンド時間分の間、ゲージを伸ばす
		LeanTween.value(this.gameObject, 0, imgBar.sizeDelta.x, 6f).setOnUpdate(
			delegate(float val){
				imgBar.sizeDelta = new Vector2(val, imgBar.sizeDelta.y);
			}
		).setOnComplete(delegate{
			raldano.Util.fadein();

			//終了イベントを発行して、誰かからのマーキー演出の完了を受け取る
			if(onComplete != null){
				onComplete();
			}

			//自分は消える
			Destroy(this.gameObject);
		});
	}
}
