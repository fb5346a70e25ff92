/*
 * Top menu screen: on start it adds the bottom menu and starts BGM. Its button handlers open other
 * screens, popups or pages, and each one disables the clicked button for the duration of its call.
 */
using UnityEngine;
using UnityEngine.UI;
using raldano;

public class TopMenuCtrl : UIFragmentContent
{
	// Use this for initialization
	void Start () 
	{
		BottomMenuCtrl.create (this.fragment);
		AppEvent.playBGM ();
	}

	public static TopMenuCtrl create()
	{
		// The prefab is placed at the origin of the UI root.
		GameObject popup = raldano.Util.loadPrefabToUIRoot("TopMenu", Vector2.zero, true);
		return popup.GetComponent<TopMenuCtrl>();
	}
	
	public static bool checkBrainDoc()
	{
		return true;
	}

	public void openBrainDoc(Button btn)
	{
		if(!!btn)
			btn.interactable = false;

		// Replaces this content in the fragment with the brain doc screen.
		this.fragment.changeTo (BrainDoc.create ());

		if(!!btn)
			btn.interactable = true;
	}

	public void showPlayerMenu(Button btn)
	{
		if(!!btn)
			btn.interactable = false;

		Util.fadeout (100);
		raldano.Util.loadPrefabToUIRoot("PlayerMenu", true);

		if(!!btn)
			btn.interactable = true;
	}

	public void openSettings(Button btn)
	{
		if(!!btn)
			btn.interactable = false;

		MainSettings.create ();
		if(!!btn)
			btn.interactable = true;
	}

	public void showTrainingResult(Button btn)
	{
		if(!!btn)
			btn.interactable = false;

		BrainDocResult.create ();

		if(!!btn)
			btn.interactable = true;
	}

	public void openNoticsPage(Button btn)
	{
		if(!!btn)
			btn.interactable = false;

		// Opens the ranking page with the course, the user's name, the user's ranking and the
		// member count.
		GameServerApi.getInstance ().openRankingPage (Defines.Build.APP_INFO.getCourse(), UserData.instance.user_name, UserData.instance.my_ranking, UserData.instance.count_members);

		if(!!btn)
			btn.interactable = true;
	}

	public void openEventPage(Button btn)
	{
		if(!!btn)
			btn.interactable = false;

		MessagePopup.popup (StringsRes.get ("MSG_NO_EVENT"));

		if(!!btn)
			btn.interactable = true;
	}

	public void openHelpPage(Button btn)
	{
		if(!!btn)
			btn.interactable = false;
		
		Application.OpenURL (Defines.HELP_URL);

		if(!!btn)
			btn.interactable = true;

	}

	public void openInvitePopup(Button btn)
	{
		if(!!btn)
			btn.interactable = false;

		Util.fadeout (100);
		InviteFriend.create ();

		if(!!btn)
			btn.interactable = true;
	}

	/// <summary>
	/// Refreshes every UserStatusView plus the first ShowWhenNoBrain and ShowStudyRate found;
	/// refreshing ShowWhenNoBrain may destroy that object.
	/// </summary>
	public static void refreshUserDatas()
	{
		UserStatusView[] dispDataList = GameObject.FindObjectsOfType<UserStatusView > ();
		foreach(var disp in dispDataList) {
			disp.refresh ();
		}

		ShowWhenNoBrain showWhenNoBrain = GameObject.FindObjectOfType<ShowWhenNoBrain> ();
		if(!!showWhenNoBrain)
			showWhenNoBrain.refresh ();

		ShowStudyRate showRate = GameObject.FindObjectOfType<ShowStudyRate> ();
		if(!!showRate)
			showRate.refresh ();
	}

	public void openSearchUI(Button btn)
	{
		if(!!btn)
			btn.interactable = false;

		Util.fadeout (100);
		SearchCtrl.create (); 

		if(!!btn)
			btn.interactable = true;
	}

}
