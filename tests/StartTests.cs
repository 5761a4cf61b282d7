using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void LoadingScreenLoadsTheLevelItWasGiven()
	{
		LoadScreen.levelToLoad = "MetroUI";
		Play.Start("LoadingLand");
		Frames(2);
		Assert.Equal("MetroUI", Play.Run("scene"));
		Assert.Equal("GameCenterButton", Play.Run("tree"));
	}

	[Fact]
	public void TypedTapReachesTheButtonsClickHandler()
	{
		Play.Start("MetroUI");
		Apsalar.sentEvents.Clear();
		Assert.Null(Play.Run("tap GameCenterButton"));
		Assert.Equal("clk_game_center", Apsalar.sentEvents[0].name);
		Assert.StartsWith("error:", Play.Run("tap NoSuchButton"));
	}
}
