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
		Assert.Equal("MainPanel", Play.Run("field Slider MetroUISlider currPanelName"));
	}

	[Fact]
	public void TypedTapReachesVisibleButtonsOnly()
	{
		Play.Start("MetroUI");
		Assert.Null(Play.Run("tap HeaderBar/LabelButton2"));
		Play.Run("frames 45");
		Assert.Equal("SquadPanel", Play.Run("field Slider MetroUISlider currPanelName"));
		Assert.Equal("error: MessageBox/OKButton is hidden", Play.Run("tap MessageBox/OKButton"));
		Assert.StartsWith("error: no object", Play.Run("tap NoSuchButton"));
	}
}
