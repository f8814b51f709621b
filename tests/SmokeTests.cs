using Xunit;

public class SmokeTests
{
	[Fact]
	public void LevelOneStarts()
	{
		Session session = Game.Start(2, "Language=EN");
		session.Run("wait 1\ntap 400 240\nwait 1");
		Assert.Contains("NORMAL", session.Shown());
	}
}
