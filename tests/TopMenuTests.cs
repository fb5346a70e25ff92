/*
 * These xUnit tests drive the top menu through GameTest helpers. Each test logs in, clicks named
 * objects, then checks UI text, sprites, server account records, Settings fields and files under
 * dataPath. StandInHost.Run advances time so that fades, server saves and downloads can finish
 * before the asserts. RunUntil keeps running until a condition holds.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TopMenuTests : GameTest
{
	/// <summary>
	/// Finds the object at the given path and reads its Image sprite; tests compare it with
	/// Assert.Same, so the UI must hold the same sprite instance that basic returns.
	/// </summary>
	Sprite sprite(string path) { return StandInHost.Find(path).GetComponent<Image>().sprite; }
	/// <summary>
	/// Loads or finds a sprite from the basic data folder, giving the instance the menu is expected
	/// to display.
	/// </summary>
	Sprite basic(string file) { return SpriteLoader.loadOrFindSprite(Defines.Path.BASIC_DATA + file); }
	/// <summary>
	/// Turns a path relative to the game's data folder into a full path for File and Directory
	/// checks.
	/// </summary>
	string file(string path) { return Path.Combine(dataPath, path); }

	/// <summary>
	/// Opens settings, presses the given button and accepts the two-button confirmation dialog with
	/// its OK button.
	/// </summary>
	void openSettingsAndConfirm(string button)
	{
		click("BtnSettings");
		click(button);
		click("group2/BtnOk");
	}

	[Fact]
	public void TopMenuShowsTheMember()
	{
		login();
		Assert.Equal("12", text("UserStatus/Level"));
		Assert.Equal("110", text("UserStatus/Plays"));
		Assert.Equal("15", text("UserStatus/Patterns"));
		// The bars are 400 wide at full: level 12 of 168 gives 400*12/168 ≈ 28.571, checked to
		// three decimal places.
		Assert.Equal(400f * 12 / 168, StandInHost.Find("UserStatus/LevelBar").GetComponent<RectTransform>().sizeDelta.x, 3);
		Assert.Equal(400f * 15 / 250, StandInHost.Find("UserStatus/PatternsBar").GetComponent<RectTransform>().sizeDelta.x, 3);
		Assert.Equal("見習い III", text("RankAndName/Rank"));
		Assert.Equal("たろう", text("RankAndName/Name"));
		Assert.Equal("木刀", text("Weapon/Name"));
		Assert.Same(basic("weapon_02.png"), sprite("Weapon/Image"));
		Assert.Same(basic("avatar_m_01.png"), sprite("TopMenu/Avatar"));
		Assert.Same(basic("avatar_m_02.png"), sprite("NextAvatar"));
		Assert.Equal("たろうさん", text("TopMenu/UserName"));
		Assert.Equal("6%", text("StudyRate/Text"));
		Assert.Equal("80%", text("RememberCount/Text"));
		Assert.Equal("脳ドック受診：3回", text("BrainCount"));
		Assert.False(shown("NoBrain"));
		Assert.Equal(StringsRes.format("FMT_MAX_FREE_STAGE", 168), text("MaxFreeStage"));
		Assert.Equal("Ver.1.63 1680", text("Version"));
	}

	[Fact]
	public void NewMemberIsAskedForHerFirstBrainCheckUp()
	{
		// Second account; its record yields a zero study rate, the NoBrain prompt, a different
		// weapon and the female avatar.
		login("member2", "pass2345");
		Assert.True(shown("NoBrain"));
		Assert.Equal("0%", text("StudyRate/Text"));
		Assert.Equal("木の棒", text("Weapon/Name"));
		Assert.Same(basic("avatar_f_01.png"), sprite("TopMenu/Avatar"));
	}

	[Fact]
	public void SettingsChangeNicknameAndSexOnTheServer()
	{
		login();
		click("BtnSettings");
		Assert.Equal("たろう", StandInHost.Find("Nick").GetComponent<InputField>().text);
		// Type reports true when the input field accepted the text.
		Assert.True(StandInHost.Type("Nick", "じろう"));
		click("Sex/Female");
		click("BtnClose");
		// One second lets the close and the server save finish before the server's account record
		// is read.
		StandInHost.Run(1f);
		Assert.Equal("じろう", (string)server.Accounts["member1"]["name"]);
		Assert.Equal("f", (string)server.Accounts["member1"]["sex"]);
		Assert.Equal(UserData.Sex.FEMALE, UserData.instance.sex);
		Assert.Equal("じろう", text("RankAndName/Name"));
		Assert.Same(basic("avatar_f_01.png"), sprite("TopMenu/Avatar"));
		Assert.False(shown("Settings"));
		// The fade must have ended, so the menu is usable again.
		Assert.False(raldano.Util.is_fadeout());
	}

	[Fact]
	public void EmptyNicknameIsRefusedAndNothingChanges()
	{
		login();
		click("BtnSettings");
		// A nickname of only a space is refused: the warning appears, neither the server nor
		// UserData changes, and no wait dialog is left open.
		Assert.True(StandInHost.Type("Nick", " "));
		click("BtnClose");
		StandInHost.Run(1f);
		Assert.Contains("ニックネームを入力してください", StandInHost.Show());
		Assert.Equal("たろう", (string)server.Accounts["member1"]["name"]);
		Assert.Equal("たろう", UserData.instance.user_name);
		Assert.False(shown("WaitDlg"));
	}

	[Fact]
	public void SettingsTogglesChangeWhatSettingsReads()
	{
		login();
		var bgm = Object.FindObjectOfType<BGMPlayer>();
		Assert.True(bgm.isPlaying());
		click("BtnSettings");
		click("Bgm");
		Assert.False(Settings.instance.isMusicEnabled);
		Assert.False(bgm.isPlaying());
		Assert.Equal("OFF", text("Bgm/Caption"));
		click("Sound");
		Assert.False(Settings.instance.isSoundEnabled);
		// Turning guide play on clears guide sound and unticks its toggle; clicking GuideSound
		// turns it back on.
		click("GuidePlay/On");
		Assert.False(Settings.instance.isGuideSoundEnabled);
		Assert.False(StandInHost.Find("GuideSound").GetComponent<Toggle>().isOn);
		click("GuideSound");
		Assert.True(Settings.instance.isGuideSoundEnabled);
		// Choosing RecOnly and Advanced clears both wp_opt_both and pattern_opt_basic.
		click("RecOnly");
		click("Advanced");
		Assert.False(Settings.instance.wp_opt_both);
		Assert.False(Settings.instance.pattern_opt_basic);
		click("BtnClose");
		StandInHost.Run(1f);
		// Reopening settings shows the stored toggle states, and Click reports false for Advanced
		// once it is chosen.
		click("BtnSettings");
		Assert.Contains("Bgm [toggle off]", StandInHost.Show());
		Assert.Contains("Sound [toggle off]", StandInHost.Show());
		Assert.False(StandInHost.Click("Advanced"));
		click("Bgm");
		Assert.True(bgm.isPlaying());
	}

	[Fact]
	public void DeleteDataKeepsTheBasicDataAndResetsTheResumePoint()
	{
		login();
		// A downloaded rank folder and a resume point of 4 give the delete something to remove and
		// reset.
		Directory.CreateDirectory(file("3"));
		Settings.instance.last_down_in_alldownload = 4;
		click("BtnSettings");
		click("BtnRefreshData");
		// Cancel must leave the data untouched.
		click("group2/BtnCancel");
		Assert.True(Directory.Exists(file("3")));
		click("BtnRefreshData");
		click("group2/BtnOk");
		Assert.Contains(StringsRes.get("MSG_REMOVED"), StandInHost.Show());
		// OK removes rank folders and zips but keeps the patterns and 0 folders and resets the
		// resume point to 0.
		Assert.False(Directory.Exists(file("3")));
		Assert.Empty(Directory.GetFiles(dataPath, "*.zip"));
		Assert.NotEmpty(Directory.GetFiles(file("patterns")));
		Assert.NotEmpty(Directory.GetFiles(file("0")));
		Assert.Equal(0, Settings.instance.last_down_in_alldownload);
	}

	[Fact]
	public void RedownloadBasicDataOverwritesIt()
	{
		login();
		// A header-only rank table and a missing zip show that the redownload really rewrites
		// both.
		File.WriteAllText(file("patterns/char_rank.csv"), "rank,name,avatar_m,avatar_f\n");
		File.Delete(file("p_csv001.zip"));
		openSettingsAndConfirm("BtnRefreshPatterns");
		StandInHost.Run(5f);
		Assert.True(File.Exists(file("p_csv001.zip")));
		Assert.Equal("見習い III", UserData.instance.getUserRankName());
		Assert.False(shown("DownloadPopup"));
		Assert.True(shown("Settings"));
	}

	[Fact]
	public void RedownloadThatCannotBeSavedShowsTheError()
	{
		login();
		File.Delete(file("p_csv001.zip"));
		// A folder with the zip's name blocks saving the file, so the download must end with the
		// download error and close its popup.
		Directory.CreateDirectory(file("p_csv001.zip"));
		openSettingsAndConfirm("BtnRefreshPatterns");
		StandInHost.Run(5f);
		Assert.Equal(StringsRes.get("ERR_DOWNLOAD"), message());
		Assert.False(shown("DownloadPopup"));
	}

	[Fact]
	public void DownloadAllCancelsAndResumesAfterTheLastFinishedRank()
	{
		login();
		openSettingsAndConfirm("BtnDownloadAll");
		// Waits until at least two ranks have finished.
		Assert.True(StandInHost.RunUntil(() => Settings.instance.last_down_in_alldownload >= 2));
		click("BtnCancel");
		click("group2/BtnOk");
		// After cancelling, the resume point must not move. Its rank's first word image exists:
		// for last = 2 the name is 2*50-49 = 51, so 2/w0051.png. The folder two ranks on was never
		// started.
		int last = Settings.instance.last_down_in_alldownload;
		StandInHost.Run(2f);
		Assert.Equal(last, Settings.instance.last_down_in_alldownload);
		Assert.False(shown("DownloadAllPopup"));
		Assert.True(File.Exists(file(last + "/w" + (last * 50 - 49).ToString("0000") + ".png")));
		Assert.False(Directory.Exists(file((last + 2).ToString())));

		// a run stopped one rank short resumes at the last rank and completes
		Settings.instance.last_down_in_alldownload = 33;
		click("BtnDownloadAll");
		click("group2/BtnOk");
		// Only the first line of the continue prompt, formatted with 33 and 34, is compared.
		Assert.Contains(StringsRes.format("FMT_CHK_CONTINUE_LAST_DOWN", 33, 34).Split('\n')[0], StandInHost.Show());
		click("group2/BtnOk");
		// The total counter shows the final rank of 34.
		Assert.Equal("全体：34/34", text("TextTotal"));
		Assert.True(StandInHost.RunUntil(() => Settings.instance.last_down_in_alldownload == 34, 10));
		StandInHost.Run(0.5f);
		Assert.Contains("ダウンロードを完了しました", StandInHost.Show());
		Assert.True(File.Exists(file("34/w1680.png")));
		click("group1/BtnOk");
		StandInHost.Run(1f);
		Assert.False(shown("DownloadAllPopup"));
	}

	[Fact]
	public void RankingHelpAndEventPages()
	{
		login();
		click("BtnRanking");
		click("BtnHelp");
		click("BtnEvent");
		// The ranking URL carries course 1680, the escaped nickname, rank 1 and total 4.
		Assert.True(printed("OpenURL: " + Defines.RANKING_URL + "?course=1680&name=" + WWW.EscapeURL("たろう") + "&rank=1&total=4"));
		Assert.True(printed("OpenURL: " + Defines.HELP_URL));
		Assert.Contains(StringsRes.get("MSG_NO_EVENT"), StandInHost.Show());
	}

	[Fact]
	public void InviteCopiesTheTextAndSharesOnTwitterAndFacebook()
	{
		login();
		// The invite URL comes from the member's server record and is embedded in the invite
		// message.
		var url = (string)server.Accounts["member1"]["invite_url"];
		var message = StringsRes.format("MSG_INVITE_FOR_PC", url);
		click("BtnInvite");
		Assert.Contains(url, text("PC/Message"));
		click("BtnCopy");
		Assert.Equal(message, GUIUtility.systemCopyBuffer);
		click("group1/BtnOk");
		click("BtnTwitter");
		click("group2/BtnOk");
		Assert.True(printed("Tweet: " + message));
		Assert.Contains("つぶやきました。", StandInHost.Show());
		click("group1/BtnOk");
		click("BtnInvite");
		click("BtnFacebook");
		Assert.True(printed("FB.ShareLink: " + url));
		StandInHost.Run(1f);
		Assert.False(shown("InvitePopup"));
		Assert.False(raldano.Util.is_fadeout());
		// On Android, LineSDK.sendMessage prints an Intent whose text is URL-encoded, so
		// "invite?from=member1" appears as invite%3Ffrom%3Dmember1.
		StandInHost.Platform = RuntimePlatform.Android;
		LineSDK.sendMessage(message);
		Assert.Contains(output, l => l.StartsWith("Intent: line://msg/text/") && l.Contains("invite%3Ffrom%3Dmember1"));
	}

	[Fact]
	public void SearchListsWordsAndARowStartsItsPronunciationDrill()
	{
		login();
		click("BtnSearch");
		Assert.True(StandInHost.Type("Search/Input", "dog"));
		click("Search/BtnSearch");
		StandInHost.Run(0.5f);
		Assert.Equal("検索件数：10 件", text("Search/Count"));
		Assert.Equal(9, Object.FindObjectsOfType<SearchResultItemCtrl>().Length);
		Assert.Equal("a big dog", text("Item0/Eng"));
		Assert.Equal("新しい犬", text("Item4/Ja"));
		// Clicking a row downloads that word's image into rank folder 3. It then opens the
		// InstallWords board showing the English and Japanese on two lines, with Move and Rec
		// shown.
		click("Item4");
		StandInHost.Run(3f);
		Assert.True(File.Exists(file("3/w0106.png")));
		Assert.Equal("a new dog\n新しい犬", text("InstallWords/Board/Word"));
		Assert.True(shown("InstallWords/Board/Move"));
		Assert.True(shown("InstallWords/Board/Rec"));
	}

	[Theory]
	[InlineData("　d　")]
	[InlineData("zzz")]
	public void TooShortOrUnknownKeywordListsNothing(string keyword)
	{
		login();
		click("BtnSearch");
		Assert.True(StandInHost.Type("Search/Input", keyword));
		click("Search/BtnSearch");
		StandInHost.Run(0.5f);
		Assert.Empty(Object.FindObjectsOfType<SearchResultItemCtrl>());
		Assert.Equal(keyword == "zzz" ? "検索件数：0 件" : "", text("Search/Count"));
	}

	[Fact]
	public void PlayerMenuOpensAndCloses()
	{
		login();
		// The player menu offers both word and speech players.
		click("BtnPlayer");
		Assert.True(shown("PlayerMenu/BtnWordPlayer"));
		Assert.True(shown("PlayerMenu/BtnSpeechPlayer"));
		click("PlayerMenu/BtnClose");
		// After closing, the menu must be hidden and the fade finished.
		StandInHost.Run(1f);
		Assert.False(shown("PlayerMenu"));
		Assert.False(raldano.Util.is_fadeout());
	}
}
