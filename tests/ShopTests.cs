/*
 * Drives the shop screen from the home scene and checks what each action changes: the listings per
 * tab and level, the balance, the prefs strings that encode owned goods and their placements, the
 * failure feedback, and the bait and item timers, including across a relaunch. ShopGameTest sets
 * up a returning player with a given balance and level, and ShopTests opens the shop and issues
 * tab, click and button commands through Run. Prices and remaining times are checked through both
 * the in-memory singleton and the saved prefs.
 */
using System;
using System.Globalization;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A player back on a later day (no bonus, no tutorial), at the home scene with that many fish.
public abstract class ShopGameTest : GameTest
{
	/// <summary>
	/// The balance is saved as a "fish=&lt;n&gt;" string; the extra prefs callback runs afterwards,
	/// so it can add or override any pref.
	/// </summary>
	protected void Home(long fish, int level = 0, Action prefs = null) => LaterLaunch(() =>
	{
		ObscuredPrefs.SetString("haveFishDictionary", "fish=" + fish);
		ObscuredPrefs.SetInt("playerLevelInt", level);
		prefs?.Invoke();
	});

	/// <summary>
	/// Child names in hierarchy order, which is the order the shop lists them.
	/// </summary>
	protected static string[] Names(GameObject go) => go.transform.Cast<Transform>().Select(t => t.name).ToArray();
	/// <summary>
	/// True when the engine log recorded that clip being played.
	/// </summary>
	protected static bool Played(string clip) => EngineHost.Log.Contains("[audio] play " + clip);
}

public class ShopTests : ShopGameTest
{
	UI_shop Shop => Find<UI_shop>();
	GameObject Info => Shop.infoPanelGameObject;

	void OpenShop(string tab)
	{
		// Goes from home to the shop, waits for it to load, then selects the tab.
		Run("call IndexScene.shopButtonCallback", "wait 2", "call UI_shop.tabButtonCallback " + tab);
	}

	[Fact]
	public void TheShopListsByLevelAndBuysAndSellsGoodsForFish()
	{
		Home(1000);
		Run("call IndexScene.shopButtonCallback", "wait 2");
		Assert.True(InScene("UI_shop"));
		// The shop opens on the bait list, normal and other at level 0.
		Assert.Equal(new[] { "normal", "other" }, Names(Shop.contentsGameObject));
		Assert.Equal("1000", Mesh(Shop.moneySet.gameObject, "numberTextMesh"));

		Run("call UI_shop.tabButtonCallback goods");
		Assert.Equal(new[] { "add_ground", "maruta", "isu", "hanmokku" }, Names(Shop.contentsGameObject));
		Run("call UI_shop.tabButtonCallback object");
		Assert.Equal(new[] { "takibi", "koinobori" }, Names(Shop.contentsGameObject));

		Run("call UI_shop.tabButtonCallback goods", "click UI_shop/contentsGameObject/maruta");
		Assert.True(Info.activeSelf);
		Assert.Equal("Log bench", Text(Shop.headerSetGameObject, "Text"));
		Assert.Equal("1/3", Mesh(Info, "havePanel/numberTextMesh"));
		// One press of plus makes two units, priced 200 in all.
		Run("call UI_shop.buyPlusButtonCallback");
		Assert.Equal("200", Mesh(Info, "buySellPanel/infoPanel/priceTextMesh"));
		Run("call UI_shop.buyButtonCallback", "wait 0.5");

		Assert.False(Info.activeSelf);
		// 1000 - 200 = 800.
		Assert.Equal(800L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Equal("fish=800", ObscuredPrefs.GetString("haveFishDictionary"));
		// Entries are joined by "&" and a goods' units by "+"; each of the two new units is added
		// as an empty, unplaced entry after the placed one.
		Assert.Equal("maruta=0,0:3,7:90++&takibi=0,0:7,4:90", ObscuredPrefs.GetString("goodsPositionDictionary"));
		Assert.Equal("800", Mesh(Shop.moneySet.gameObject, "numberTextMesh"));

		// selling pays a quarter, rounded down, and drops the first units
		Run("click UI_shop/contentsGameObject/maruta", "call UI_shop.shopModeCallback sell");
		// Selling one pays 25.
		Assert.Equal("25", Mesh(Info, "buySellPanel/infoPanel/priceTextMesh"));
		Run("call UI_shop.buyButtonCallback", "wait 0.5");
		Assert.Equal(825L, (long)Singleton.haveFishDictionary["fish"]);
		// The sale drops the first unit, the placed one, leaving the two unplaced ones.
		Assert.Equal("maruta=+&takibi=0,0:7,4:90", ObscuredPrefs.GetString("goodsPositionDictionary"));

		// a third kind of goods earns the first get_goods achievement
		Run("click UI_shop/contentsGameObject/isu", "call UI_shop.buyButtonCallback", "wait 0.5");
		Assert.Equal(0, ObscuredPrefs.GetInt("get_goods=0"));
		Run("click UI_shop/contentsGameObject/hanmokku", "call UI_shop.buyButtonCallback", "wait 0.5");
		Assert.Equal(1, ObscuredPrefs.GetInt("get_goods=0"));
		Assert.Equal("maruta=1,takibi=1,isu=1,hanmokku=1", ObscuredPrefs.GetString("haveShopGoodsDictionary"));
		// The two purchases took 825 down to 375, so isu and hanmokku cost 450 together.
		Assert.Equal(375L, (long)Singleton.haveFishDictionary["fish"]);

		// the balance's purchase button opens the purchase scene over the shop
		Run("call Money.purchaseButtonCallback", "wait 0.5");
		// The purchase scene loads on top, and the shop stays loaded under it.
		Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("UI_purchase").isLoaded);
		Assert.NotNull(Shop);
		NoExceptions();
	}

	[Fact]
	public void TooFewFishOrMoreThanOwnedOnlyShakes()
	{
		// 150 fish cannot pay the 200 that two logs cost.
		Home(150);
		OpenShop("goods");
		Run("click UI_shop/contentsGameObject/maruta", "call UI_shop.buyPlusButtonCallback", "call UI_shop.buyButtonCallback");
		// A failed buy plays the bad sound, pulses the balance and turns the price red, leaving
		// the have panel unscaled.
		Assert.True(Played("bad"));
		Assert.True(Shop.moneySet.transform.localScale.x > 1);
		Assert.Equal(1f, Info.transform.Find("havePanel").localScale.x);
		Assert.Equal(new Color(1, 0, 0), Info.transform.Find("buySellPanel/infoPanel/priceTextMesh").GetComponent<TextMeshProUGUI>().color);

		// selling two of the one owned
		Run("wait 1", "call UI_shop.shopModeCallback sell", "call UI_shop.buyPlusButtonCallback", "call UI_shop.buyButtonCallback");
		Assert.True(Info.transform.Find("havePanel").localScale.x > 1);
		Assert.Equal(1f, Shop.moneySet.transform.localScale.x);
		// After the wait the pulses are over, the info panel stays open, and the balance and goods
		// are unchanged.
		Run("wait 1");

		Assert.True(Info.activeSelf);
		Assert.Equal(Vector3.one, Info.transform.Find("buySellPanel").localScale);
		Assert.Equal(150L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Equal("maruta=0,0:3,7:90&takibi=0,0:7,4:90", ObscuredPrefs.GetString("goodsPositionDictionary"));
		NoExceptions();
	}

	[Fact]
	public void ANewBaitNeedsTheWindowAndItemsAddTheirTime()
	{
		Home(2000, 2);
		OpenShop("bait");
		// The default bait is replaced by "other" directly, with no confirmation window.
		Run("click UI_shop/contentsGameObject/other", "call UI_shop.buyButtonCallback");
		Assert.False(Shop.buyWindowGameObject.activeSelf);
		Assert.Equal("other", (string)Singleton.selectBaitKeyString);

		// another bait replaces the current one only through the window
		Run("wait 0.5", "click UI_shop/contentsGameObject/big", "call UI_shop.buyButtonCallback");
		Assert.True(Shop.buyWindowGameObject.activeSelf);
		Assert.Equal("other", (string)Singleton.selectBaitKeyString);
		Run("call UI_shop.windowOkButton", "wait 0.5");
		Assert.False(Shop.buyWindowGameObject.activeSelf);
		Assert.StartsWith("big=1800", ObscuredPrefs.GetString("selectBait"));

		// more of the same bait adds its time
		Run("click UI_shop/contentsGameObject/big", "call UI_shop.buyPlusButtonCallback", "call UI_shop.buyButtonCallback", "wait 0.5");
		Assert.InRange((long)Singleton.selectBaitTimeLong, 5390L, 5400L);

		OpenShop("item");
		Assert.Equal(new[] { "reel", "drink", "ice" }, Names(Shop.contentsGameObject));
		Run("click UI_shop/contentsGameObject/reel", "call UI_shop.buyPlusButtonCallback", "call UI_shop.buyButtonCallback", "wait 0.5");
		// Spent: 50 for other, 200 for one big, 400 for two more big, 600 for two reels.
		Assert.Equal(2000L - 50 - 200 - 400 - 600, (long)Singleton.haveFishDictionary["fish"]);
		// Two reels add 2 × 3600 = 7200 seconds.
		Assert.InRange((long)Singleton.haveShopItemDictionary["reel"], 7190L, 7200L);
		Assert.Contains("reel=7", ObscuredPrefs.GetString("haveShopItemDictionary"));
		NoExceptions();
	}

	[Fact]
	public void TheBaitTimerCountsDownEachSecond()
	{
		Home(0, 0, () => ObscuredPrefs.SetString("selectBait", "other=90"));
		OpenShop("bait");
		var other = Shop.contentsGameObject.transform.Find("other").gameObject;
		// The timer shows hours and minutes, so 90 seconds reads as 00:01.
		Assert.Equal("00:01", Text(other, "useText"));
		Assert.True(other.transform.Find("checkImage").gameObject.activeSelf);

		Run("wait 95");
		// Once the 90 seconds run out the selection falls back to normal, whose time reads as
		// unlimited.
		Assert.Equal("normal", (string)Singleton.selectBaitKeyString);
		Assert.False(other.transform.Find("checkImage").gameObject.activeSelf);
		Assert.Equal("Unlimited", Text(Shop.contentsGameObject.transform.Find("normal").gameObject, "useText"));
		NoExceptions();
	}

	[Fact]
	public void SellingOneOfTwoUnplacedUnitsKeepsTheOther()
	{
		// Two unplaced units of maruta, encoded as two empty entries.
		Home(0, 0, () => ObscuredPrefs.SetString("goodsPositionDictionary", "maruta=+&takibi=0,0:7,4:90"));
		OpenShop("goods");
		Run("click UI_shop/contentsGameObject/maruta", "call UI_shop.shopModeCallback sell", "call UI_shop.buyButtonCallback", "wait 0.5");

		// Selling one leaves a single empty entry and pays 25.
		Assert.Equal("", Singleton.goodsPositionDictionary["maruta"].GetDecrypted());
		Assert.Equal("maruta=&takibi=0,0:7,4:90", ObscuredPrefs.GetString("goodsPositionDictionary"));
		Assert.Equal(25L, (long)Singleton.haveFishDictionary["fish"]);
	}

	[Fact]
	public void AnItemOrBaitBoughtAnHourAfterThePauseKeepsItsTimeAfterARestart()
	{
		// the app last went to the background an hour ago
		Action anHourAgo = () => ObscuredPrefs.SetString("itemStartTime", DateTime.Now.AddHours(-1).ToString(CultureInfo.InvariantCulture));
		Home(1000, 0, anHourAgo);
		OpenShop("item");
		Run("click UI_shop/contentsGameObject/ice", "call UI_shop.buyButtonCallback", "wait 0.5");
		Relaunch();
		Run("wait 1");
		// The ice keeps its full 28800 seconds; the hour since the pause is not taken from a
		// purchase made after it.
		Assert.InRange((long)Singleton.haveShopItemDictionary["ice"], 28780L, 28800L);

		// Same pause stamp again, this time for a bait, which keeps its full 1800 seconds after
		// the restart.
		Relaunch(anHourAgo);
		Run("wait 3");
		OpenShop("bait");
		Run("click UI_shop/contentsGameObject/other", "call UI_shop.buyButtonCallback", "wait 0.5");
		Relaunch();
		Run("wait 1");
		Assert.Equal("other", (string)Singleton.selectBaitKeyString);
		Assert.InRange((long)Singleton.selectBaitTimeLong, 1780L, 1800L);
	}
}
