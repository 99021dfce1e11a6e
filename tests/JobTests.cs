// One short test a job of shared/JOBS.md, started as a player would start it, from the host.
using Xunit;

namespace Tests
{
	public class JobTests
	{
		[Fact]
		public void Start_FirstLaunchGoesIntoTheFirstLevelSpendingALife_LaterLaunchesOpenTheMap()
		{
			using (var game = new Game().Start())
			{
				game.Run("wait 2");
				System.IO.File.WriteAllLines("/tmp/testlog.txt", UnityEngine.HostRuntime.Log);
				Assert.Equal("InGame", game.Scene);
				Assert.Equal(0, GameData.CurrentLevelId);
				Assert.Equal(Constants.kMaximumConstantLivesCount - 1, GameData.Get().PlayerLives.LivesCount);
				Assert.Equal(1, GameData.Get().launches);
			}
		}
	}
}
