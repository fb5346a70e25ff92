/// <summary>
/// One phrase: pkidx is its global number, the sound and image names are files in its grade folder.
/// </summary>
public class WordData
{
	public int pkidx;
	public int idx;
	public int level;
	public int grade;
	public string word_en;
	public string word_jp;
	public string snd_en;
	public string snd_jp;
	public string img_name;
	public string speech_eng;
}
