/*
 * Drives the game through its text commands. One test starts the menu scene and checks what taps
 * report; the other feeds a whole session to Main through Console input and reads the silver it
 * saved.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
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

	[Fact]
	public void WhatOneRunSavesTheNextRunFinds()
	{
		TextWriter output = Console.Out;
		Console.SetIn(new StringReader("tap HeaderBar/LabelButton4\nframes 45\ntap Slider/MarketPanel/Guns\nframes 45\n" +
			"tap Slider/Guns/GunsPanel0/Purchasable/PurchasableButton\ntap MessageBox/OKButton\nquit\n"));
		// Console output is discarded during the run and restored in finally even if Main throws.
		Console.SetOut(TextWriter.Null);
		try
		{
			Assert.Equal(0, Play.Main(new string[0]));
		}
		finally
		{
			Console.SetOut(output);
		}
		PlayerPrefs.Reload();
		Assert.Equal(1000, PlayerPrefs.GetInt("SilverAmount"));
	}
}
