using SimpleJSON;

/// <summary>
/// One downloadable content set: up to three archives (paths under the download base URL) and the
/// grade folder they unpack into, or the basic data folder.
/// </summary>
public class ContentInfo
{
	public bool is_basic_data;
	public string csv_zip;
	public string img_zip;
	public string sound_zip;
	public int grade;

	public void loadFromJson(JSONNode node)
	{
		csv_zip = DataLib.loadString_json(node["csv_zip"]);
		img_zip = DataLib.loadString_json(node["img_zip"]);
		sound_zip = DataLib.loadString_json(node["sound_zip"]);
		grade = DataLib.loadInt_json(node["grade"]);
		is_basic_data = DataLib.loadInt_json(node["is_basic_data"]) == 1;
	}

	public int getCount()
	{
		int cnt = 0;
		foreach (var zip in new string[] { csv_zip, img_zip, sound_zip })
		{
			if (!string.IsNullOrEmpty(zip)) cnt++;
		}
		return cnt;
	}
}
