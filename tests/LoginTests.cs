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
		Assert.True(Directory.Exists(Path.Combine(dataPath, "patterns")));
		Assert.NotEmpty(Directory.GetFiles(Path.Combine(dataPath, "0")));
	}
}
