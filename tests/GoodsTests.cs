/*
 * Exercises the goods scene, where plots are bought and placed goods are picked up, moved, turned
 * and removed, starting from ShopGameTest's Home launch. The layout lives in the
 * goodsPositionDictionary pref as kind=entries joined by "&", each entry land:cell:angle and
 * entries joined by "+"; an empty entry is an owned unit that is not placed, and its scene object
 * is named kind=index. Tests press, move and release at screen points of grid cells and goods,
 * then compare that pref, the counters and the active scene.
 */
using System;
using System.Globalization;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GoodsTests : ShopGameTest
{
	GoodsScene Scene => Find<GoodsScene>();
	Transform Grid => Scene.goodsPanelGameObject.transform.Find("grid");
	Transform Goods => Scene.goodsPanelGameObject.transform.Find("goods");
	/// <summary>
	/// Screen point of a grid cell, so "move " + Cell(...) drags to it.
	/// </summary>
	string Cell(string name) => Point(Grid.Find(name).gameObject);
	string Placed => ObscuredPrefs.GetString("goodsPositionDictionary");

	// a second log bench, not placed yet, chosen in the shop's picker and floating in the goods scene
	void PickTheSecondBench()
	{
		// Opens the shop from the goods scene and chooses maruta, whose second, unplaced unit then
		// floats in the goods scene; each wait covers a scene change.
		Run("call GoodsScene.menuButtonCallback", "wait 2", "call UI_shop.tabButtonCallback goods", "click UI_shop/contentsGameObject/maruta", "wait 2");
	}

	[Fact]
	public void BuyingAPlotTakesItsPriceAndOffersTheNextRing()
	{
		Home(700);
		Run("call IndexScene.shopButtonCallback", "wait 2", "call UI_shop.tabButtonCallback goods", "click UI_shop/contentsGameObject/add_ground", "wait 1");
		Assert.True(InScene("GoodsScene"));
		Assert.Equal("700", Mesh(Scene.moneySetPanelGameObject, "numberTextMesh"));
		// Only 0,0 is owned, and the grid offers its neighbours 1,0, -1,0 and 0,1.
		Assert.Equal(new[] { "0,0", "1,0", "-1,0", "0,1" }, Names(Grid.gameObject));

		Run("tap " + Point(Grid.Find("1,0").gameObject), "wait 0.5");
		Assert.True(Scene.cursorImageGameObject.activeSelf);
		Assert.Equal("300", Mesh(Scene.buyLandButtonGameObject, "priceTextMesh"));
		Run("call GoodsScene.buyLandButtonCallback", "wait 0.5");

		Assert.Equal(new[] { "0,0", "1,0" }, Singleton.haveLandList);
		Assert.Equal("0,0+1,0", ObscuredPrefs.GetString("haveLandList"));
		// 700 - 300 leaves 400 coins under the saved "fish" key; owned plots are saved joined by
		// "+".
		Assert.Equal("fish=400", ObscuredPrefs.GetString("haveFishDictionary"));
		// The grid now offers the unowned neighbours of both plots, adding 2,0 and 1,1, and right
		// after the purchase the buy button is not interactable.
		Assert.Equal(new[] { "-1,0", "0,1", "0,0", "1,0", "2,0", "1,1" }, Names(Grid.gameObject));
		Assert.False(Scene.buyLandButtonGameObject.GetComponent<Button>().interactable);

		// the third plot costs 600
		Run("tap " + Point(Grid.Find("2,0").gameObject), "wait 0.5");
		Assert.Equal("600", Mesh(Scene.buyLandButtonGameObject, "priceTextMesh"));
		Run("call GoodsScene.buyLandButtonCallback", "wait 0.5");
		// 600 exceeds the 400 held, so Played reports the bad sound and neither the plots nor the
		// coins change.
		Assert.True(Played("bad"));
		Assert.Equal(2, Singleton.haveLandList.Count);
		Assert.Equal(400L, (long)Singleton.haveFishDictionary["fish"]);
		NoExceptions();
	}

	[Fact]
	public void AnOwnedUnitChosenInThePickerIsPlacedWhereItIsDropped()
	{
		// One bench placed, one owned but unplaced, and one fire.
		Home(0, 0, () => ObscuredPrefs.SetString("goodsPositionDictionary", "maruta=0,0:3,7:90+&takibi=0,0:7,4:90"));
		Run("call IndexScene.goodsButtonCallback", "wait 2", "call GoodsScene.menuButtonCallback", "wait 2");
		var shop = Find<UI_shop>();
		Assert.False(shop.footerSetGameObject.transform.Find("tabButtonPanel/bait").gameObject.activeSelf);
		Run("call UI_shop.tabButtonCallback goods");
		Assert.Equal(new[] { "add_ground", "maruta" }, Names(shop.contentsGameObject));
		// 1/2 reads one of the two benches placed.
		Assert.Equal("1/2", Text(shop.contentsGameObject, "maruta/haveNumText"));

		Run("click UI_shop/contentsGameObject/maruta", "wait 2");
		Assert.True(InScene("GoodsScene"));
		// goodsListString names the unit to place, and the goods counter already counts it, 2 of a
		// cap of 10.
		Assert.Equal("maruta=1", Singleton.goodsListString);
		Assert.Equal("2/10", Mesh(Scene.havePanelGameObject, "numberTextMesh"));
		Assert.True(Scene.subMenuButtonSetGameObject.activeSelf);
		var bench = Goods.Find("maruta=1");
		Assert.True(bench.localPosition.y > 3);

		// The sub menu is closed before the drag; press, move and release drop the bench on cell
		// 1,2 of plot 0,0.
		Run("call GoodsScene.closeSubMenuButtonCallback", "press " + Point(bench.gameObject), "move " + Cell("0,0:1,2"), "release", "wait 0.5");
		// The empty entry takes the drop cell at angle 0, and the bench comes down to height 0.5.
		Assert.Equal("maruta=0,0:3,7:90+0,0:1,2:0&takibi=0,0:7,4:90", Placed);
		Assert.Equal(0.5f, bench.localPosition.y);
		NoExceptions();
	}

	[Fact]
	public void AnOverlapOrACellOffTheLandTurnsTheUnitBackToTheInventory()
	{
		Home(0, 0, () => ObscuredPrefs.SetString("goodsPositionDictionary", "maruta=0,0:3,7:90+&takibi=0,0:7,4:90"));
		Run("call IndexScene.goodsButtonCallback", "wait 2");
		foreach (var cell in new[] { "0,0:7,4", "0,0:0,2" })
		{
			// Each pass picks a new second bench, because release destroyed the one before.
			PickTheSecondBench();
			var bench = Goods.Find("maruta=1");
			Run("call GoodsScene.closeSubMenuButtonCallback", "press " + Point(bench.gameObject), "move " + Cell(cell));
			// While over a cell it cannot take, the bench is drawn with alpha below 1.
			Assert.True(bench.GetComponent<MeshRenderer>().material.color.a < 1);
			Run("release", "wait 0.5");

			// Unity's == null is true for a destroyed object, so the bench is gone while the
			// layout and the 1/10 counter are as before.
			Assert.True(bench == null);
			Assert.Equal("maruta=0,0:3,7:90+&takibi=0,0:7,4:90", Placed);
			Assert.Equal("1/10", Mesh(Scene.havePanelGameObject, "numberTextMesh"));
		}
		NoExceptions();
	}

	[Fact]
	public void PlacedGoodsArePickedUpTurnedMovedRemovedAndReset()
	{
		Home(0);
		Run("call IndexScene.goodsButtonCallback", "wait 2");
		// maruta counts toward the cap of 10 goods and takibi toward the cap of 30 objects.
		Assert.Equal("1/10", Mesh(Scene.havePanelGameObject, "numberTextMesh"));
		Assert.Equal("1/30", Mesh(Scene.havePanelGameObject, "numberObjectTextMesh"));

		Run("tap " + Point(Goods.Find("maruta=0").gameObject), "wait 1");
		Assert.True(Scene.subMenuButtonSetGameObject.activeSelf);
		// A picked-up bench has its entry blanked in the saved layout while it is held.
		Assert.Equal("maruta=&takibi=0,0:7,4:90", Placed);
		Run("call GoodsScene.rotateButtonCallback");
		var bench = Goods.Find("maruta=0");
		// One rotate press turns it from 90 to 180 degrees, the angle the drop saves.
		Assert.Equal(180, Mathf.RoundToInt(bench.localEulerAngles.y));
		Run("call GoodsScene.closeSubMenuButtonCallback", "press " + Point(bench.gameObject), "move " + Cell("0,0:2,5"), "release", "wait 0.5");
		Assert.Equal("maruta=0,0:2,5:180&takibi=0,0:7,4:90", Placed);

		// a finger that shifts by a pixel still taps
		var fire = Camera.main.WorldToScreenPoint(Goods.Find("takibi=0").position);
		// A one pixel move between press and release still counts as a tap, so the fire is
		// selected and delete removes it.
		Run("press " + Point(Goods.Find("takibi=0").gameObject), FormattableString.Invariant($"move {fire.x + 1} {fire.y}"), "release", "wait 1", "call GoodsScene.deleteButtonCallback");
		Assert.False(Scene.subMenuButtonSetGameObject.activeSelf);
		Assert.Equal("0/30", Mesh(Scene.havePanelGameObject, "numberObjectTextMesh"));
		Assert.Equal("maruta=0,0:2,5:180&takibi=", Placed);

		Run("call GoodsScene.resetButtonCallback");
		// Reset empties maruta's entry and the goods counter falls to 0/10.
		Assert.Equal("", Singleton.goodsPositionDictionary["maruta"].GetDecrypted());
		Assert.Equal("0/10", Mesh(Scene.havePanelGameObject, "numberTextMesh"));

		Run("call GoodsScene.cameraRotateButtonCallback");
		Assert.Equal(270, Mathf.RoundToInt(Scene.cameraAxisGameObject.transform.localEulerAngles.y));
		Run("call GoodsScene.prevButtonCallback", "wait 2");
		Assert.True(InScene("IndexScene"));
		// Leaving returns home and clears shopModeString.
		Assert.Equal("", Singleton.shopModeString);
		NoExceptions();
	}

	[Fact]
	public void TheMenuIsRefusedOnlyWhenBothCapsAreReached()
	{
		// 10 goods and 30 objects placed
		var benches = Enumerable.Range(0, 10).Select(i => "0,0:" + (i % 7 + 1) + "," + i / 7 + ":0");
		// i % 8 and i / 8 + 2 fill rows 2 to 5 with thirty distinct cells, e.g. i = 29 gives
		// 0,0:5,5:0.
		var fires = Enumerable.Range(0, 30).Select(i => "0,0:" + i % 8 + "," + (i / 8 + 2) + ":0");
		Home(0, 0, () => ObscuredPrefs.SetString("goodsPositionDictionary", "maruta=" + string.Join("+", benches) + "&takibi=" + string.Join("+", fires)));
		Run("call IndexScene.goodsButtonCallback", "wait 2", "call GoodsScene.menuButtonCallback", "wait 2");
		Assert.True(InScene("GoodsScene"));
		// With both caps reached the menu is refused with the bad sound and the scene stays.
		Assert.True(Played("bad"));

		Run("tap " + Point(Goods.Find("takibi=29").gameObject), "wait 1", "call GoodsScene.deleteButtonCallback");
		Assert.Equal("29/30", Mesh(Scene.havePanelGameObject, "numberObjectTextMesh"));
		Run("call GoodsScene.menuButtonCallback", "wait 2");
		Assert.True(InScene("UI_shop"));
		var shop = Find<UI_shop>();
		var tabs = shop.footerSetGameObject.transform.Find("tabButtonPanel");
		// The goods cap is still reached, so its tab stays hidden, while the freed object slot
		// shows the object tab.
		Assert.False(tabs.Find("goods").gameObject.activeSelf);
		Assert.True(tabs.Find("object").gameObject.activeSelf);
		Assert.Equal("1/30", Text(shop.contentsGameObject, "takibi/haveNumText"));
		NoExceptions();
	}

	[Fact]
	public void TheViewTurnedTwiceStillPansAndScrollsAtTheEdge()
	{
		Home(0);
		Run("call IndexScene.goodsButtonCallback", "wait 2", "call GoodsScene.cameraRotateButtonCallback", "call GoodsScene.cameraRotateButtonCallback");
		var axis = Scene.cameraAxisGameObject.transform;
		var before = axis.localPosition;
		Run("press 375 1000", "move 375 1050", "move 375 1100", "release");
		// A 100 pixel drag in y moves the camera axis 7.5 units in z, compared to three decimal
		// places.
		Assert.Equal(before.z + 7.5f, axis.localPosition.z, 3);

		// dragging a picked-up bench at the left edge moves the view along
		Run("tap " + Point(Goods.Find("maruta=0").gameObject), "wait 1", "call GoodsScene.closeSubMenuButtonCallback");
		var bench = Goods.Find("maruta=0").gameObject;
		// Screen point of the first grid cell within the left fifth of the screen and the middle
		// 60% of its height.
		var edge = Grid.Cast<Transform>().Select(c => Camera.main.WorldToScreenPoint(c.position)).Where(p => p.x > 0 && p.x < 0.2f * Screen.width && p.y > 0.2f * Screen.height && p.y < 0.8f * Screen.height).First();
		Run("press " + Point(bench));
		var x = axis.localPosition.x;
		Run("move " + edge.x + " " + edge.y, "wait 0.5");
		// Holding the bench there for half a second scrolls the axis more than 0.5 along x.
		Assert.True(axis.localPosition.x > x + 0.5f);
		Run("release");
		NoExceptions();
	}

	[Fact]
	public void GoodsConditionHidesByWeatherAndSceneAndGoodsRotateFollowsTheHipsOrSwings()
	{
		// Sunny weather begun a minute ago, set again for the relaunch below.
		Action sunny = () =>
		{
			ObscuredPrefs.SetString("weatherStartTime", DateTime.Now.AddMinutes(-1).ToString(CultureInfo.InvariantCulture));
			ObscuredPrefs.SetString("weatherString", "sunny");
		};
		Home(0, 2, () =>
		{
			ObscuredPrefs.SetString("goodsPositionDictionary", "maruta=0,0:3,7:90&takibi=0,0:7,4:90&ike=0,0:1,1:0&buranko=0,0:5,1:0&koinobori=0,0:6,6:0");
			ObscuredPrefs.SetString("parkCharacterKey", "tony&buranko+0,0:5,1:0=p0");
			ObscuredPrefs.SetString("parkCharacterTime", DateTime.Now.AddSeconds(-10).ToString(CultureInfo.InvariantCulture));
			sunny();
		});
		var park = Find<IndexScene>().goodsPanelGameObject.transform;
		Assert.False(park.Find("ike=0/kaeru").gameObject.activeSelf);

		// tony sits on the swing, which follows his hips
		var swing = park.Find("buranko=0/rotate_0");
		// The swing's GoodsRotate holds a hipsTransform under the seated tony.
		var hips = swing.GetComponent<GoodsRotate>().hipsTransform;
		Assert.True(hips.IsChildOf(park.Find("buranko=0/tony")));
		hips.localEulerAngles = new Vector3(25, 10, 0);
		Run("wait 0.1");
		// After a frame the swing has copied the hips' x and y angles.
		Assert.Equal(25, Mathf.RoundToInt(swing.localEulerAngles.x));
		Assert.Equal(10, Mathf.RoundToInt(swing.localEulerAngles.y));

		// the carp streamer swings between -20 and 20 degrees by itself
		var streamer = park.Find("koinobori=0/rotate_0");
		// 45 samples 0.1 s apart span 4.5 s; (y + 180) % 360 - 180 maps 0..360 to -180..180, e.g.
		// 340 gives -20.
		var angles = Enumerable.Range(0, 45).Select(_ => { Run("wait 0.1"); return (streamer.localEulerAngles.y + 180) % 360 - 180; }).ToList();
		Assert.InRange(angles.Min(), -20.5f, -18);
		Assert.InRange(angles.Max(), 18, 20.5f);

		Run("call IndexScene.goodsButtonCallback", "wait 2");
		Assert.False(Goods.Find("ike=0/kaeru").gameObject.activeSelf);

		// in the rain the frog is out, except late at night
		Relaunch(() => { sunny(); ObscuredPrefs.SetString("weatherString", "rainy"); });
		Run("wait 3");
		park = Find<IndexScene>().goodsPanelGameObject.transform;
		// In the rain the frog is shown unless the hour is 1 to 4.
		Assert.Equal(!new[] { 1, 2, 3, 4 }.Contains(Singleton.nowTimeHourInt), park.Find("ike=0/kaeru").gameObject.activeSelf);
		NoExceptions();
	}
}
