using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The logged-in user's profile and progress as the server reports it, and the level/rank rules:
/// 10 phrases per level, 5 levels per content grade and per rank.
/// </summary>
public class UserData
{
	public enum Sex { MALE, FEMALE }
	public enum UserType { NORMAL, TRIAL }

	static UserData __instance;
	public static UserData instance
	{
		get
		{
			if (__instance == null) __instance = new UserData();
			return __instance;
		}
	}

	public static int MAX_WORD_COUNT { get { return Defines.MAX_WORD_COUNT; } }
	public static int MAX_PATTERN_COUNT { get { return Defines.Build.APP_INFO.getPatternSplitCount() * Defines.Build.APP_INFO.getPatternCountPerGroup(); } }

	public int REAL_MAX_LV { get { return Defines.MAX_WORD_COUNT / 10; } }
	/// <summary>
	/// Trial users may play up to free_stage_max when the server gives one.
	/// </summary>
	public int MAX_LV { get { return is_trial && free_stage_max > 0 ? Math.Min(free_stage_max, REAL_MAX_LV) : REAL_MAX_LV; } }
	public int MAX_RANK { get { return Defines.Build.APP_INFO.getMaxChrRank(); } }

	public bool is_login;
	public UserType userType;
	public bool is_trial { get { return userType == UserType.TRIAL || Defines.Debug.USER_AS_TRIAL; } }
	public string user_name;
	public Sex sex;
	public string invite_url;
	public int level;
	public int rank;
	public int grade;
	public int correct_count;
	public int remember_count;
	public int brain;
	public int plays;
	public int patterns;
	public int free_stage_max;
	public int my_ranking;
	public int count_members;
	public float last_3exam_correct_rate;
	string expire_date;
	public TrRecords trRecords = new TrRecords();

	/// <summary>
	/// Clears the user's fields; the records are local to the device and stay.
	/// </summary>
	public void reset()
	{
		is_login = false;
		userType = UserType.NORMAL;
		user_name = string.Empty;
		sex = Sex.MALE;
		invite_url = string.Empty;
		level = rank = grade = 1;
		correct_count = remember_count = brain = plays = patterns = 0;
		free_stage_max = my_ranking = count_members = 0;
		last_3exam_correct_rate = 0;
		expire_date = null;
	}

	/// <summary>
	/// Reads the user node (RCV) of the login and status responses.
	/// </summary>
	public void loadFromJson(JSONNode rcv)
	{
		user_name = DataLib.loadString_json(rcv["name"], string.Empty);
		sex = DataLib.loadString_json(rcv["sex"]) == "f" ? Sex.FEMALE : Sex.MALE;
		level = DataLib.loadInt_json(rcv["level"], 1);
		rank = DataLib.loadInt_json(rcv["class"], 1);
		plays = DataLib.loadInt_json(rcv["phrase"]);
		patterns = DataLib.loadInt_json(rcv["pattern"]);
		brain = DataLib.loadInt_json(rcv["brain"]);
		correct_count = DataLib.loadInt_json(rcv["correct_count"]);
		remember_count = DataLib.loadInt_json(rcv["memory_number_of_times"]);
		grade = DataLib.loadInt_json(rcv["grade"], 1);
		invite_url = DataLib.loadString_json(rcv["invite_url"], string.Empty);
		my_ranking = DataLib.loadInt_json(rcv["my_ranking"]);
		count_members = DataLib.loadInt_json(rcv["count_members"]);
		free_stage_max = DataLib.loadInt_json(rcv["free_stage_max"]);
		last_3exam_correct_rate = DataLib.parseToFloat(DataLib.loadString_json(rcv["last_3exam_correct_rate"]));
		expire_date = DataLib.loadString_json(rcv["expire_date"]);
		userType = DataLib.loadString_json(rcv["user_type"]) == "trial" ? UserType.TRIAL : UserType.NORMAL;
		is_login = true;
	}

	public void asTrialUser(TrialData trial)
	{
		userType = UserType.TRIAL;
	}

	/// <summary>
	/// True when the membership ended before now; a missing or unreadable date counts as ended.
	/// </summary>
	public bool isExpiredUser()
	{
		return DateTimeUtils.DateTimeFromString(expire_date) < DateTime.Now;
	}

	public int getDlcNumByLevel(int level) { return level < 1 ? 0 : (level - 1) / 5 + 1; }
	public int getDlcNumByRank(int rank) { return Math.Max(1, getDlcNumByLevel(getMaxLvByRank(rank))); }
	public int getMaxLvByRank() { return getMaxLvByRank(rank); }
	public int getMaxLvByRank(int rank) { return rank <= 1 ? 5 : 5 * (rank - 1); }
	public int getRequireLvForRankUp(int targetRank) { return (targetRank - 2) * 5 + 1; }
	public int getTestGroupBeginLv() { return getTestGroupBeginLv(rank); }
	public int getTestGroupBeginLv(int rank) { return getMaxLvByRank(rank) - 4; }
	public int getTodayTrainingLv() { return Math.Max(1, Math.Min(level, MAX_LV)); }
	public int getPage(int level, int rank) { return Math.Min((level - 1) / 5, Math.Max(0, rank - 2)); }
	public int getBeginLvInPage(int page) { return 5 * page + 1; }
	public int getNextRank() { return Math.Min(rank + 1, MAX_RANK); }
	public bool containLvInCurrRank(int level) { return level <= getMaxLvByRank(); }

	/// <summary>
	/// Rows of a csv file (header skipped) of the character data unpacked into BASIC_DATA; empty
	/// before the data is downloaded.
	/// </summary>
	internal static List<string[]> loadCharData(string file)
	{
		var rows = new List<string[]>();
		var path = Defines.Path.BASIC_DATA + file;
		if (!File.Exists(path)) return rows;
		var cols = new List<string>();
		new CSVParser(null, (row) => { rows.Add(cols.ToArray()); cols.Clear(); }, (row, col, text) => { cols.Add(text); return true; })
			.Parse(File.OpenText(path));
		return rows;
	}

	// char_rank.csv: rank,name,avatar_m,avatar_f
	string[] findRank(int rank)
	{
		foreach (var row in loadCharData("char_rank.csv"))
		{
			if (DataLib.parseToInt(row[0]) == rank) return row;
		}
		return null;
	}

	// char_weapon.csv: level,name,img (a weapon holds from its level up to the next row's)
	string[] findWeapon(int level)
	{
		string[] found = null;
		foreach (var row in loadCharData("char_weapon.csv"))
		{
			if (DataLib.parseToInt(row[0]) <= level) found = row;
		}
		return found;
	}

	public string getUserRankName() { return getUserRankName(rank); }
	public string getUserRankName(int rank)
	{
		var row = findRank(rank);
		return row != null ? row[1] : "ランク" + rank;
	}

	public string getAvatarFilename(int rank, Sex sex)
	{
		var row = findRank(rank);
		return row != null ? row[sex == Sex.FEMALE ? 3 : 2] : string.Empty;
	}

	/// <summary>
	/// The avatar of the rank that the rank-up test over this level's block leads to.
	/// </summary>
	public string getAvatarFilename_byLevel(int level)
	{
		return getAvatarFilename(Math.Min((Math.Max(level, 1) - 1) / 5 + 3, MAX_RANK), sex);
	}

	public string getWeaponName(int level)
	{
		var row = findWeapon(level);
		return row != null ? row[1] : string.Empty;
	}

	public Sprite loadWeaponImg(int level)
	{
		var row = findWeapon(level);
		return row != null ? SpriteLoader.loadOrFindSprite(Defines.Path.BASIC_DATA + row[2]) : null;
	}
}
