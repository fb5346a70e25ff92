using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

/// <summary>
/// Local app settings, saved as JSON under LOCAL_CONFIG_PATH by save() and read back on first use.
/// The on/off options the settings toggles write to PlayerPrefs are read from PlayerPrefs under
/// keys equal to their names here.
/// </summary>
public class Settings
{
	static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
	static string FILE_PATH { get { return Defines.Path.LOCAL_CONFIG_PATH + "settings.json"; } }

	static Settings __instance;
	public static Settings instance
	{
		get
		{
			if (__instance == null) __instance = load();
			return __instance;
		}
	}

	public string saved_id = string.Empty;
	[JsonIgnore] public string saved_pass = string.Empty;
	// The password is stored encrypted.
	[JsonInclude] string pass { get { return CryptoLib.Encrypt(saved_pass); } set { saved_pass = CryptoLib.Decrypt(value); } }
	public bool is_first_run = true;
	public bool eng_opt_pron;
	public bool eng_opt_testmode_speak;
	public int last_played_engpattern_id_basic;
	public int last_played_engpattern_id_adv;
	public int last_study_again_lv;
	public int last_down_in_alldownload;
	public int lastPlayStep;
	public int today_step;
	public string selected_pronuns = "all";
	public TrialData trial_data = new TrialData();
	public EngTestSettings eng_test_settings = new EngTestSettings();

	[JsonIgnore] public bool isMusicEnabled { get { return getOption("isMusicEnabled"); } set { setOption("isMusicEnabled", value); } }
	[JsonIgnore] public bool isSoundEnabled { get { return getOption("isSoundEnabled"); } set { setOption("isSoundEnabled", value); } }
	[JsonIgnore] public bool isGuideSoundEnabled { get { return getOption("isGuideSoundEnabled"); } set { setOption("isGuideSoundEnabled", value); } }
	[JsonIgnore] public bool pattern_opt_basic { get { return getOption("pattern_opt_basic"); } set { setOption("pattern_opt_basic", value); } }
	[JsonIgnore] public bool wp_opt_both { get { return getOption("wp_opt_both"); } set { setOption("wp_opt_both", value); } }

	// Unset options count as on, as ToggleOnOffSetting reads them.
	static bool getOption(string key) { return PlayerPrefs.GetInt(key, 1) == 1; }
	static void setOption(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

	static Settings load()
	{
		Settings settings = null;
		try
		{
			if (File.Exists(FILE_PATH)) settings = JsonSerializer.Deserialize<Settings>(File.ReadAllText(FILE_PATH), options);
		}
		catch (Exception e)
		{
			Debug.LogWarning(e);
		}
		if (settings == null) settings = new Settings();
		if (Defines.Debug.SET_FIRST_RUN) settings.is_first_run = true;
		return settings;
	}

	public void save()
	{
		Directory.CreateDirectory(Defines.Path.LOCAL_CONFIG_PATH);
		File.WriteAllText(FILE_PATH, JsonSerializer.Serialize(this, options));
	}

	/// <summary>
	/// Whether a voice or sound effect may be played now.
	/// </summary>
	public bool checkSoundPlayable()
	{
		return isSoundEnabled && !AndroidUtils.isSilentMode();
	}

	/// <summary>
	/// The ids of selected_pronuns ("1,4,"); "all" gives none, the callers then take every item.
	/// </summary>
	public List<int> loadSelectedPronunIDs()
	{
		var ids = new List<int>();
		foreach (var s in selected_pronuns.Split(','))
		{
			int id;
			if (int.TryParse(s, out id)) ids.Add(id);
		}
		return ids;
	}
}
