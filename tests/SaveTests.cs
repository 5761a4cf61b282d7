using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	[Fact]
	public void CloudBackupRestoresTheListedKeys()
	{
		PlayerPrefs.SetInt("SilverAmount", 4200);
		PlayerPrefs.SetString("Squad1", "{\"SquadName\":\"Alpha\"}");
		PlayerPrefsCloud.SendToCloud();

		PlayerPrefs.DeleteAll();
		PlayerPrefsCloud.LoadFromCloud();
		Assert.Equal(4200, PlayerPrefs.GetInt("SilverAmount"));
		Assert.Equal("{\"SquadName\":\"Alpha\"}", PlayerPrefs.GetString("Squad1"));
		Assert.False(PlayerPrefs.HasKey("GoldAmount"));
	}
}
