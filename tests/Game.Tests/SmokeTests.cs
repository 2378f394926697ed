using Xunit;

namespace Game.Tests
{
	public class SmokeTests
	{
		[Fact]
		public void GameStarts()
		{
			using (Play play = new Play())
			{
				Assert.Contains("130 / 130", play.Show("Canvas/HealthBar"));
				play.NoErrors();
			}
		}
	}
}
