/*
 * Start screen for a rank-up exam. The start button checks the user's level against the level that
 * targetRank needs and shows a message if it is too low. Otherwise it starts the exam for the rank
 * below and destroys this screen once the content has loaded.
 */
using UnityEngine;
using raldano;
using UnityEngine.UI;

public class RankUpStartUICtrl : MonoBehaviour
{
	private const string PREFAB_NAME = "RankTestStartUI";
	public int targetRank = 3;

	public static RankUpStartUICtrl create(Transform parent) {
		var prefab = Util.loadPrefab(PREFAB_NAME, parent, true);
		return prefab.GetComponent<RankUpStartUICtrl> ();
	}
	void Start()
	{
		SystemMenuCtrl.create (transform, null, null, release);

	}
	public void onStartClick(Button btn)
	{
		if(targetRank <= UserData.instance.MAX_RANK)
		{
			// Ranks 2 and below need level 5.
			int required_lv = targetRank <= 2 ? 5 : UserData.instance.getRequireLvForRankUp(targetRank);
			if(Defines.Build.DEBUG_MODE)
			{
				Debug.Log("user lv: " + UserData.instance.level);
				Debug.Log("targetRank: " + targetRank);
				Debug.Log("req_lv: " + required_lv);
			}

			if(UserData.instance.level < required_lv)
			{
				MessagePopup.popup(StringsRes.format("FMT_RANK_UP_UNDER_LV", required_lv));
				return;
			}
		}
		RankUpTestMenuCtrl.startTest(btn, targetRank-1, release);
	}
	private void release()
	{
		Destroy(gameObject);
	}
}
