/*
 * Tests the message-in-a-bottle feature: buying a bottle that floats by the home scene, and the
 * list of kept bottles with pages, scrolling, translation and deletion. It also tests writing a
 * bottle and sending it with a present. Server replies come from files written with ServerFile,
 * and server.Stop makes requests fail. Kept bottles are JSON files under dataDir/bottle, whose
 * names are listed in the bottleList pref. Coins are the "fish" entry of haveFishDictionary, which
 * is set just before a purchase to probe the price.
 */
using System;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BottleTests : GameTest
{
	/// <summary>
	/// This is a bottle as served and as kept. [page] splits its text into pages, and fish names
	/// the present the reader gets.
	/// </summary>
	const string Bottle = "{\"language\":\"en\",\"name\":\"Ann\",\"fish\":\"sardine\",\"text\":\"Hello from far away.[page]The sea is calm here.\"}";

	string BottleDir => Path.Combine(dataDir, "bottle");

	// the home scene after the tutorial, on a later launch, with the bottle afloat and no fish
	IndexScene HomeWithBottle()
	{
		LaterLaunch(() =>
		{
			ObscuredPrefs.SetString("bottlePositionInt", "0");
			ObscuredPrefs.SetString("fishKeyStringList", "");
			ObscuredPrefs.SetString("fishPositionIntList", "");
		});
		return Find<IndexScene>();
	}

	void TapBottle(IndexScene scene)
	{
		// Tapping the fishPanel child named bottle puts the game in bottle mode and shows the open
		// button.
		Tap(scene.fishPanel.transform.Find("bottle").gameObject);
		Run("wait 1");
	}

	[Fact]
	public void ABottleFromTheSeaIsBoughtSavedReadAndGivesItsFish()
	{
		// Serves bottle 7, so the kept name must end in =7.
		File.WriteAllText(ServerFile("bottle", "7"), Bottle);
		var scene = HomeWithBottle();
		// 120 coins; opening costs 50, which leaves the 70 checked below.
		Singleton.haveFishDictionary["fish"] = 120;
		TapBottle(scene);
		Assert.Equal("bottle", Singleton.modeString);
		Assert.True(scene.bottleOpenButtonGameObject.activeSelf);

		Run("call IndexScene.openBottleButtonCallback", "wait 1");

		var name = Assert.Single(Singleton.bottleList);
		Assert.EndsWith("=7", name);
		// The kept file holds the served JSON unchanged. Trim allows for whitespace written after
		// it.
		Assert.Equal(Bottle, File.ReadAllText(Path.Combine(BottleDir, name + ".json")).Trim());
		Assert.Equal(70L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Equal(1L, (long)Singleton.haveFishDictionary["sardine"]);
		Assert.Equal(1, ObscuredPrefs.GetInt("openBottleInt"));
		Assert.True(ObscuredPrefs.GetBool("bottleOpenBool"));
		Assert.NotEqual("", ObscuredPrefs.GetString("bottleTime"));
		var bottle = Find<UI_bottle>();
		// The reader opens on the first page, the text before [page].
		Assert.Equal("Hello from far away.", Text(bottle.infoPanelGameObject, "infoPanel/infoText"));

		Run("call UI_bottle.nextTextButtonCallback", "wait 1");
		Assert.Equal("The sea is calm here.", Text(bottle.infoPanelGameObject, "infoPanel/infoText"));
		// Next on the last page closes the reader and offers the present under its display name.
		Run("call UI_bottle.nextTextButtonCallback", "wait 1");
		Assert.True(bottle.presentWindowPanel.activeSelf);
		Assert.Equal("Sardine", Text(bottle.presentWindowPanel, "window/subText"));

		// the interstitial that follows takes the app to the background, so the game starts again from LoadingScene
		Run("call UI_bottle.getPresentOkButtonCallback", "wait 6");
		// The wait of six seconds covers that restart. UI_bottle is then gone, bottle mode is over
		// and the bottle no longer floats.
		Assert.Null(Find<UI_bottle>());
		Assert.False(Singleton.openBottleBool);
		Assert.Equal("default", Singleton.modeString);
		Assert.DoesNotContain(Find<IndexScene>().fishPanel.transform.Cast<Transform>(), t => t.name == "bottle");
		NoExceptions();
	}

	[Fact]
	public void UnderFiftyCoinsTheButtonShakesAndAnEmptySeaShowsTheNotFoundWindow()
	{
		var scene = HomeWithBottle();
		Singleton.haveFishDictionary["fish"] = 49;
		TapBottle(scene);
		// 49 is one short of the price, so the bad sound plays and no window opens.
		Run("call IndexScene.openBottleButtonCallback", "wait 1");
		Assert.Contains("[audio] play bad", EngineHost.Log);
		Assert.False(scene.windowPanelGameObject.activeSelf);

		Singleton.haveFishDictionary["fish"] = 50;
		// At exactly 50 the request goes out, but no bottle file is served, so it fails.
		Run("call IndexScene.openBottleButtonCallback", "wait 1");
		Assert.True(scene.windowPanelGameObject.activeSelf);
		// The bracketed part is WWW's error, the status code and reason phrase joined by a space.
		Assert.Equal(I2.Loc.ScriptLocalization.Get("ui/error/open_bottle") + "\n[404 Not Found]", Text(scene.windowPanelGameObject, "window/Text"));
		// A failed purchase leaves the coins untouched and keeps no bottle.
		Assert.Equal(50L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Empty(Singleton.bottleList);
		Assert.False(Directory.Exists(BottleDir) && Directory.EnumerateFiles(BottleDir).Any());

		Run("call IndexScene.getBottleErrorCloseButtonCallback");
		Assert.False(scene.windowPanelGameObject.activeSelf);
		NoExceptions();
	}

	// bottles opened earlier, as the device keeps them: a file each under persistentDataPath/bottle and their names in bottleList
	string[] KeepBottles(int count, string language = "en")
	{
		Directory.CreateDirectory(BottleDir);
		// Each name is a date and time, then = and the bottle's id 100, 101 and so on. The list
		// shows the date part as 3/7/2020.
		var names = Enumerable.Range(0, count).Select(i => "3-7-2020_14-5-" + i + "=" + (100 + i)).ToArray();
		foreach (var (name, i) in names.Select((n, i) => (n, i)))
			File.WriteAllText(Path.Combine(BottleDir, name + ".json"), "{\"language\":\"" + language + "\",\"name\":\"Ann\",\"fish\":\"saury\",\"text\":\"Bottle " + i + "[page]Page two of " + i + "\"}\n");
		ObscuredPrefs.SetString("bottleList", string.Join(",", names));
		return names;
	}

	UI_bottle OpenBottleList()
	{
		// Starts afresh; the home scene's bottles button opens UI_bottle.
		player.Start();
		Run("wait 2", "call IndexScene.bottleButtonCallback", "wait 2");
		return Find<UI_bottle>();
	}

	/// <summary>
	/// Names of the active thumbnails in list order, taken as what the list shows.
	/// </summary>
	static string[] Thumbnails(UI_bottle ui) => ui.thumbnailBottleGameObjectList.Where(t => t.activeSelf).Select(t => t.name).ToArray();

	[Fact]
	public void TheListShowsTheKeptBottlesOpensOneByPagesAndScrollsPastTwenty()
	{
		var names = KeepBottles(24);
		var ui = OpenBottleList();
		// Of the 24 kept, only the first 20 thumbnails are active at the top.
		Assert.Equal(names.Take(20), Thumbnails(ui));
		var first = ui.contentsGameObject.transform.Find(names[0]).gameObject;
		Assert.Equal("3/7/2020", Text(first, "nameText"));
		Assert.Equal("Bottle 0", Text(first, "bacgroundImage/Text"));
		// numText names the bottle's language.
		Assert.Equal("English", Text(first, "numText"));

		Run("click UI_bottle/contentsGameObject/" + names[1], "wait 1");
		Assert.True(ui.infoPanelGameObject.activeSelf);
		Assert.Equal("Bottle 1", Text(ui.infoPanelGameObject, "infoPanel/infoText"));
		Run("call UI_bottle.nextTextButtonCallback", "wait 1");
		Assert.Equal("Page two of 1", Text(ui.infoPanelGameObject, "infoPanel/infoText"));
		Run("call UI_bottle.prevTextButtonCallback", "wait 1");
		Assert.Equal("Bottle 1", Text(ui.infoPanelGameObject, "infoPanel/infoText"));
		// Next past page two closes the reader and returns to the list.
		Run("call UI_bottle.nextTextButtonCallback", "wait 1", "call UI_bottle.nextTextButtonCallback", "wait 1");
		Assert.False(ui.infoPanelGameObject.activeSelf);
		Assert.True(ui.scrollViewGameObject.activeSelf);

		// the player scrolls down a row, then two
		ui.contentsGameObject.transform.localPosition = new Vector3(0, 10 + 108, 0);
		Run("wait 0.1");
		Assert.Equal(names.Skip(4), Thumbnails(ui));
		// Two rows down skips eight, which leaves the last 16.
		ui.contentsGameObject.transform.localPosition = new Vector3(0, 10 + 216, 0);
		Run("wait 0.1");
		Assert.Equal(names.Skip(8), Thumbnails(ui));

		// four deleted down there leave twenty, which all show again from the first
		foreach (var name in names.Skip(8).Take(4))
			Run("call UI_bottle.deleteButtonCallback", "click UI_bottle/contentsGameObject/" + name, "call UI_bottle.sendPrevSaveYesButtonCallback", "wait 0.1");
		// Each pass enters delete mode, taps one bottle in view and confirms. With 20 left, the
		// list shows them all from the top again.
		Assert.Equal(names.Take(8).Concat(names.Skip(12)), Thumbnails(ui));
		NoExceptions();
	}

	[Fact]
	public void ABottleInAnotherLanguageIsTranslatedPageByPageAndBack()
	{
		var names = KeepBottles(1, "ja");
		var ui = OpenBottleList();
		Run("click UI_bottle/contentsGameObject/" + names[0], "wait 1");
		var button = ui.infoPanelGameObject.transform.Find("translateButton");
		Assert.True(button.gameObject.activeSelf);
		// The button names the language it will switch to, English while the Japanese original is
		// shown.
		Assert.Equal("English", button.Find("TextMesh").GetComponent<TMPro.TextMeshProUGUI>().text);

		Run("call UI_bottle.translateButtonCallback", "wait 1");
		Assert.Contains("[translation service] ja -> en", EngineHost.Log);
		Assert.Equal("Japanese", button.Find("TextMesh").GetComponent<TMPro.TextMeshProUGUI>().text);
		Assert.Equal("Bottle 0", Text(ui.infoPanelGameObject, "infoPanel/infoText"));
		Run("call UI_bottle.nextTextButtonCallback", "wait 1");
		Assert.Equal("Page two of 0", Text(ui.infoPanelGameObject, "infoPanel/infoText"));
		// On the last page the next button is hidden.
		Assert.False(ui.infoPanelGameObject.transform.Find("nextTextButton").gameObject.activeSelf);

		// A second press switches back to the original and the label back to English.
		Run("call UI_bottle.translateButtonCallback", "wait 1");
		Assert.Equal("English", button.Find("TextMesh").GetComponent<TMPro.TextMeshProUGUI>().text);
		Assert.Equal("Bottle 0", Text(ui.infoPanelGameObject, "infoPanel/infoText"));

		// the translation service answers with an error page: one page, and next leaves it
		Run("call UI_bottle.OnTranslationReady <!DOCTYPE", "wait 1");
		// That reply is not shown as text; the reader shows the translate error term as its only
		// page.
		Assert.Equal(Term("ui/error/translate"), Text(ui.infoPanelGameObject, "infoPanel/infoText"));
		Assert.False(ui.infoPanelGameObject.transform.Find("nextTextButton").gameObject.activeSelf);
		// Next on that single page must not throw, which NoExceptions checks.
		Run("call UI_bottle.nextTextButtonCallback", "wait 1");
		NoExceptions();
	}

	[Fact]
	public void DeleteModeRemovesTheTappedBottleOnYesOnlyAndCancelLeavesIt()
	{
		var names = KeepBottles(2);
		var ui = OpenBottleList();
		// Delete mode changes the header, and a tap then asks before deleting.
		Run("call UI_bottle.deleteButtonCallback");
		Assert.Equal("Choose one to delete", Text(ui.headerSetGameObject, "Text"));

		Run("click UI_bottle/contentsGameObject/" + names[0]);
		Assert.True(ui.windowPanelGameObject.activeSelf);
		Assert.Equal("Delete this bottle?", Text(ui.windowPanelGameObject, "window/Text"));
		// No closes the question and keeps both bottles.
		Run("call UI_bottle.sendPrevSaveNoButtonCallback");
		Assert.False(ui.windowPanelGameObject.activeSelf);
		Assert.Equal(2, Singleton.bottleList.Count);

		Run("click UI_bottle/contentsGameObject/" + names[0], "call UI_bottle.sendPrevSaveYesButtonCallback");
		Assert.False(File.Exists(Path.Combine(BottleDir, names[0] + ".json")));
		Assert.True(File.Exists(Path.Combine(BottleDir, names[1] + ".json")));
		// bottleList loses the deleted name, leaving names[1] alone with no comma.
		Assert.Equal(names[1], ObscuredPrefs.GetString("bottleList"));
		Assert.Equal(new[] { names[1] }, Thumbnails(ui));

		// Cancel leaves delete mode, so the next tap opens the reader instead of the question.
		Run("call UI_bottle.cancelButtonCallback");
		Assert.Equal("Bottles", Text(ui.headerSetGameObject, "Text"));
		Run("click UI_bottle/contentsGameObject/" + names[1], "wait 1");
		Assert.True(ui.infoPanelGameObject.activeSelf);
		Assert.False(ui.windowPanelGameObject.activeSelf);
		NoExceptions();
	}

	// typing in the editor
	void Write(string text) => Run("type UI_bottle/keyboardInputField " + text);

	/// <summary>
	/// The editor's page label, as current/maximum.
	/// </summary>
	static string PageNumber(UI_bottle ui) => ui.sendPanelGameObject.transform.Find("messagePanel/pageNumberTextMesh").GetComponent<TMPro.TextMeshProUGUI>().text;

	[Fact]
	public void AMessageOfTwoPagesIsSentWithAPresentAndTheHomeSceneWatchesItDrift()
	{
		var ui = OpenBottleList();
		// 100 coins and two sardines: sending costs 30, and the sardine present is taken from the
		// two.
		Singleton.haveFishDictionary["fish"] = 100;
		Singleton.haveFishDictionary["sardine"] = 2;
		Run("call UI_bottle.sendButtonCallback");
		Assert.True(ui.sendPanelGameObject.activeSelf);
		Write("Hello, whoever finds this.");
		Run("call UI_bottle.sendNextPageButtonCallback");
		// Page 2 of at most 20.
		Assert.Equal("2/20", PageNumber(ui));
		Write("Greetings from the cat.");
		Run("call UI_bottle.sendPrevPageButtonCallback");
		// Going back shows page one's text again, so each page keeps its own text.
		Assert.Equal("Hello, whoever finds this.", ui.keyboardInputField.text);

		Run("call UI_bottle.sendNextButtonCallback");
		Assert.True(ui.presentScrollViewGameObject.activeSelf);
		Run("click UI_bottle/contentsPresentGameObject/sardine", "call UI_bottle.presentPostButtonCallback", "wait 1");

		// The posted bottle is the pages joined by [page], with the player's name, the language
		// and the present.
		Assert.Equal("{\"language\":\"en\",\"name\":\"" + Singleton.playerNameString + "\",\"fish\":\"sardine\",\"text\":\"Hello, whoever finds this.[page]Greetings from the cat.\"}", File.ReadAllText(ServerFile("bottle", "1")));
		Assert.Equal(70L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Equal(1L, (long)Singleton.haveFishDictionary["sardine"]);
		// A sent message clears the draft and counts in makeBottleInt.
		Assert.Equal("", ObscuredPrefs.GetString("draftMessageString"));
		Assert.Equal(1, ObscuredPrefs.GetInt("makeBottleInt"));
		var home = Find<IndexScene>();
		Assert.NotNull(home);
		Assert.Equal("op", Singleton.modeString);
		Assert.Equal(0, GameObject.Find("bottle").layer);
		Assert.False(Singleton.sendBottleBool);
		NoExceptions();
	}

	[Fact]
	public void LeavingTheEditorAsksToKeepTheDraft()
	{
		// A two-page draft kept from before.
		ObscuredPrefs.SetString("draftMessageString", "Old note[page]More of it");
		var ui = OpenBottleList();
		Run("call UI_bottle.sendButtonCallback");
		Assert.Equal("Old note", ui.keyboardInputField.text);
		Assert.True(ui.sendPanelNextButton.interactable);
		// Only page one is retyped, and page two must survive the save.
		Write("New note");
		Run("call UI_bottle.sendPrevButtonCallback");
		Assert.Equal("Keep this message as a draft?", Text(ui.windowPanelGameObject, "window/Text"));
		Run("call UI_bottle.sendPrevSaveYesButtonCallback");
		Assert.Equal("New note[page]More of it", ObscuredPrefs.GetString("draftMessageString"));
		Assert.False(ui.sendPanelGameObject.activeSelf);
		Assert.True(ui.scrollViewGameObject.activeSelf);

		// Close keeps the draft as saved, while No, on the next line, deletes it.
		Run("call UI_bottle.sendButtonCallback", "call UI_bottle.sendPrevButtonCallback", "call UI_bottle.sendPrevSaveCloseButtonCallback");
		Assert.Equal("New note[page]More of it", ObscuredPrefs.GetString("draftMessageString"));
		Run("call UI_bottle.sendButtonCallback", "call UI_bottle.sendPrevButtonCallback", "call UI_bottle.sendPrevSaveNoButtonCallback");
		Assert.Equal("", ObscuredPrefs.GetString("draftMessageString"));
		Assert.False(ui.sendPanelGameObject.activeSelf);

		// an empty message leaves without asking
		Run("call UI_bottle.sendButtonCallback", "call UI_bottle.sendPrevButtonCallback");
		Assert.False(ui.windowPanelGameObject.activeSelf);
		Assert.False(ui.sendPanelGameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void ASendWithTooFewFishOrAFailedPostKeepsTheDraftAndItsPages()
	{
		var ui = OpenBottleList();
		// One coin short of the 30 that a send costs.
		Singleton.haveFishDictionary["fish"] = 29;
		Run("call UI_bottle.sendButtonCallback");
		Write("Hello");
		// After the page turn, page one holds Hello and page two is empty. At 0.05 s the post
		// button is caught mid-shake, scaled above 1.
		Run("call UI_bottle.sendNextPageButtonCallback", "call UI_bottle.sendNextButtonCallback", "call UI_bottle.presentPostButtonCallback", "wait 0.05");
		Assert.True(ui.presentPostButtonGameObject.transform.localScale.x > 1);
		Run("wait 1");
		// Nothing is posted, no loading panel stays up and the coins are kept.
		Assert.False(File.Exists(ServerFile("bottle", "1")));
		Assert.False(ui.loadingPanelGameObject.activeSelf);
		Assert.Equal(29L, (long)Singleton.haveFishDictionary["fish"]);

		Singleton.haveFishDictionary["fish"] = 30;
		// With the server stopped the post fails, and the WWW error shows in brackets after the
		// message.
		server.Stop();
		Run("call UI_bottle.presentPostButtonCallback", "wait 1");
		Assert.True(ui.windowPanelGameObject.activeSelf);
		Assert.StartsWith("The bottle could not be sent.\n[", Text(ui.windowPanelGameObject, "window/Text"));
		// A failed send saves the typed text as the draft and charges nothing. The empty second
		// page adds no [page].
		Assert.Equal("Hello", ObscuredPrefs.GetString("draftMessageString"));
		Assert.Equal(30L, (long)Singleton.haveFishDictionary["fish"]);
		Run("call UI_bottle.setBottleErrorCloseButtonCallback");
		Assert.False(ui.windowPanelGameObject.activeSelf);

		// back in the editor, on the second page
		Run("call UI_bottle.presentPrevButtonCallback");
		// presentPrevButtonCallback returned to the editor on page two, so this text fills that
		// page.
		Write("Still here");
		Run("call UI_bottle.sendPrevButtonCallback", "call UI_bottle.sendPrevSaveYesButtonCallback");
		// Both pages are kept, joined by [page].
		Assert.Equal("Hello[page]Still here", ObscuredPrefs.GetString("draftMessageString"));
		NoExceptions();
	}
}
