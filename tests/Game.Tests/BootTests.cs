using System.IO;
using Xunit;

public class BootTests
{
	[Fact]
	public void NewPlayerGetsAnAccountAndASaveThatTheNextStartRestores()
	{
		string dir = GameRun.NewPlayer();

		GameRun.Start("frames 5\ntap buttonTap\nframes 60");
		string login = GameManager.instance.profile.gamespyLogin;
		Assert.Equal(GameManager.State.COMBAT, GameManager.instance.currentState);
		Assert.Contains("\"Nick\":\"" + login + "\"", File.ReadAllText(Path.Combine(dir, "gamespy.dat")));
		Assert.True(File.Exists(GameManager.SaveFilePath + ".bin"));
		int soft = GameManager.instance.profile.money.ToMoney().soft;

		GameRun.Start("frames 60");
		Assert.Equal(GameManager.State.COMBAT, GameManager.instance.currentState);
		Assert.True(GameSpyObject.IsLoggedIn());
		Assert.Equal(login, GameManager.instance.profile.gamespyLogin);
		Assert.Equal(soft, GameManager.instance.profile.money.ToMoney().soft);
	}
}
