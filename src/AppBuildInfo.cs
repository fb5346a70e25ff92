/*
 * Describes one build variant: course id, data file names, server and web page addresses, content
 * limits, titles and store identifiers. Subclasses must supply the server hosts, home page and
 * content limits, and can override any of the other defaults. Several page addresses are built on
 * getHomeUrl, so overriding it moves them all together.
 */
using UnityEngine;

public abstract class AppBuildInfo
{
	public virtual string getCourse()				{ return "1680"; }
	public virtual string getLoginType()			{ return "jaldevex"; }
	public virtual string getDataZipPrefix()		{ return "i_"; }
	public virtual string getCharacterDataFilename() { return "char_data_2.zip"; }
	public abstract string getApiBaseUrl();
    public abstract string getDownloadBaseUrl();
	public abstract string getHomeUrl();
	/// <summary>
	/// Appends a path to getHomeUrl with no separator, so the home address must end with a slash;
	/// for a home H this yields H + "community?boardno=1".
	/// </summary>
	public virtual string getNoticsUrl()			{ return getHomeUrl () + "community?boardno=1"; }
	public virtual string getRankingUrl()			{ return getHomeUrl () + "ranking"; }
	/// <summary>
	/// Unlike the other page addresses, help is a fixed address and does not follow getHomeUrl.
	/// </summary>
	public virtual string getHelpUrl()				{ return "https://user.learning-service.example/smart-english/member/optional/apps"; }
	public virtual string getRegisterUrl()			{ return getHomeUrl () + "user/signin"; }
	public virtual string getFindPassUrl()			{ return getHomeUrl () + "user/idfind"; }
	public virtual string getMemberShipUrl()		{ return getHomeUrl () + "user/payment_start"; }
	public abstract int getMaxPhraseCount();
    public abstract int getMaxChrRank();
    public abstract string getChrSoundConfig();
    public abstract int getPatternSplitCount();
    public abstract int getPatternCountPerGroup();
	public virtual bool isFirstBrainDocEnabled()	{	return true;	}
	public virtual bool isSmartEnglishApp()			{	return false;	}
	public virtual bool isTrial()					{	return false;	}
	public virtual string getAppTitle()				{	return	"高速記憶ENG";	}
	public virtual string getAppEnglishTitle()		{	return "Smart English"; }
	public virtual string getSplash_H_Name()		{	return "logo";	}
	public virtual string getSplash_V_Name()		{	return "logo_sp";	}
	public virtual string getIconName(bool is_ios)	{	return is_ios ? "icon-ios-512px" : "icon-android-512px";	}
	/// <summary>
	/// Android has no large icon, so callers get an empty string for it.
	/// </summary>
	public virtual string getBigIconName(bool is_ios)		{	return is_ios ? "icon-ios-1024px" : string.Empty;		}
	public virtual string getStandaloneOutputName()			{	return "Smart-English";	}
	public virtual string getPackageIdForAndroid()			{	return "com.install.english.instEng";	}
	public virtual string getApkName()						{	return "Smart-English.apk";	}
	public virtual string getPackageIdForIOS()				{	return "com.install-english.installEnglish";	}
	public virtual bool isBetaServer()              {   return false; }
}
