using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BottleTests : GameTest
{
	const string Bottle = "{\"language\":\"en\",\"name\":\"Ann\",\"fish\":\"sardine\",\"text\":\"Hello from far away.[page]The sea is calm here.\"}";

	string BottleDir => Path.Combine(dataDir, "bottle");

	// the home scene after the tutorial, on a later launch, with the bottle afloat where the camera sees it
	IndexScene HomeWithBottle()
	{
		player.Start();
		Run("wait 2");
		var slots = Find<IndexScene>().fishPositionList;
		var fishPanel = Find<IndexScene>().fishPanel.transform;
		int slot = Enumerable.Range(0, slots.Count).First(i =>
		{
			var p = Camera.main.WorldToScreenPoint(fishPanel.TransformPoint(slots[i]));
			return p.z > 0 && p.x > 0 && p.x < Screen.width && p.y > 0 && p.y < Screen.height;
		});
		ObscuredPrefs.SetInt("howto", 1);
		ObscuredPrefs.SetString("bottlePositionInt", slot.ToString());
		ObscuredPrefs.SetString("dailyBonusTimeString", DateTime.Now.ToString());
		Relaunch();
		Run("wait 5");
		return Find<IndexScene>();
	}

	void TapBottle(IndexScene scene)
	{
		var p = Camera.main.WorldToScreenPoint(scene.fishPanel.transform.Find("bottle").position);
		Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y), "wait 1");
	}

	static string Text(GameObject go, string path) => go.transform.Find(path).GetComponent<Text>().text;

	[Fact]
	public void ABottleFromTheSeaIsBoughtSavedReadAndGivesItsFish()
	{
		server.bottles[7] = Bottle;
		var scene = HomeWithBottle();
		Singleton.haveFishDictionary["fish"] = 120;
		TapBottle(scene);
		Assert.Equal("bottle", Singleton.modeString);
		Assert.True(scene.bottleOpenButtonGameObject.activeSelf);

		Run("call IndexScene.openBottleButtonCallback", "wait 1");

		var name = Assert.Single(Singleton.bottleList);
		Assert.EndsWith("=7", name);
		Assert.Equal(Bottle, File.ReadAllText(Path.Combine(BottleDir, name + ".json")).Trim());
		Assert.Equal(70L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Equal(1L, (long)Singleton.haveFishDictionary["sardine"]);
		Assert.Equal(1, ObscuredPrefs.GetInt("openBottleInt"));
		Assert.True(ObscuredPrefs.GetBool("bottleOpenBool"));
		Assert.NotEqual("", ObscuredPrefs.GetString("bottleTime"));
		var bottle = Find<UI_bottle>();
		Assert.Equal("Hello from far away.", Text(bottle.infoPanelGameObject, "infoPanel/infoText"));

		Run("call UI_bottle.nextTextButtonCallback", "wait 1");
		Assert.Equal("The sea is calm here.", Text(bottle.infoPanelGameObject, "infoPanel/infoText"));
		Run("call UI_bottle.nextTextButtonCallback", "wait 1");
		Assert.True(bottle.presentWindowPanel.activeSelf);
		Assert.Equal("Sardine", Text(bottle.presentWindowPanel, "window/subText"));

		Run("call UI_bottle.getPresentOkButtonCallback", "wait 1");
		Assert.Null(Find<UI_bottle>());
		Assert.False(Singleton.openBottleBool);
		Assert.Equal("default", Singleton.modeString);
		Assert.False(scene.mainCameraGameObject.GetComponent<UnityStandardAssets.ImageEffects.Blur>().enabled);
		Assert.DoesNotContain(scene.fishPanel.transform.Cast<Transform>(), t => t.name == "bottle");
		NoExceptions();
	}

	[Fact]
	public void UnderFiftyCoinsTheButtonShakesAndAnEmptySeaShowsTheNotFoundWindow()
	{
		var scene = HomeWithBottle();
		Singleton.haveFishDictionary["fish"] = 49;
		TapBottle(scene);
		Run("call IndexScene.openBottleButtonCallback", "wait 1");
		Assert.Contains("[audio] play bad", EngineHost.Log);
		Assert.False(scene.windowPanelGameObject.activeSelf);

		Singleton.haveFishDictionary["fish"] = 50;
		Run("call IndexScene.openBottleButtonCallback", "wait 1");
		Assert.True(scene.windowPanelGameObject.activeSelf);
		Assert.Equal(I2.Loc.ScriptLocalization.Get("ui/error/open_bottle") + "\n[404 Not Found]", Text(scene.windowPanelGameObject, "window/Text"));
		Assert.Equal(50L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Empty(Singleton.bottleList);
		Assert.False(Directory.Exists(BottleDir) && Directory.EnumerateFiles(BottleDir).Any());

		Run("call IndexScene.getBottleErrorCloseButtonCallback");
		Assert.False(scene.windowPanelGameObject.activeSelf);
		NoExceptions();
	}
}
