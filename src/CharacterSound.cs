using System.IO;

/// <summary>
/// The character's voice files and skill for the user's level, from the character data's sound
/// config (level,skill,ready,attack,failed,end: a row holds from its level up to the next row's).
/// </summary>
public class CharacterSound
{
	string[] row;
	int loaded_level;

	public void load()
	{
		row = null;
		loaded_level = UserData.instance.level;
		foreach (var r in UserData.loadCharData(Defines.Build.APP_INFO.getChrSoundConfig() + ".csv"))
		{
			if (DataLib.parseToInt(r[0]) <= loaded_level) row = r;
		}
	}

	/// <summary>
	/// The skill learnt at exactly the loaded level, else empty.
	/// </summary>
	public string getSkillName()
	{
		return row != null && DataLib.parseToInt(row[0]) == loaded_level ? row[1] : string.Empty;
	}

	public string getSound_ReadyTest() { return getSound(2); }
	public string getSound_Attack() { return getSound(3); }
	public string getSound_Failed() { return getSound(4); }
	public string getSound_EndTest() { return getSound(5); }

	// Full path of the file, or null when there is none.
	string getSound(int col)
	{
		if (row == null || row.Length <= col || string.IsNullOrEmpty(row[col]))
			return null;
		var path = Defines.Path.BASIC_DATA + row[col];
		return File.Exists(path) ? path : null;
	}
}
