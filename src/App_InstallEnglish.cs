/*
 * Same login type and content limits as App_InstallBeta (2500 phrases, rank 52, splits of 60,
 * groups of 3), but with separate hosts for the API, downloads and home page.
 */
using UnityEngine;

public class App_InstallEnglish : AppBuildInfo
{
	public override string getApiBaseUrl() { return "https://new-api.english-app.example/api/"; }
	public override string getLoginType()		{ return "ietest"; }
    public override string getDownloadBaseUrl() { return "https://new-download.english-app.example/i?f=/"; }
    public override string getHomeUrl() { return "https://www.english-app.example/"; }
	public override int getMaxPhraseCount()		{ return 2500; }
	public override int getMaxChrRank()			{	return 52;	}
    public override string getChrSoundConfig() { return "char_snd"; }
    public override int getPatternSplitCount() { return 60; }
    public override int getPatternCountPerGroup() { return 3; }
}
