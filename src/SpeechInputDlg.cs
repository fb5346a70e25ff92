using UnityEngine;
using UnityEngine.UI;

/**
 * @brief 音声認識ダイアログコンポーネント
 */
[RequireComponent(typeof(PopupWindow))]
public class SpeechInputDlg : MonoBehaviour {
	/** メッセージの表示文字 */
	public Text txtMessage;
	/** 認識結果の表示文字 */
	public Text txtSpeechUpdate;
	/** OKボタン */
	public Button btnOk;
	/** マイクアイコンの表示画像 */
	public Image iconMic;
	/** 認識結果を読み取った時のコールバック関数 */
	public System.Action<string> onResult;
    /** 音声認識できなかった時のコールバック関数 */
    public System.Action onError;


	/** 
	 * @fn		SpeechInputDlg popup( string message, string btn_text, System.Action<string> onResult, System.Action onError)
	 * @brief	認識結果テキストを入力するためのポップアップを作成する
	 * @param	string message	表示する文字列
	 * @param	string btn_text	OKボタンの表示文字列
	 * @param	System.Action<string>	onResult	認識結果を受け取った時のイベント
	 * @param	System.Action			onError		認識に失敗した時のイベント
	 */
	public static SpeechInputDlg popup(string message, string btn_text, System.Action<string> onResult, System.Action onError){
		raldano.Util.fadeout(100);

		GameObject obj = raldano.Util.loadPrefabToUIRoot( "SpeechInputDlg", true);
		SpeechInputDlg comp = obj.GetComponent<SpeechInputDlg>();

		//テキスト文言をセットする
		if(!string.IsNullOrEmpty(message)){
			comp.txtMessage.text = message;
		}
		if(!string.IsNullOrEmpty(btn_text)){
			comp.btnOk.GetComponentInChildren<Text>().text = btn_text;
		}

		//認識結果コールバック処理をセットする
		comp.onResult = onResult;
		comp.onError = onError;

		return comp;
	}

	// Use this for initialization
	void Start () {
		startSpeech();
		time_after_start = Time.time;
	}

	// 音声認識開始
	public void startSpeech(){
		time_after_speech = 0f;

		#if UNITY_IPHONE
		if(Application.platform == RuntimePlatform.IPhonePlayer){
			if(Defines.Environment.is_support_siri) {
				IOSUtils.startSpeechToText(name, "onSpeechResponse", "onSpeechUpdate", "onSpeechError");
			} else {
				IOSUtils.startSpeechToText_oe(name, "onSpeechResponse", "onSpeechUpdate");
			}
		}
		#endif
	}

	// 音声認識終了
	public void stopSpeech(Button btn=null){
		if(btn){
			btn.interactable = false;
		}

		time_after_speech = 0f;
		time_after_start = 0f;

		#if UNITY_IPHONE
		if(Application.platform == RuntimePlatform.IPhonePlayer){
			if(Defines.Environment.is_support_siri) {
				IOSUtils.stopSpeech();
			} else {
				IOSUtils.stopSpeech_oe();
			}
		}
		#endif
	}

	//認識結果が返ってくるとこ
	public void onSpeechResponse(string text)
	{
		//テキストをレシーバに投げて、自分は消える
		onResult.Invoke (text);
		try{
			GetComponent<PopupWindow>().hide();
		}catch(System.Exception e){
			Debug.LogWarning(e);
		}
	}
	//随時返ってくる認識結果テキストを表示
	public void onSpeechUpdate(string text)
	{
		txtSpeechUpdate.text = text;
		time_after_speech = Time.time;

		time_after_start = 0f;
	}
		
	//認識失敗時のイベント 
	public void onSpeechError(string status_code)
	{
		#if UNITY_IPHONE
		if(Application.platform == RuntimePlatform.IPhonePlayer){
			IOSUtils.cancelSpeech();
		}
		#endif

		MessagePopup.popup("音声認識の許可が必要です。\n「設定>プライバシー>音声認識」メニューで設定できます。", delegate{
			GetComponent<PopupWindow>().hide();
            if (onError != null)
            {
                onError.Invoke();
            }
		});
	}

	float time_after_speech = 0;
	float time_after_start = 0;

	void Update(){
		//認識が終了してから、1.5秒停止しているなら認識終了する。
		if(time_after_speech > 0){
			if(Time.time - time_after_speech >= 1.5){
				stopSpeech(null);
			}
			return;
		}
		if(time_after_start > 0){
			if(Time.time - time_after_start >= 10.0f){
				stopSpeech(null);
			}
		}
			
	}

	/** アプリケーションが一時停止された時 */
	private void OnApplicationPause(bool pauseStatus){
		#if UNITY_IPHONE
		if(pauseStatus){
			if(Application.platform == RuntimePlatform.IPhonePlayer){
				IOSUtils.cancelSpeech();

				//ダイアログを消す
				GetComponent<PopupWindow>().hide();

				//エラーハンドリング
				if(onError != null){
					onError.Invoke();
				}
			}
		}
		#endif
	}
}
