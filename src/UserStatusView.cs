/*
 * Shows the user's level, play count and pattern count as text and as fill gauges. refresh runs
 * once, in Awake or in Start depending on refreshOnAwake, and can be called again later. Any
 * unassigned target is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ユーザーのレベルやゲームの進捗率を表示するコンポーネント
/// </summary>
public class UserStatusView : MonoBehaviour
{
	public bool refreshOnAwake;

	public Text level;
	public GaugeBar level_bar;
	public Text plays;
	public GaugeBar plays_bar;
	public Text patterns;
	public GaugeBar patterns_bar;
	
	void Awake()
	{
		if ( refreshOnAwake )
		{
			refresh();
		}
	}

	void Start()
	{
		if ( !refreshOnAwake )
		{
			refresh();
		}
	}

	public void refresh()
	{
		if ( level )
		{
			level.text = UserData.instance.level.ToString();
		}
		if ( level_bar )
		{
			// The cast to float keeps integer division from truncating the ratio to zero, so level
			// 5 of a maximum of 50 gives 0.1.
			level_bar.amount = (float)UserData.instance.level/UserData.instance.REAL_MAX_LV;
			level_bar.refresh();
		}
		if ( plays )
		{
			plays.text = UserData.instance.plays.ToString();
		}
		if ( plays_bar )
		{
			plays_bar.amount = (float)UserData.instance.plays/UserData.MAX_WORD_COUNT;
			plays_bar.refresh();
		}
		if ( patterns )
		{
			patterns.text = UserData.instance.patterns.ToString();
		}
		if ( patterns_bar )
		{
			patterns_bar.amount = (float)UserData.instance.patterns/UserData.MAX_PATTERN_COUNT;
			patterns_bar.refresh();
		}
	}
}
