/*
 * Trial variant of App_SmartEnglish with a 60-phrase limit and its own titles, icons, splash
 * images and package ids. Home is redirected to the overridden help page, so the notice,
 * membership and find-password addresses are built on that page. API, downloads and ranking stay
 * on the parent's domain.
 */
using UnityEngine;

public class App_SmartEnglishTrial : App_SmartEnglish
{
	public override string getHomeUrl()				{ return getHelpUrl (); }
	public override int getMaxPhraseCount()			{ return 60; }
	public override bool isTrial()					{ return true; }
	public override string getAppTitle()			{	return base.getAppTitle() + " 50"; }
	public override string getAppEnglishTitle()		{	return "Smart English 50"; }
	public override string getSplash_H_Name()		{	return "logo_trial_h";	}
	public override string getSplash_V_Name()		{	return "logo_trial_v";	}
	public override string getIconName(bool is_ios)	{	return is_ios ? "icon-trial-ios" : "icon-trial-android";	}
	public override string getBigIconName(bool is_ios)			{	return is_ios ? "AppStore" : string.Empty;		}
	public override string getStandaloneOutputName()			{	return "Smart-English_50";	}
	public override string getPackageIdForAndroid()				{	return "com.install.english.smartenglish";	}
	public override string getApkName()							{	return "Smart-English-Trial.apk";	}
	public override string getPackageIdForIOS()					{	return "com.install-english.smartenglish";	}
	public override string getHelpUrl()		{ return "http://step.english-blog.example/articles/kr4_1_a/"; }
}
