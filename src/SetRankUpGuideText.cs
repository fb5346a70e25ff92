/*
 * On start, fills the text with the guide message that names the rank from the linked start
 * screen's targetRank.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SetRankUpGuideText : MonoBehaviour
{
	public RankUpStartUICtrl rankupStartCtrl;

	void Start()
	{
		Text txt = GetComponent<Text>();
		txt.text = StringsRes.format("FMT_RANKUP_START_GUIDE", UserData.instance.getUserRankName(rankupStartCtrl.targetRank));
	}
}
