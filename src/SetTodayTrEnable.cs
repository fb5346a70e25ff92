/*
 * Binds a Toggle to a PlayerPrefs flag stored under "en_today_" plus todayTrSequence; a missing
 * key reads as enabled.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 * @brief 設定 - 今日のレッスン有効チェックボックスコンポーネント
 */
[RequireComponent(typeof(Toggle))]
public class SetTodayTrEnable : MonoBehaviour 
{
	public int todayTrSequence = 1;

	Toggle checkbox;

	void Start(){
		checkbox = GetComponent<Toggle>();
		refresh();
	}

	public void refresh()
	{
		checkbox.isOn = PlayerPrefs.GetInt("en_today_"+ todayTrSequence, 1) == 1;
	}

	public void toggle()
	{
		PlayerPrefs.SetInt("en_today_"+ todayTrSequence, checkbox.isOn ? 1 : 0);

		//変更するとルーティンプランを更新しないといけない
		Settings.instance.today_step = 0;
	}
}
