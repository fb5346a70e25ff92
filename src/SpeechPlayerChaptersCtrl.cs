/*
 * Chapter selection dialog for the speech player. It builds one checkbox row per pronunciation
 * item, ticked from the stored selection, and adds a select-all toggle; applySettings saves the
 * ticked IDs to Settings as a comma-separated list.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using raldano;

public class SpeechPlayerChaptersCtrl : MonoBehaviour
{
	private const string PREFAB_NAME = "PronunChapters";
	private const string ITEM_PREFAB_NAME = "PronunCheckItem";
	public PronunData prononDB;
	public ScrollRect scrollContent;
	public Toggle chkSelectAll;

	/// <summary>
	/// If Awake has already run before prononDB is assigned here, load has used its own copy,
	/// because it loads data whenever the field is null.
	/// </summary>
	public static SpeechPlayerChaptersCtrl create(PronunData prononDB)
	{
		Util.fadeout(100);

		GameObject popup = Util.loadPrefabToUIRoot(PREFAB_NAME, true);
		SpeechPlayerChaptersCtrl ctrl = popup.GetComponent<SpeechPlayerChaptersCtrl>();
		ctrl.prononDB = prononDB;

		return ctrl;
	}

	public RectTransform contentView
	{
		get { return this.scrollContent.content; }
	}

	void Awake()
	{
		// Scrolling stays off until Start turns it back on one second later.
		this.scrollContent.vertical = false;
		this.load();
	}

	IEnumerator Start()
	{
		yield return new WaitForSeconds(1.0f);
		this.scrollContent.vertical = true;

	}
	
	private void clear()
	{
		foreach (RectTransform item in this.contentView)
		{
			if (!!item)
			{
				GameObject.Destroy(item.gameObject);
			}
		}
	}

	private void load()
	{
		this.clear();

		if (this.prononDB == null)
		{
			this.prononDB = new PronunData();
			SpeechPlayer.loadData (this.prononDB);
		}

		if(Defines.Build.DEBUG_MODE) { Debug.Log ("selected_pronuns: " + Settings.instance.selected_pronuns); }
		bool load_all = Settings.instance.selected_pronuns.Equals ("all");

		List<int> selected_ids = Settings.instance.loadSelectedPronunIDs ();

		bool allChecked = true;
		int cnt = 0;
		foreach (PronunData.Item item in this.prononDB.items)
		{
			cnt ++;

			GameObject prefab = Util.loadPrefab (ITEM_PREFAB_NAME, this.contentView, true);
			PronunCheckItemCtrl ctrl = prefab.GetComponent<PronunCheckItemCtrl>();
			ctrl.pronun_id = item.id;

			Toggle checkbox = ctrl.getCheckBox();

			if (item.enabled == true)
			{
				// Disabled items are always unticked and locked; an enabled item is ticked when
				// its ID is in the saved list or when the selection is "all".
				checkbox.isOn = selected_ids.Contains(item.id) || load_all;
				checkbox.interactable = true;
			}
			else
			{
				checkbox.isOn = false;
				checkbox.interactable = false;
			}
			

			checkbox.GetComponentInChildren<Text> ().text = item.title;

			// Only enabled items count here, so a disabled row never clears the select-all state.
			if (checkbox.isOn == false && item.enabled == true) //かつ有効チャプターの場合
				allChecked = false;
		}

		this.chkSelectAll.isOn = allChecked;
		// The listener is added after isOn is set, so the initial state does not call selectAll;
		// removing listeners first avoids a duplicate if load runs again.
		this.chkSelectAll.onValueChanged.RemoveAllListeners();
		this.chkSelectAll.onValueChanged.AddListener(this.selectAll);
	}

	public void applySettings(Button btn)
	{
		if(!!btn)
			btn.interactable = false;

		string new_selection = string.Empty;
		PronunCheckItemCtrl[] checkItems = this.GetComponentsInChildren<PronunCheckItemCtrl> ();
		foreach (PronunCheckItemCtrl check in checkItems)
		{
			Toggle checkbox = check.getCheckBox();
			if (checkbox.isOn)
			{
				// Each ticked ID gets a trailing comma, so IDs 1 and 3 give "1,3,".
				new_selection += check.pronun_id + ",";
			}
		}
		Settings.instance.selected_pronuns = new_selection;
		Settings.instance.save ();
	}

	public void selectAll(bool chk_all)
	{
		PronunCheckItemCtrl[] checkItems = this.GetComponentsInChildren<PronunCheckItemCtrl> ();
		foreach (PronunCheckItemCtrl check in checkItems)
		{
			Toggle checkbox = check.getCheckBox();

			// In trial mode, IDs above 3 are always cleared, whatever chk_all is.
			if(UserData.instance.is_trial && check.pronun_id>3)
			{
				checkbox.isOn = false;
			}
			else
			{
				checkbox.isOn = chk_all;
			}
		}
	}
}
