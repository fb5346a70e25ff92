/*
 * Build settings for a 6970-phrase course with its own data prefix, character data file, sound
 * config, rank limit of 142 and store identifiers, and with the first brain document turned off. A
 * beta subclass reuses all of this but points API, home and ranking at another domain and reports
 * itself as a beta server.
 */
using UnityEngine;

public class App_SmartEnglish_7000 : AppBuildInfo
{
	public override string getCourse()				{ return "6970"; }
	/// <summary>
	/// Changes every CSV name built by Defines.Path; for grade 2 the name becomes "is_csv002.csv"
	/// instead of "i_csv002.csv".
	/// </summary>
	public override string getDataZipPrefix()		{ return "is_"; }
	public override string getCharacterDataFilename() { return "char_data_3.zip"; }

	/// <summary>
	/// Not virtual, so the subclass method of the same name hides it rather than overriding it;
	/// methods declared here keep calling this one.
	/// </summary>
	string getDomain() { return "https://user.learning-service.example/smart-english"; }

	public override string getApiBaseUrl() { return getDomain () + "/api/"; }
    public override string getDownloadBaseUrl() { return "https://user.learning-service.example/smart-english/i?f=/"; }
    public override string getHomeUrl()		{ return getDomain () + "/member/"; }
	public override string getRankingUrl()	{ return getDomain () + "/ranking"; }
	public override string getRegisterUrl()	{ return "https://user.learning-service.example/"; }
	public override string getFindPassUrl()	{ return getHomeUrl () + "support/"; }
	public override int getMaxPhraseCount()	{ return 6970; }
	public override int getMaxChrRank()		{	return 142;	}
	public override string getChrSoundConfig()	{	return "char_snd_7000";	}
	public override bool isFirstBrainDocEnabled()			{	return false;	}
    public override int getPatternSplitCount() { return 50; }
    public override int getPatternCountPerGroup() { return 5; }
	public override bool isSmartEnglishApp()				{	return true;	}

	public override string getAppTitle()					{	return base.getAppTitle() + " 6970"; }
	public override string getAppEnglishTitle()				{	return "Smart English 6970"; }
	public override string getSplash_H_Name()				{	return "logo_7000_h";	}
	public override string getSplash_V_Name()				{	return "logo_7000_v";	}
	public override string getIconName(bool is_ios)			{	return is_ios ? "icon_ios_7000_512" : "icon_ios_7000_512";	}
	public override string getBigIconName(bool is_ios)		{	return is_ios ? "icon_ios_7000_1024" : string.Empty;	}
	public override string getStandaloneOutputName()		{	return "Smart English 6970";	}
	public override string getApkName()						{	return "Smart-English-6970.apk";	}
	public override string getPackageIdForAndroid()			{	return "com.install.english.instEng7000";	}
	public override string getPackageIdForIOS()				{	return "com.install.english.smart7000";	}
}

public class App_SmartEnglish_7000_beta : App_SmartEnglish_7000
{
	/// <summary>
	/// Only the methods redeclared below use this domain. Downloads and registration keep the
	/// inherited addresses, while find-password follows because it calls the virtual getHomeUrl.
	/// </summary>
	string getDomain() { return "http://userbeta.learning-beta.example/smart-english"; }

	public override string getApiBaseUrl() { return getDomain () + "/api/"; }
	public override string getHomeUrl()		{ return getDomain () + "/member/"; }
	public override string getRankingUrl()	{ return getDomain () + "/ranking"; }
	public override string getPackageIdForIOS()				{	return "com.install.english.instEng7000";	}
	public override bool isBetaServer()						{	return true;	}
}
