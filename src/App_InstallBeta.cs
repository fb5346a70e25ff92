/*
 * Build settings for App_InstallBeta: its own API, download and home hosts, the test login type,
 * 2500 phrases, character rank up to 52, and pattern groups of 3 within splits of 60; course and
 * data prefix keep the defaults.
 */
using UnityEngine;

public class App_InstallBeta : AppBuildInfo
{
	public override string getApiBaseUrl() { return "https://apiinstallbeta.dev-server.example/api/"; }
	public override string getLoginType()		{ return "ietest"; }
    public override string getDownloadBaseUrl() { return "https://downloadinstallbeta.dev-server.example/i?f=/"; }
    public override string getHomeUrl() { return "http://wwwinstallbeta.dev-server.example/"; }
	public override int getMaxPhraseCount()		{ return 2500; }
	public override int getMaxChrRank()			{	return 52;	}
    public override string getChrSoundConfig() { return "char_snd"; }
    public override int getPatternSplitCount() { return 60; }
    public override int getPatternCountPerGroup() { return 3; }
}
