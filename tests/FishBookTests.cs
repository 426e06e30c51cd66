/*
 * Drives the fish book through typed commands and checks what each tab lists, what the header and
 * info panel show, and what buying and selling save. Open reaches home, lets a test adjust
 * Singleton, writes the holdings, then presses the fish button and returns the UI_fish; Listed and
 * Badge read its hierarchy. Coins are the count under the "fish" key.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FishBookTests : GameTest
{
	// the home scene, then the fish book over what the player holds
	UI_fish Open(System.Action setup, params (string key, long n)[] held)
	{
		// The three second wait lets the launch reach home first; holdings are written after
		// setup, so a key set in both ends with the held count.
		player.Start();
		Run("wait 3");
		setup?.Invoke();
		foreach (var f in held) Singleton.haveFishDictionary[f.key] = f.n;
		Run("call IndexScene.fishButtonCallback", "wait 2");
		return Find<UI_fish>();
	}

	/// <summary>
	/// Child order is the order the tab lists its entries, so asserting this array also checks the
	/// sorting.
	/// </summary>
	static string[] Listed(UI_fish s) => s.contentsGameObject.transform.Cast<Transform>().Select(t => t.name).ToArray();
	static bool Badge(UI_fish s, string tab) => s.footerSetGameObject.transform.Find("tabButtonPanel/" + tab + "/Image/newImage").gameObject.activeSelf;

	[Fact]
	public void TheTabsShowTheHeldFishAndOpeningOneShowsItsStarsAndClearsItsNewMark()
	{
		var book = Open(() =>
		{
			Singleton.haveNewFishList.AddRange(new[] { "sardine", "tuna" });
			Singleton.haveMissionList.Add("kurota");
			Singleton.characterStoryDictionary["kurota"] = 1;
		}, ("fish", 100), ("sardine", 2), ("himono", 1), ("octopus", 1), ("turban_shell", 3), ("ribbon_box", 1), ("tuna", 1));

		// normal: coin, himono, then the normal fish; 3 of the 8 fish of those types
		Assert.Equal(new[] { "fish", "himono", "sardine" }, Listed(book));
		Assert.Equal("Fish", Text(book.headerSetGameObject, "Text"));
		// The normal tab shows 3 of its 8 fish; 3 / 8 is 37.5, shown as 37%.
		Assert.Equal("37%", Text(book.headerSetGameObject, "subText"));
		var sardine = book.contentsGameObject.transform.Find("sardine").gameObject;
		Assert.Equal("2", Text(sardine, "numText"));
		Assert.True(sardine.transform.Find("newImage").gameObject.activeSelf);
		Assert.True(Badge(book, "normal") && Badge(book, "big") && Badge(book, "mission"));
		// Other's turban_shell, octopus and ribbon_box are held, but none is in haveNewFishList,
		// so its badge is off.
		Assert.False(Badge(book, "other"));

		Run("call UI_fish.tabButtonCallback other");
		Assert.Equal(new[] { "turban_shell", "octopus", "ribbon_box" }, Listed(book));
		Assert.Equal("75%", Text(book.headerSetGameObject, "subText"));

		// kurota's mission of story 1 asks for 3 sardines and mike's trust: the fish is shown under kurota's mark
		Run("call UI_fish.tabButtonCallback mission");
		Assert.Equal(new[] { "sardine" }, Listed(book));
		var wanted = book.contentsGameObject.transform.Find("sardine");
		Assert.True(wanted.Find("maskImage").gameObject.activeSelf);
		Assert.Equal("kurota", wanted.Find("maskImage/Image").GetComponent<SVGImporter.SVGImage>().vectorGraphics.name);
		Assert.Equal("Missions", Text(book.headerSetGameObject, "Text"));
		// The mission tab shows no percentage, so subText is empty after the 75% of the other tab.
		Assert.Equal("", Text(book.headerSetGameObject, "subText"));

		Run("call UI_fish.tabButtonCallback normal", "click UI_fish/contentsGameObject/sardine");
		Assert.True(book.infoPanelGameObject.activeSelf);
		Assert.Equal("Sardine", Text(book.headerSetGameObject, "Text"));
		Assert.Equal("2", Mesh(book.infoPanelGameObject, "havePanel/numberTextMesh"));
		Assert.Equal(I2.Loc.ScriptLocalization.Get("fish/info/sardine"), Text(book.infoPanelGameObject, "infoPanel/infoText"));
		// rare 0 lights the first of six stars
		var stars = Enumerable.Range(0, 6).Select(i => book.headerSetGameObject.transform.Find("starPanel/star_" + i).GetComponent<SVGImporter.SVGImage>().vectorGraphics.name);
		Assert.Equal(new[] { "star_on", "star_off", "star_off", "star_off", "star_off", "star_off" }, stars);
		Assert.True(book.infoPanelGameObject.transform.Find("buySellPanel").gameObject.activeSelf);
		// Opening the entry took sardine out of haveNewFishList and saved the rest, so only tuna
		// is left in the list and in its pref.
		Assert.Equal(new[] { "tuna" }, Singleton.haveNewFishList);
		Assert.Equal("tuna", ObscuredPrefs.GetString("haveNewFishList"));

		Run("call UI_fish.prevButtonCallback");
		Assert.False(book.infoPanelGameObject.activeSelf);
		// Closing the panel leaves the normal badge off, since the sardine just opened was its
		// only new entry.
		Assert.False(Badge(book, "normal"));
		NoExceptions();
	}

	[Fact]
	public void BuyingCostsPriceTimesCountAndSellingPaysAQuarterAndBothAreSaved()
	{
		var book = Open(null, ("fish", 100), ("sardine", 2));

		Run("click UI_fish/contentsGameObject/sardine", "call UI_fish.shopModeCallback buy",
			"call UI_fish.buyPlusButtonCallback", "call UI_fish.buyPlusButtonCallback");
		// The counter starts at 1 and each plus adds one, so two presses give 3, and 3 × 10 = 30.
		Assert.Equal("3", Mesh(book.infoPanelGameObject, "buySellPanel/infoPanel/numberTextMesh"));
		Assert.Equal("30", Mesh(book.infoPanelGameObject, "buySellPanel/infoPanel/priceTextMesh"));
		Run("call UI_fish.buyButtonCallback");
		// 2 held + 3 bought = 5 and 100 - 30 = 70 coins; the panel closes and the list cell shows
		// the new count.
		Assert.Equal(5L, (long)Singleton.haveFishDictionary["sardine"]);
		Assert.Equal(70L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.False(book.infoPanelGameObject.activeSelf);
		Assert.Equal("5", Text(book.contentsGameObject, "sardine/numText"));

		// 3 sardines at 10 pay floor(30 / 4) = 7
		Run("click UI_fish/contentsGameObject/sardine", "call UI_fish.shopModeCallback sell",
			"call UI_fish.buyPlusButtonCallback", "call UI_fish.buyPlusButtonCallback");
		// Sell mode counts from 1 again, so two presses give 3 sardines and floor(30 / 4) = 7.
		Assert.Equal("7", Mesh(book.infoPanelGameObject, "buySellPanel/infoPanel/priceTextMesh"));
		Run("call UI_fish.buyButtonCallback");
		Assert.Equal(2L, (long)Singleton.haveFishDictionary["sardine"]);
		Assert.Equal(77L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Equal("fish=77,sardine=2", ObscuredPrefs.GetString("haveFishDictionary"));
		NoExceptions();
	}

	[Fact]
	public void TradesBeyondTheCoinsOrTheFishHeldAreRefusedAndHimonoIsNotForSale()
	{
		var book = Open(null, ("fish", 15), ("sardine", 1), ("himono", 2));

		// A count of 2 costs 20, more than the 15 coins, so nothing changes and the panel stays
		// open; selling 2 against 1 held is refused the same way.
		Run("click UI_fish/contentsGameObject/sardine", "call UI_fish.shopModeCallback buy", "call UI_fish.buyPlusButtonCallback", "call UI_fish.buyButtonCallback");
		Assert.Equal(15L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Equal(1L, (long)Singleton.haveFishDictionary["sardine"]);
		Assert.True(book.infoPanelGameObject.activeSelf);

		Run("call UI_fish.shopModeCallback sell", "call UI_fish.buyPlusButtonCallback", "call UI_fish.buyButtonCallback");
		Assert.Equal(1L, (long)Singleton.haveFishDictionary["sardine"]);

		// the count does not go below 1, and all that is held can be sold
		Run("call UI_fish.buyNegativeButtonCallback", "call UI_fish.buyNegativeButtonCallback", "call UI_fish.buyButtonCallback");
		// From 2 the two minus presses stop at 1, and one sardine pays floor(10 / 4) = 2, so 15 +
		// 2 = 17 and the key stays at 0.
		Assert.Equal(0L, (long)Singleton.haveFishDictionary["sardine"]);
		Assert.Equal(17L, (long)Singleton.haveFishDictionary["fish"]);

		Run("click UI_fish/contentsGameObject/himono");
		// Himono's panel swaps the buy and sell panel for notForSellPanel.
		Assert.True(book.infoPanelGameObject.transform.Find("notForSellPanel").gameObject.activeSelf);
		Assert.False(book.infoPanelGameObject.transform.Find("buySellPanel").gameObject.activeSelf);
		NoExceptions();
	}
}
