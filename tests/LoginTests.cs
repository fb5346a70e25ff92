using System.IO;
using UnityEngine;
using Xunit;

public class LoginTests : GameTest
{
	[Fact]
	public void AppStartsOnTheLoginScreen()
	{
		var screen = StandInHost.Show();
		foreach (var name in new[] { "InputID", "InputPass", "BtnLogin", "BtnRegister", "BtnFindPass", "BtnQuit" })
			Assert.Contains(name, screen);
	}

	[Fact]
	public void MemberLogsInDownloadsBasicContentAndSeesTheTopMenu()
	{
		login();
		Assert.True(shown("TopMenu"));
		Assert.True(shown("BottomMenu"));
		Assert.Equal(12, UserData.instance.level);
		// Login downloads the pattern files and folder "0" into the data folder.
		Assert.NotEmpty(Directory.GetFiles(Path.Combine(dataPath, "patterns")));
		Assert.NotEmpty(Directory.GetFiles(Path.Combine(dataPath, "0")));
	}

	/// <summary>
	/// A wrong password and an unknown id get the same message.
	/// </summary>
	[Theory]
	[InlineData("member1", "wrong", "NET_ERR_NOREGISTER")]
	[InlineData("nobody", "pass1234", "NET_ERR_NOREGISTER")]
	[InlineData("expired1", "pass3456", "NET_ERR_EXPIRY_DATE")]
	[InlineData("", "pass1234", "ERR_EMPTY_ID")]
	[InlineData("member1", "", "ERR_EMPTY_PASS")]
	public void RefusedLoginShowsItsMessageAndStaysOnTheLoginScreen(string id, string pass, string message)
	{
		login(id, pass);
		// Only the message's first line is matched against the screen dump.
		Assert.Contains(StringsRes.get(message).Split('\n')[0], StandInHost.Show());
		Assert.True(shown("Login/Form/BtnLogin"));
		Assert.False(shown("TopMenu"));
	}

	[Fact]
	public void FullWidthPasswordAndReturnKeyLogIn()
	{
		Assert.True(StandInHost.Type("InputID", "member1"));
		StandInHost.Key(KeyCode.Return);
		// The full-width password logs in and is saved in half-width form.
		Assert.True(StandInHost.Type("InputPass", "ｐａｓｓ１２３４"));
		StandInHost.Key(KeyCode.Return);
		StandInHost.Run(5f);
		Assert.True(shown("TopMenu"));
		Assert.Equal("pass1234", Settings.instance.saved_pass);
	}

	[Fact]
	public void RegisterAndFindPasswordOpenTheirPagesAndQuitAsksFirst()
	{
		click("BtnRegister");
		click("BtnFindPass");
		Assert.True(printed("OpenURL: " + Defines.REGISTER_URL));
		Assert.True(printed("OpenURL: " + Defines.FIND_PASS_URL));
		Assert.StartsWith("https://", Defines.REGISTER_URL);
		click("BtnQuit");
		// Quit asks first: nothing is requested until OK on the two-button popup.
		Assert.False(StandInHost.QuitRequested);
		click("group2/BtnOk");
		Assert.True(StandInHost.QuitRequested);
		// By then the settings have been written to settings.json.
		Assert.True(File.Exists(Path.Combine(dataPath, "settings.json")));
	}
}
