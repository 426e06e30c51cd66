using CodeStage.AntiCheat.ObscuredTypes;
using Xunit;

public class SaveDataTests : GameTest
{
	[Fact]
	public void InitDictionaryReadsTheSavedKeyValueLists()
	{
		ObscuredPrefs.SetString("haveFishDictionary", "fish=120,saury=3");
		ObscuredPrefs.SetString("characterHeartDictionary", "kurota=2,mike=5");
		ObscuredPrefs.SetInt("playerLevelInt", 4);

		Singleton.initDictionaryFunction();

		Assert.Equal(120L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Equal(3L, (long)Singleton.haveFishDictionary["saury"]);
		Assert.Equal(5, (int)Singleton.characterHeartDictionary["mike"]);
		Assert.Equal(4, (int)Singleton.playerLevelInt);
	}

	[Fact]
	public void InitDictionaryAddsTheCoinBalanceWhenNothingIsSaved()
	{
		Singleton.initDictionaryFunction();

		Assert.Equal(0L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Empty(Singleton.characterHeartDictionary);
	}
}
