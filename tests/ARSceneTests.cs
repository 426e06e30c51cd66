/*
 * Drives the AR park scene through its button callbacks and checks what it lays out, who sits
 * where and what it saves. Each test starts the game, seeds ObscuredPrefs keys and then enters the
 * park with ToThePark. It then reads the ARScene's fields, the prefs and the plugins' recorded
 * state. Time windows, such as how long a lineup is kept or a call's delay, are reached by
 * backdating the stored times with Ago rather than by waiting. BackHome between visits lets the
 * next ToThePark build the park again from the changed prefs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.XR.iOS;
using Xunit;

public class ARSceneTests : GameTest
{
	/// <summary>
	/// Formats the local time that many seconds back in the invariant culture, so the scene finds a
	/// stored time already past a window or still inside it.
	/// </summary>
	static string Ago(int seconds) => DateTime.Now.AddSeconds(-seconds).ToString(CultureInfo.InvariantCulture);

	/// <summary>
	/// The wait lets the scene change finish before the next assertion looks for ARScene or
	/// IndexScene.
	/// </summary>
	void ToThePark() => Run("call IndexScene.arButtonCallback", "wait 2");
	void BackHome() => Run("call ARScene.prevButtonCallback", "wait 1");

	// the cats seated in the park, by name, each with the goods it sits on
	static (string cat, Transform goods)[] Seated() =>
		Find<ARScene>().goodsPanelGameObject.GetComponentsInChildren<Animator>().Select(a => (a.name, a.transform.parent)).ToArray();

	// a save with every cat coming and three log benches (six seats); from the home scene on
	void ThreeBenchesAndEveryCat(int level)
	{
		player.Start();
		Run("wait 3");
		// kurota leads the list and the tests take it as the main cat, which stays home, leaving
		// five possible visitors.
		ObscuredPrefs.SetString("comeCatList", "kurota,mike,mashiro,lily,tony,kaiojisan");
		ObscuredPrefs.SetInt("playerLevelInt", level);
		// Goods kinds are joined by '&' and the entries of one kind by '+', so this lays out three
		// maruta benches and one takibi.
		ObscuredPrefs.SetString("goodsPositionDictionary", "maruta=0,0:3,7:90+0,0:3,5:90+0,0:3,3:90&takibi=0,0:7,4:90");
		// The prefs are written first and then read by the relaunched game. LoadingScene's bonus
		// button then leads on to the home scene.
		Relaunch();
		Run("wait 2", "call LoadingScene.getBonusButtonCallback", "wait 2");
		Assert.True(InScene("IndexScene"));
	}

	[Fact]
	public void TheParkSeatsTheVisitorOnTheLaidOutGoodsAndBackGoesHome()
	{
		player.Start();
		Run("wait 3");
		ToThePark();

		Assert.True(InScene("ARScene"));
		// Entering the park starts the AR session, and BackHome below checks that it stops again.
		Assert.True(UnityARSessionNativeInterface.GetARSessionNativeInterface().running);
		var scene = Find<ARScene>();
		var panel = scene.goodsPanelGameObject.transform;
		// The goods panel is shrunk to 0.015 and turned half round. The trailing 4 and 2 are
		// xUnit's decimal precisions.
		Assert.Equal(0.015f, panel.localScale.x, 4);
		Assert.Equal(180f, panel.localEulerAngles.y, 2);
		Assert.False(scene.contentsLoadPanelGameObject.activeSelf);
		Assert.Equal(0f, scene.contentsLoadPanelGameObject.GetComponent<CanvasGroup>().alpha, 3);
		Assert.False(scene.shutterButtonGameObject.activeSelf);
		Assert.True(scene.windowGameObject.activeSelf);

		// the goods on the 8-unit grid, centred by size and turned by direction
		var bench = panel.Find("maruta=0");
		// With nothing seeded, the bench comes from the default save's goods. Each goods object is
		// named kind=index.
		Assert.Equal(new Vector3(-0.5f, 0, -6.5f), bench.localPosition);
		Assert.Equal(90f, bench.localEulerAngles.y, 2);
		Assert.Equal(new Vector3(3.5f, 0, -4), panel.Find("takibi=0").localPosition);

		// level 0: one visitor, the cat that is not the main cat, on the seat the lineup names
		var lineup = ObscuredPrefs.GetString("parkCharacterKey");
		var visitor = ObscuredPrefs.GetString("comeCatList").Split(',')[1];
		// A lineup entry reads cat&goods-entry=seat, here the visitor on seat p0 or p1 of the
		// first maruta entry. The entry uses '+' where the object's name has '='.
		Assert.Matches("^" + visitor + @"&maruta\+0,0:3,7:90=p[01]$", lineup);
		var seated = Seated().Single();
		Assert.Equal(visitor, seated.cat);
		Assert.Same(bench, seated.goods);
		var cat = bench.Find(visitor);
		// The seat is the bench's child named by the part after '='. Equal world positions show
		// that the cat was moved onto it.
		Assert.Equal(bench.Find(lineup.Split('=')[1]).position, cat.position);
		// The cat's Animator gets a bool named after the kind of goods it sits on.
		Assert.True(cat.GetComponent<Animator>().GetBool("maruta"));
		NoExceptions();

		BackHome();
		Assert.False(UnityARSessionNativeInterface.GetARSessionNativeInterface().running);
		Assert.True(InScene("IndexScene"));
		NoExceptions();
	}

	[Fact]
	public void APhotoIsSharedAndAVideoRecordedAndBothCountAsARUse()
	{
		player.Start();
		Run("wait 3");
		// After three earlier uses, the photo becomes the fourth AR use and the video the fifth.
		ObscuredPrefs.SetInt("useArInt", 3);
		ToThePark();
		var scene = Find<ARScene>();
		Run("call ARScene.closeWindowButtonCallback windowGameObject");
		Assert.False(scene.windowGameObject.activeSelf);
		Assert.True(scene.shutterButtonGameObject.activeSelf && scene.prevButtonGameObject.activeSelf && scene.cameraStillVideoButtonGameObject.activeSelf);

		// a photo: the controls hide and the title shows for the shot, the share sheet opens two seconds later
		Run("call ARScene.shutterButtonCallback");
		Assert.True(scene.titleImageGameObject.activeSelf);
		Assert.False(scene.shutterButtonGameObject.activeSelf || scene.prevButtonGameObject.activeSelf || scene.cameraStillVideoButtonGameObject.activeSelf);
		// Half a second in, the loading panel covers the wait for the share sheet. Two seconds
		// later the shot is done and the controls return.
		Run("wait 0.5");
		Assert.True(scene.loadingPanelGameObject.activeSelf);
		Run("wait 2");
		Assert.False(scene.loadingPanelGameObject.activeSelf || scene.titleImageGameObject.activeSelf);
		Assert.True(scene.shutterButtonGameObject.activeSelf);
		// The share text is the share_photo term filled in with the title, the site address and
		// the hashtag term. The Contains check also makes sure the title really appears.
		Assert.Equal(string.Format(I2.Loc.ScriptLocalization.Get("ui/common/share_photo"), "Cats by the Sea", "https://cats-by-the-sea.example/", I2.Loc.ScriptLocalization.Get("ui/common/hashtag")), SocialConnector.SocialConnector.lastText);
		Assert.Contains("Cats by the Sea", SocialConnector.SocialConnector.lastText);
		Assert.True(File.Exists(SocialConnector.SocialConnector.lastImagePath));
		Assert.Equal(Path.Combine(Application.persistentDataPath, "ss.png"), SocialConnector.SocialConnector.lastImagePath);
		Assert.Equal(4, ObscuredPrefs.GetInt("useArInt"));
		Assert.Equal(1, ObscuredPrefs.GetInt("sharePhotoInt"));
		Assert.True(UnityiOS.permissionsRequested);

		// a video: the shutter turns orange, records, and the fifth AR use wins the first AR achievement
		Run("call ARScene.videoButtonCallback");
		var shutter = scene.shutterButtonGameObject.transform;
		Assert.Equal(new Color(252 / 255f, 81 / 255f, 29 / 255f), shutter.Find("shootImage").GetComponent<SVGImporter.SVGImage>().color);
		Assert.True(scene.cameraStillVideoButtonGameObject.transform.Find("videoButton/bgImage").gameObject.activeSelf);
		Assert.False(scene.cameraStillVideoButtonGameObject.transform.Find("stillButton/bgImage").gameObject.activeSelf);
		// In video mode the first press starts recording and shrinks the shutter to 0.64. The next
		// press stops the recording and counts it.
		Run("call ARScene.shutterButtonCallback");
		Assert.True(Everyplay.recording);
		Assert.True(shutter.Find("stopImage").gameObject.activeSelf);
		Assert.False(scene.prevButtonGameObject.activeSelf);
		Assert.Equal(0.64f, shutter.localScale.x, 3);
		Run("call ARScene.shutterButtonCallback");
		Assert.False(Everyplay.recording);
		Assert.Equal(1, Everyplay.recordings);
		Assert.True(shutter.Find("shootImage").gameObject.activeSelf);
		Assert.Equal(5, ObscuredPrefs.GetInt("useArInt"));
		// use_ar=0 is the achievement's key, which is set to 1 when the achievement is won.
		Assert.Equal(1, ObscuredPrefs.GetInt("use_ar=0"));
		NoExceptions();
	}

	[Fact]
	public void TheLineupIsKeptForHalfAnHourThenRedrawnWithNoMoreCatsThanCome()
	{
		ThreeBenchesAndEveryCat(3);

		// level 3 brings two of the five visitors (the main cat stays home)
		ObscuredPrefs.SetString("parkCharacterTime", Ago(3600));
		ToThePark();
		var lineup = ObscuredPrefs.GetString("parkCharacterKey");
		// Entries are joined by '@', one for each seated cat.
		Assert.Equal(2, lineup.Split('@').Length);
		// The redraw stamps parkCharacterTime afresh, so getTimeFunction reads between 0 and 60
		// right after.
		Assert.InRange((long)Singleton.getTimeFunction("parkCharacterTime"), 0, 60);
		// Each entry begins with the cat's name before '&'. Both sides are sorted because the
		// order is not checked.
		Assert.Equal(lineup.Split('@').Select(e => e.Split('&')[0]).OrderBy(c => c), Seated().Select(s => s.cat).OrderBy(c => c));
		Assert.DoesNotContain("kurota", Seated().Select(s => s.cat));

		// within half an hour the same lineup comes back
		ObscuredPrefs.SetString("parkCharacterTime", Ago(60));
		BackHome();
		ToThePark();
		Assert.Equal(lineup, ObscuredPrefs.GetString("parkCharacterKey"));

		// level 15 would bring six, but only five cats visit
		BackHome();
		Singleton.playerLevelInt = 15;
		// 1801 seconds is one past the half hour, so this visit redraws at the raised level.
		ObscuredPrefs.SetString("parkCharacterTime", Ago(1801));
		ToThePark();
		Assert.Equal(5, ObscuredPrefs.GetString("parkCharacterKey").Split('@').Length);
		// Every cat but kurota comes, so the draw stops at the five that visit.
		Assert.Equal(new[] { "kaiojisan", "lily", "mashiro", "mike", "tony" }, Seated().Select(s => s.cat).OrderBy(c => c));
		Assert.False(Find<ARScene>().contentsLoadPanelGameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void ACalledCatTakesTheFirstSeatOnceDueAndAnEmptyParkStaysEmpty()
	{
		player.Start();
		Run("wait 3");
		// A park time one minute old keeps the lineup of the fresh save, so the visitor and its
		// seat are known.
		ObscuredPrefs.SetString("parkCharacterTime", Ago(60));
		var visitor = ObscuredPrefs.GetString("comeCatList").Split(',')[1];
		// called is whichever cat is not the seated visitor.
		var called = visitor == "lily" ? "tony" : "lily";
		// seat is the lineup's part after '&', the goods entry and seat name, which the called cat
		// must take over.
		var seat = ObscuredPrefs.GetString("parkCharacterKey").Split('&')[1];

		// called to come 30 seconds after the call: not yet after 10
		ObscuredPrefs.SetString("callCharacter", called + "=30");
		// Ten seconds since the call is under the 30 in callCharacter, so the visitor stays and
		// the call stays pending.
		ObscuredPrefs.SetString("callCharacterTime", Ago(10));
		ToThePark();
		Assert.Equal(visitor, Seated().Single().cat);
		Assert.Equal(called + "=30", ObscuredPrefs.GetString("callCharacter"));

		BackHome();
		// Sixty seconds is past the 30, so the call is due. The called cat takes the visitor's
		// seat, and callCharacter is cleared.
		ObscuredPrefs.SetString("callCharacterTime", Ago(60));
		ToThePark();
		Assert.Equal(called + "&" + seat, ObscuredPrefs.GetString("parkCharacterKey"));
		Assert.Equal(called, Seated().Single().cat);
		Assert.Equal("", ObscuredPrefs.GetString("callCharacter"));

		// a park left with no visitors (as the home scene saves it when the only other cat was called away)
		BackHome();
		ObscuredPrefs.SetString("parkCharacterKey", "");
		// A call due at once (delay 0) into an empty lineup still seats no one, and the call is
		// dropped.
		ObscuredPrefs.SetString("callCharacter", called + "=0");
		ToThePark();
		Assert.Empty(Seated());
		Assert.Equal("", ObscuredPrefs.GetString("parkCharacterKey"));
		Assert.Equal("", ObscuredPrefs.GetString("callCharacter"));
		Assert.False(Find<ARScene>().contentsLoadPanelGameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void AVisitorOnASwingHandsItsHipsToTheSwingingPart()
	{
		LaterLaunch(() =>
		{
			// A single swing is the only goods laid out, so the one visitor must sit on it.
			ObscuredPrefs.SetString("goodsPositionDictionary", "buranko=0,0:5,1:0");
			ObscuredPrefs.SetString("weatherStartTime", Ago(60));
			ObscuredPrefs.SetString("weatherString", "sunny");
		});
		ToThePark();

		var swing = Find<ARScene>().goodsPanelGameObject.transform.Find("buranko=0");
		var hips = swing.GetComponentInChildren<Animator>().transform.Find("metarig/hips");
		// The GoodsRotate on the swinging part rotate_0 must hold the very Transform of the
		// visitor's hip bone.
		Assert.Same(hips, swing.Find("rotate_0").GetComponent<GoodsRotate>().hipsTransform);
		NoExceptions();
	}
}
