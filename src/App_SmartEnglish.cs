/*
 * Puts the API, downloads, member home and ranking under one DOMAIN constant, with limits of 1680
 * phrases, rank 36, splits of 50 and groups of 5; notice and membership pages keep their paths
 * based on the home page.
 */
using UnityEngine;

public class App_SmartEnglish : AppBuildInfo
{
	const string DOMAIN = "https://user.learning-service.example/smart-english";

	public override string getApiBaseUrl() { return DOMAIN + "/api/"; }
    public override string getDownloadBaseUrl() { return DOMAIN + "/i?f=/"; }
	public override string getHomeUrl ()	{ return DOMAIN + "/member/"; }
	public override string getRankingUrl()	{ return DOMAIN + "/ranking"; }
	/// <summary>
	/// Registration goes to the bare host, not under DOMAIN, so it ignores the base signin path.
	/// </summary>
	public override string getRegisterUrl()	{ return "https://user.learning-service.example/"; }
	/// <summary>
	/// Follows the virtual getHomeUrl, so a subclass that moves home also moves this page.
	/// </summary>
	public override string getFindPassUrl()	{ return getHomeUrl () + "support/"; }
    public override int getMaxPhraseCount() { return 1680; }
    public override int getMaxChrRank() { return 36; }
    public override string getChrSoundConfig() { return "char_snd_1680"; }
    public override int getPatternSplitCount() { return 50; }
    public override int getPatternCountPerGroup() { return 5; }
	public override bool isSmartEnglishApp()				{	return true;	}
}
