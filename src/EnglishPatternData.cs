using System.Collections.Generic;
using System.IO;

/// <summary>
/// English pattern groups from the csv in the pattern zip the login leaves in the data folder
/// (p_csv001.zip basic, p_csv002.zip advanced). The csv has a header line, then one item a line:
/// group_id,summary_jp,summary_eng,eng,jp,snd_eng,snd_jp,img (files in BASIC_DATA).
/// </summary>
public class EnglishPatternData
{
	public class Group
	{
		public int group_id;
		public string summary_jp;
		public string summary_eng;
		public List<Item> items = new List<Item>();
	}

	public class Item
	{
		public string eng;
		public string jp;
		public string snd_eng;
		public string snd_jp;
		public string img;
	}

	public List<Group> groups = new List<Group>();

	/// <summary>
	/// Unzips the csv into BASIC_DATA, reads it, then deletes it, as SpeechPlayer reads prn_csv.
	/// </summary>
	public List<Group> loadAll(bool is_basic)
	{
		groups.Clear();
		string name = is_basic ? "p_csv001" : "p_csv002";
		DownloadManager.unzip_withDefPass(Defines.Path.DOWNLOAD + name + ".zip", Defines.Path.BASIC_DATA);
		using (var reader = File.OpenText(Defines.Path.BASIC_DATA + name + ".csv"))
		{
			load(reader);
		}
		File.Delete(Defines.Path.BASIC_DATA + name + ".csv");
		return groups;
	}

	void load(StreamReader reader)
	{
		var cols = new List<string>();
		new CSVParser((i, line) => cols.Clear(), (i) =>
		{
			int id;
			int.TryParse(cols[0], out id);
			var group = groups.Find(g => g.group_id == id);
			if (group == null)
			{
				group = new Group();
				group.group_id = id;
				group.summary_jp = cols[1];
				group.summary_eng = cols[2];
				groups.Add(group);
			}
			var item = new Item();
			item.eng = cols[3];
			item.jp = cols[4];
			item.snd_eng = cols[5];
			item.snd_jp = cols[6];
			item.img = cols[7];
			group.items.Add(item);
		}, (i, c, v) => { cols.Add(v); return true; }).Parse(reader);
	}
}
