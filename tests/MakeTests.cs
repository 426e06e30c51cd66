// The story maker (MakeScene), reached from the home scene's sticker button.
using System.IO;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MakeTests : GameTest
{
	/// <summary>
	/// Path of character_a's input field. Write fills this field when no other is given, and the
	/// same string is passed to the focus, type and end-edit commands.
	/// </summary>
	const string TextA = "MakeScene/characterTextPanelGameObject/character_a/InputField";

	/// <summary>
	/// Looked up on every access, so after Reopen it names the new scene instance, while an older
	/// local s still holds the replaced one.
	/// </summary>
	MakeScene scene => Find<MakeScene>();

	/// <summary>
	/// Reads the scene's private storyClass field by reflection on each access, so assertions see
	/// the live story object. If the field is renamed, GetField returns null and the GetValue call
	/// throws.
	/// </summary>
	Singleton.StoryClass Story => (Singleton.StoryClass)typeof(MakeScene).GetField("storyClass", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene);

	// the maker opened from home; develop is the developers' build (Singleton.debugBool)
	MakeScene Open(bool develop = false)
	{
		// The flag is set before FirstLaunch so the whole run, including the maker's start, sees
		// it. Reopen instead sets it inside the relaunch callback.
		Singleton.debugBool = develop;
		FirstLaunch();
		// The first wait lets the home scene come up before the sticker button callback runs, and
		// the second lets the maker scene load before it is looked up.
		Run("wait 1", "call IndexScene.stickerButtonCallback", "wait 2");
		Assert.NotNull(scene);
		return scene;
	}

	// the maker opened again on a later start of the app
	MakeScene Reopen(bool develop = false)
	{
		Relaunch(() => Singleton.debugBool = develop);
		Run("wait 3", "call IndexScene.stickerButtonCallback", "wait 2");
		Assert.NotNull(scene);
		return scene;
	}

	// picking an option: the designer wired each dropdown to its callback
	void Pick(string path, int option) => Run("select MakeScene/" + path + " " + option);

	/// <summary>
	/// Focus, type, then done, without the end-edit call that the words test makes. These three
	/// steps are enough for the text to reach the page, which the later Story checks rely on.
	/// </summary>
	void Write(string text, string field = TextA) => Run("call MakeScene.focusTextFieldFunction " + field, "type " + field + " " + text, "call MakeScene.doneTextButtonCallback");

	/// <summary>
	/// Transform.Find returns null for a missing child, so a wrong name fails here with a
	/// NullReferenceException rather than with an assertion.
	/// </summary>
	static Dropdown Drop(GameObject panel, string name) => panel.transform.Find(name).GetComponent<Dropdown>();

	/// <summary>
	/// Paths are relative to the menu's windowPanel/window, e.g. "tool1Panel/save".
	/// </summary>
	Transform Tool(string path) => scene.menuButtonPanelGameObject.transform.Find("windowPanel/window/" + path);

	/// <summary>
	/// Walks one story through its page rules: the counter starts at 1/50 with the back button off,
	/// posting stays locked until three pages exist, and one budget of 50 pages is shared by the
	/// talk_a and talk_b phases.
	/// </summary>
	[Fact]
	public void PagesAreMadeGatedByEditsSteppedInsertedDeletedAndSwitchedByPhase()
	{
		var s = Open();
		Assert.Equal("1/50", s.pageText.text);
		Assert.False(s.prevPageButtonGameObject.GetComponent<Button>().interactable);
		Run("call MakeScene.menuButtonCallback");
		var share = scene.menuButtonPanelGameObject.transform.Find("windowPanel/doneClosePanel/shareButton");
		Assert.False(share.GetComponent<Button>().interactable);
		Assert.Equal("Make 3 pages to post", share.Find("Text").GetComponent<Text>().text);
		Run("call MakeScene.menuButtonCallback");

		Pick("backgroundInfoPanelGameObject/placeDropdown", 2);
		Write("Hello");
		Run("call MakeScene.nextPageButtonCallback");
		Assert.Equal("2/50", s.pageText.text);
		Assert.Equal("", s.text0InputField.text);
		// The new page copies the first page's place, so option 2 carries forward as "pier" while
		// the words start empty.
		Assert.Equal("pier", Story.talk_a[1].common_setting.place);

		// an unedited page does not lead on
		Run("call MakeScene.nextPageButtonCallback");
		// Page 2 has no edits yet, so both the counter and the page count stay at 2.
		Assert.Equal("2/50", s.pageText.text);
		Assert.Equal(2, Story.talk_a.Count);

		Write("World");
		// Moving on from the edited page 2 creates page 3, which raises the count to 3. Stepping
		// back then shows page 2's "World" again.
		Run("call MakeScene.nextPageButtonCallback", "call MakeScene.prevPageButtonCallback");
		Assert.Equal("2/50", s.pageText.text);
		Assert.Equal("World", s.text0InputField.text);
		Run("call MakeScene.prevPageButtonCallback");
		Assert.Equal("Hello", s.text0InputField.text);
		Assert.Equal(3, Story.talk_a.Count);

		// a frame inserted after the first page starts with its settings and no words
		Run("call MakeScene.addFrameButtonCallback");
		Assert.Equal("2/50", s.pageText.text);
		// Insertion puts an empty frame at index 1 and the view stays on 2/50, which is now the
		// new frame. The trailing null is the unedited page created by the earlier turn.
		Assert.Equal(new[] { "Hello", null, "World", null }, Story.talk_a.Select(p => p.character_a_text));
		Assert.Equal("pier", Story.talk_a[1].common_setting.place);
		// The inserted frame has place "pier" and the dropdown shows option 2, so it is seeded
		// from the page it follows.
		Assert.Equal(2, Drop(s.backgroundInfoPanelGameObject, "placeDropdown").value);
		// Deleting the shown frame removes index 1 and moves the view onto the page that followed
		// it, "World".
		Run("call MakeScene.deleteFrameButtonCallback");
		Assert.Equal(new[] { "Hello", "World", null }, Story.talk_a.Select(p => p.character_a_text));
		Assert.Equal("World", s.text0InputField.text);

		Run("call MakeScene.menuButtonCallback");
		Assert.True(share.GetComponent<Button>().interactable);
		Assert.Equal("Post", share.Find("Text").GetComponent<Text>().text);
		// The tool panel's counter shows talk_a's page count, 3 of 50.
		Assert.Equal("3/50", Tool("tool0Panel/addFrame/pageText").GetComponent<Text>().text);

		// talk_b gets what talk_a leaves of the 50 pages; the menu closes on a phase change
		Run("call MakeScene.changePhaseTabFunction talk_b");
		Assert.Single(Story.talk_b);
		// talk_b starts with one page and a limit of 47, which is 50 less talk_a's 3 pages.
		Assert.Equal("1/47", s.pageText.text);
		Assert.Equal("", s.text0InputField.text);
		Assert.False(s.menuButtonPanelGameObject.activeSelf);
		Run("call MakeScene.changePhaseTabFunction talk_a");
		// Back on talk_a the view returns to page 1, and the limit is 49: 50 less talk_b's single
		// page.
		Assert.Equal("1/49", s.pageText.text);
		Assert.Equal("Hello", s.text0InputField.text);
		NoExceptions();
	}

	/// <summary>
	/// Checks the cat slots. The choice list comes from the hearts data, a chosen cat is spawned
	/// and unlocks its detail dropdowns, and each pose, bubble and goods choice is both stored on
	/// the page and shown on the model.
	/// </summary>
	[Fact]
	public void CatsAreChosenPosedGivenABubbleAndSeatedOnGoods()
	{
		// Written before Open so the maker reads these hearts when it builds the tab. The list
		// then holds just these two cats.
		ObscuredPrefs.SetString("characterHeartDictionary", "kurota=1,mike=2");
		var s = Open();
		var tab = Drop(s.characterTabPanelGameObject, "character_a");
		// the two met cats after the label and "nobody"
		Assert.Equal(new[] { "Cat A", "Nobody", "Kurota", "Mike" }, tab.options.Select(o => o.text));
		// With nobody in slot a, the face dropdown is locked.
		Assert.False(Drop(s.characterInfoPanelGameObject, "faceDropdown").interactable);

		// Option 2 is Kurota: index 0 is the label and 1 is Nobody, so cats start at index 2. The
		// page stores the lower-case key "kurota", and a model of that name is added under the
		// character panel.
		Pick("characterTabPanelGameObject/character_a", 2);
		var page = Story.talk_a[0];
		Assert.Equal("kurota", page.character_a_setting.character);
		var kurota = s.characterPanelGameObject.transform.Find("kurota");
		Assert.NotNull(kurota);
		Assert.True(Drop(s.characterInfoPanelGameObject, "faceDropdown").interactable);

		Pick("characterInfoPanelGameObject/faceDropdown", 1);
		// Move option 5 gives the combined value "sit_raise_rod_finish&sardine". That whole string
		// is the animator bool's name, and the pose also shows the "sao" prop in the right hand
		// and adds a "fish/sardine" object.
		Pick("characterInfoPanelGameObject/moveDropdown", 5);
		var animator = kurota.GetComponent<Animator>();
		Assert.True(animator.GetBool("sit_raise_rod_finish&sardine"));
		var props = kurota.Find("metarig/hips/spine/chest/shoulder_R/upper_arm_R/forearm_R/hand_R/props");
		Assert.True(props.Find("sao").gameObject.activeSelf);
		Assert.NotNull(s.characterPanelGameObject.transform.Find("fish/sardine"));
		// Upper-body option 2 sets "talk_upper_phone" and swaps the props: the smartphone is shown
		// and "sao" is hidden.
		Pick("characterInfoPanelGameObject/move_upperDropdown", 2);
		Assert.True(animator.GetBool("talk_upper_phone"));
		Assert.True(props.Find("smartphone").gameObject.activeSelf);
		Assert.False(props.Find("sao").gameObject.activeSelf);
		// Bubble option 1 is stored as "default" and shows slot a's bubble panel. Face option 1 is
		// stored as "smile".
		Pick("characterInfoPanelGameObject/fukidashiDropdown", 1);
		Assert.True(s.characterTextPanelGameObject.transform.Find("character_a").gameObject.activeSelf);
		Assert.Equal(("smile", "sit_raise_rod_finish&sardine", "talk_upper_phone", "default"),
			(page.character_a_setting.face, page.character_a_setting.move, page.character_a_setting.move_upper, page.character_a_setting.fukidashi));

		// a second cat: the two stand apart, and the one on the log bench sits on its first seat
		Run("call MakeScene.changeCharacterTabFunction character_b");
		// Slot b's list has the same order as slot a's, so option 3 is Mike.
		Pick("characterTabPanelGameObject/character_b", 3);
		var mike = s.characterPanelGameObject.transform.Find("mike");
		// Each seat of the bench gets its own option after the label and "No goods". Option 2 is
		// the first seat, stored as "maruta,0" with a zero-based seat index.
		Assert.Equal(new[] { "Goods", "No goods", "Log bench:1", "Log bench:2" }, Drop(s.characterInfoPanelGameObject, "goodsDropdown").options.Select(o => o.text));
		Pick("characterInfoPanelGameObject/goodsDropdown", 2);
		Assert.Equal("maruta,0", page.character_b_setting.goods);
		// Seating the cat sets its move to "empty" and locks the move dropdown.
		Assert.Equal("empty", page.character_b_setting.move);
		Assert.False(Drop(s.characterInfoPanelGameObject, "moveDropdown").interactable);
		// A short wait lets the seating take effect before positions and animator flags are read.
		Run("wait 0.1");
		var bench = s.characterPanelGameObject.transform.Find("goods/maruta");
		// Mike stands on p0, the bench's first seat, and has the "maruta" bool set. He does not
		// get slot a's "talk_upper_phone".
		Assert.Equal(bench.Find("p0").position, mike.position);
		Assert.True(mike.GetComponent<Animator>().GetBool("maruta"));
		Assert.False(mike.GetComponent<Animator>().GetBool("talk_upper_phone"));
		Assert.NotNull(s.characterPanelGameObject.transform.Find("goods/empty"));

		// nobody in a slot takes the cat away and locks its details
		Run("call MakeScene.changeCharacterTabFunction character_a");
		// Option 1 (Nobody) stores "empty" as the character rather than a blank value. After a
		// short wait the "kurota" model is gone from the panel.
		Pick("characterTabPanelGameObject/character_a", 1);
		Run("wait 0.1");
		Assert.DoesNotContain(s.characterPanelGameObject.transform.Cast<Transform>(), t => t.name == "kurota");
		Assert.False(Drop(s.characterInfoPanelGameObject, "faceDropdown").interactable);
		Assert.Equal("empty", page.character_a_setting.character);
		NoExceptions();
	}

	/// <summary>
	/// Each scene dropdown both changes the view and writes its value as a string into the first
	/// page's common_setting; all ten values are checked together at the end.
	/// </summary>
	[Fact]
	public void TheSceneSettingsAreWrittenToThePageAndApplied()
	{
		var s = Open();
		// Still option 2 shows the plain colour image in black. Option 4 hides it and shows the
		// picture image at 320 by 320 instead, stored as "still_moon_320x320".
		Pick("commonInfoPanelGameObject/stillDropdown", 2);
		Assert.True(s.stillColorImage.gameObject.activeSelf);
		Assert.Equal(Color.black, s.stillColorImage.color);
		Pick("commonInfoPanelGameObject/stillDropdown", 4);
		Assert.False(s.stillColorImage.gameObject.activeSelf);
		Assert.True(s.stillImage.gameObject.activeSelf);
		Assert.Equal(new Vector2(320, 320), s.stillImage.GetComponent<RectTransform>().sizeDelta);

		// Effect option 5 is "kirakira" and switches on the matching child under effect.
		Pick("commonInfoPanelGameObject/effectDropdown", 5);
		Assert.True(s.characterPanelGameObject.transform.Find("effect/kirakira").gameObject.activeSelf);
		Pick("commonInfoPanelGameObject/bgmDropdown", 2);
		// Music plays on the AudioManager's first AudioSource. Sound effects are looked for on any
		// of the others, hence Skip(1); SE option 1 is "coin".
		var bgm = AudioManager.Instance.GetComponents<AudioSource>()[0];
		Assert.Equal("sea", bgm.clip.name);
		Assert.True(bgm.isPlaying);
		Pick("commonInfoPanelGameObject/seDropdown", 1);
		Assert.Contains(AudioManager.Instance.GetComponents<AudioSource>().Skip(1), a => a.isPlaying && a.clip.name == "coin");

		Pick("backgroundInfoPanelGameObject/placeDropdown", 2);
		// The pier place moves both the camera and character panels to (0, 0, 30) and turns the
		// characters to 270 degrees about y.
		Assert.Equal(new Vector3(0, 0, 30), s.cameraPanelGameObject.transform.position);
		Assert.Equal(new Vector3(0, 0, 30), s.characterPanelGameObject.transform.position);
		Assert.Equal(270f, s.characterPanelGameObject.transform.localEulerAngles.y, 1);
		// 20:00 on a rainy night: the sun is down and the sky is overcast
		Pick("backgroundInfoPanelGameObject/timeDropdown", 22);
		// Weather option 3 is "rainy" and switches on weather/rainy on the ground.
		Pick("backgroundInfoPanelGameObject/weatherDropdown", 3);
		Assert.True(s.groundPanelGameObject.transform.Find("weather/rainy").gameObject.activeSelf);
		// Waiting just over a second lets the per-second sky update run with the new time and
		// weather. The light is then off, and the sky tint's red channel is -1.
		Run("wait 1.1");
		var light = s.directionalLightGameObject;
		Assert.False(light.GetComponent<Light>().enabled);
		Assert.Equal(-1f, RenderSettings.skybox.GetColor("_SkyTint").r);
		// the sky is redone each second, and the copy it replaces is destroyed
		var sky = RenderSettings.skybox;
		Run("wait 1");
		// A UnityEngine.Object converts to false once destroyed, so this checks that the replaced
		// skybox material was destroyed after one more refresh.
		Assert.False(sky);
		Assert.Equal(-1f, RenderSettings.skybox.GetColor("_SkyTint").r);
		// Season option 4 is "winter": the winter ground is shown and the ground material turns
		// white.
		Pick("backgroundInfoPanelGameObject/seasonDropdown", 4);
		Assert.True(s.groundPanelGameObject.transform.Find("season/winter").gameObject.activeSelf);
		Assert.Equal(Color.white, s.groundMaterial.color);
		// Rotate option 3 is stored as "90" and turns the camera panel to 90 degrees about y. Zoom
		// option 2 is "in_1" and puts the main camera at z -4.5.
		Pick("commonInfoPanelGameObject/rotateDropdown", 3);
		Assert.Equal(90f, s.cameraPanelGameObject.transform.localEulerAngles.y, 1);
		Pick("backgroundInfoPanelGameObject/zoomDropdown", 2);
		Assert.Equal(-4.5f, s.mainCameraGameObject.transform.localPosition.z, 3);

		var c = Story.talk_a[0].common_setting;
		// Every value is kept as a string, including the time, stored as "20" from option 22.
		Assert.Equal(new[] { "still_moon_320x320", "kirakira", "sea", "coin", "pier", "20", "rainy", "winter", "90", "in_1" },
			new[] { c.still, c.effect, c.bgm, c.se, c.place, c.time, c.weather, c.season, c.rotate, c.zoom });

		// realtime is the season of this month
		Pick("backgroundInfoPanelGameObject/seasonDropdown", 0);
		Assert.True(s.groundPanelGameObject.transform.Find("season/" + ThisSeason).gameObject.activeSelf);
		NoExceptions();
	}

	/// <summary>
	/// Follows one edit of slot a's words. Focusing opens the text panel, the field refuses text
	/// too tall for the bubble, style and tag choices apply to the field at once, and the end-edit
	/// and done calls write the words and style into the page.
	/// </summary>
	[Fact]
	public void TheWordsAndTheirStyleAreSavedIntoThePage()
	{
		var s = Open();
		// Focusing shows slot a's bubble and the text panel, and hides the next-page button while
		// editing.
		Run("call MakeScene.focusTextFieldFunction " + TextA);
		Assert.True(s.textInfoPanelGameObject.activeSelf);
		Assert.False(s.nextPageButtonGameObject.activeSelf);
		Assert.True(s.characterTextPanelGameObject.transform.Find("character_a").gameObject.activeSelf);

		// The value-changed callback after "Hi" records it as text that fits, which is what the
		// field returns to below.
		Run("type " + TextA + " Hi", "call MakeScene.onValueChangedTextFieldCallback " + TextA);
		// text too tall for the bubble goes back to the last that fitted
		s.text0InputField.Type("a\nb\nc");
		// The three lines replace the field's text; the callback finds them too tall and restores
		// "Hi".
		Run("call MakeScene.onValueChangedTextFieldCallback " + TextA);
		Assert.Equal("Hi", s.text0InputField.text);

		// Bold and italic together give FontStyle.BoldAndItalic. Size option 2 gives a font size
		// of 16, and colour option 1 gives the hex colour #E0533D.
		Run("call MakeScene.boldButtonCallback", "call MakeScene.italicButtonCallback");
		Pick("textInfoPanelGameObject/sizeDropdown", 2);
		Pick("textInfoPanelGameObject/colorDropdown", 1);
		var text = s.text0InputField.transform.Find("Text").GetComponent<Text>();
		Assert.Equal(FontStyle.BoldAndItalic, text.fontStyle);
		Assert.Equal(16, text.fontSize);
		// The expected colour is parsed from the same hex the page stores, so the field's colour
		// and the stored string are checked against one value.
		ColorUtility.TryParseHtmlString("#E0533D", out var red);
		Assert.Equal(red, text.color);

		// The enter callback is called before picking a tag. Option 1 appends "[name]" to the
		// text, and the dropdown then goes back to 0.
		Run("call MakeScene.tagDropdownButtonEnterCallback");
		Pick("textInfoPanelGameObject/tagDropdown", 1);
		Assert.Equal("Hi[name]", s.text0InputField.text);
		Assert.Equal(0, Drop(s.textInfoPanelGameObject, "tagDropdown").value);

		// Ending the edit and pressing done closes the text panel, brings back the next-page
		// button, and writes the text and its style into page 0.
		Run("call MakeScene.endEditTextFieldFunction " + TextA, "call MakeScene.doneTextButtonCallback");
		Assert.False(s.textInfoPanelGameObject.activeSelf);
		Assert.True(s.nextPageButtonGameObject.activeSelf);
		var page = Story.talk_a[0];
		Assert.Equal("Hi[name]", page.character_a_text);
		// The style is stored as two flags, the size 16, and the colour as its hex string.
		Assert.Equal((true, true, 16, "#E0533D"), (page.character_a_text_setting.bold, page.character_a_text_setting.italic, page.character_a_text_setting.size, page.character_a_text_setting.color));

		// the player's line keeps its own plain style
		Run("call MakeScene.changeCharacterTabFunction player");
		Write("Good morning", "MakeScene/playerTextPanelGameObject/InputField");
		Assert.Equal("Good morning", page.player_text);
		// Slot a's bold, italic and size 16 do not carry over: the player's line is stored at size
		// 13 with neither flag set.
		Assert.Equal((false, false, 13), (page.player_text_setting.bold, page.player_text_setting.italic, page.player_text_setting.size));
		NoExceptions();
	}

	/// <summary>
	/// In the develop build, the mission and present tabs each edit a list of rows, and each list
	/// is written into one string on the story. Leaving the tab and coming back reads the rows from
	/// that string.
	/// </summary>
	[Fact]
	public void MissionAndPresentAreWrittenFromTheirRows()
	{
		var s = Open(develop: true);
		Run("call MakeScene.changePhaseTabFunction mission");
		var window = s.missionPresentPanelGameObject.transform.Find("window");
		// Rows are children named fish_0, fish_1 and so on under the window.
		Dropdown Row(int i, string name) => window.Find("fish_" + i + "/" + name).GetComponent<Dropdown>();
		Assert.True(s.missionPresentPanelGameObject.activeSelf);
		Assert.Equal("Mission: what the player must bring", s.missionPresentPanelGameObject.transform.Find("Text").GetComponent<Text>().text);
		// The second row stays locked until the first is filled.
		Assert.False(Row(1, "fishDropdown").interactable);

		// The sardine option is found by its text, so the check does not depend on the list order.
		int sardine = Row(0, "fishDropdown").options.FindIndex(o => o.text == "Sardine");
		Pick("missionPresentPanelGameObject/window/fish_0/fishDropdown", sardine);
		Pick("missionPresentPanelGameObject/window/fish_0/numberDropdown", 3);
		// A fish row is written as "name,count"; number option 3 gives a count of 3.
		Assert.Equal("sardine,3", Story.mission);
		Assert.True(Row(1, "fishDropdown").interactable);
		// The cat button turns row 1 into a cat row, whose list begins with the label "Cat".
		Run("call MakeScene.missionChangeFishCatFunction MakeScene/missionPresentPanelGameObject/window/fish_1/catButton");
		Assert.Equal("Cat", Row(1, "fishDropdown").options[0].text);
		Pick("missionPresentPanelGameObject/window/fish_1/fishDropdown", 2);
		Pick("missionPresentPanelGameObject/window/fish_1/numberDropdown", 2);
		// A cat row is written as "name,cat=count", and rows are joined by '+'. Here option 2
		// gives mike, with a count of 2.
		Assert.Equal("sardine,3+mike,cat=2", Story.mission);

		// the sky keeps its one-second refresh on this tab and after it
		Run("wait 2");
		NoExceptions();

		Run("call MakeScene.changePhaseTabFunction present");
		// The present tab hides row 0's cat button.
		Assert.False(window.Find("fish_0/catButton").gameObject.activeSelf);
		Pick("missionPresentPanelGameObject/window/fish_0/fishDropdown", Row(0, "fishDropdown").options.FindIndex(o => o.text == "Saury"));
		Pick("missionPresentPanelGameObject/window/fish_0/numberDropdown", 1);
		// The present is written in the same "name,count" form into its own string, separate from
		// the mission.
		Assert.Equal("saury,1", Story.present);

		// back on the mission, its rows are read from the string
		Run("call MakeScene.changePhaseTabFunction mission");
		Assert.Equal(sardine, Row(0, "fishDropdown").value);
		// After the mission is read back, row 1's cat button is not interactable, and both of its
		// dropdowns are back at 2.
		Assert.False(window.Find("fish_1/catButton").GetComponent<Button>().interactable);
		Assert.Equal((2, 2), (Row(1, "fishDropdown").value, Row(1, "numberDropdown").value));

		// Deleting clears the mission to "" and closes the panel.
		Run("call MakeScene.deleteMissionButtonCallback");
		Assert.Equal("", Story.mission);
		Assert.False(s.missionPresentPanelGameObject.activeSelf);
		// The light's angle is zeroed by hand. After just over a second, the per-second update has
		// set x back to 90, so the refresh still runs after the panel closes.
		s.directionalLightGameObject.transform.localEulerAngles = Vector3.zero;
		Run("wait 1.1");
		Assert.Equal(90f, s.directionalLightGameObject.transform.localEulerAngles.x, 1);
		// The present has its own delete, which clears only its own string.
		Run("call MakeScene.changePhaseTabFunction present", "call MakeScene.deletePresentButtonCallback");
		Assert.Equal("", Story.present);
		NoExceptions();
	}

	/// <summary>
	/// A draft is written to ObscuredPrefs under storyDraftString as story JSON and loaded back
	/// after a relaunch.
	/// </summary>
	[Fact]
	public void ADraftIsKeptAndLoadedOnALaterStart()
	{
		var s = Open();
		// no draft yet: the story stays as it is
		Write("Unsaved");
		// With no saved draft, loading changes nothing and the unsaved text stays.
		Run("call MakeScene.loadDraftButtonCallback");
		Assert.Equal("Unsaved", s.text0InputField.text);

		Pick("backgroundInfoPanelGameObject/placeDropdown", 2);
		Write("Hello");
		Run("call MakeScene.nextPageButtonCallback");
		Write("Again");
		// The draft holds both pages, including "Again", which was written on page 2 without
		// turning past it.
		Run("call MakeScene.saveDraftButtonCallback");
		var draft = JsonUtility.FromJson<Singleton.StoryClass>(ObscuredPrefs.GetString("storyDraftString"));
		Assert.Equal(new[] { "Hello", "Again" }, draft.talk_a.Select(p => p.character_a_text));

		// The old s belongs to the closed scene, so it is replaced with the reopened one. A new
		// maker starts with an empty field.
		s = Reopen();
		Assert.Equal("", s.text0InputField.text);
		Run("call MakeScene.loadDraftButtonCallback");
		Assert.Equal(new[] { "Hello", "Again" }, Story.talk_a.Select(p => p.character_a_text));
		// Loading shows page 1 again, with its words and place option 2.
		Assert.Equal("Hello", s.text0InputField.text);
		Assert.Equal(2, Drop(s.backgroundInfoPanelGameObject, "placeDropdown").value);
		NoExceptions();
	}

	// three pages of words, ready to post
	MakeScene ThreePages()
	{
		// The player name is stored first, so the post panel can be checked for it prefilled.
		ObscuredPrefs.SetString("playerNameString", "Taro");
		var s = Open();
		Write("One");
		Run("call MakeScene.nextPageButtonCallback");
		Write("Two");
		Run("call MakeScene.nextPageButtonCallback");
		Write("Three");
		// The third page is written but not turned. Three pages meet the posting gate from the
		// first test, and share opens the post panel.
		Run("call MakeScene.shareButtonCallback");
		return s;
	}

	/// <summary>
	/// A full post: 30 fish are taken from 100, and the story goes to the server and to local
	/// storage. Its id is listed and counted, the share text and panel use that id, and a fresh run
	/// then opens the story from the link.
	/// </summary>
	[Fact]
	public void APostedStoryIsSavedListedPaidForAndShared()
	{
		var s = ThreePages();
		Assert.True(s.postPanelGameObject.activeSelf);
		Assert.Equal("Taro", s.postPanelGameObject.transform.Find("nameInputField").GetComponent<InputField>().text);
		// The post price is shown as "30". With 100 fish, the balance after sending is 100 − 30 =
		// 70.
		Assert.Equal("30", s.postPanelGameObject.transform.Find("postButton/priceTextMesh").GetComponent<TMPro.TextMeshProUGUI>().text);
		Singleton.haveFishDictionary["fish"] = 100;

		// The title is typed before sending; the wait gives the request time to finish.
		Run("type MakeScene/postPanelGameObject/titleInputField A day at sea", "call MakeScene.sendButtonCallback", "wait 1");

		// The server keeps the story under story_user with id "1", the first post. The same id
		// names the local copy, the user story list entry and the share link.
		var posted = JsonUtility.FromJson<Singleton.StoryClass>(File.ReadAllText(ServerFile("story_user", "1")));
		Assert.Equal(("A day at sea", "Taro"), (posted.title, posted.name));
		Assert.Equal(new[] { "One", "Two", "Three" }, posted.talk_a.Select(p => p.character_a_text));
		var saved = JsonUtility.FromJson<Singleton.StoryClass>(File.ReadAllText(StoryFile("user", "1")));
		Assert.Equal("A day at sea", saved.title);
		Assert.Equal("1", Singleton.userStoryList[0]);
		Assert.Equal("1", ObscuredPrefs.GetString("userStoryList"));
		Assert.Equal(70L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Equal(1, ObscuredPrefs.GetInt("makeStoryInt"));
		Assert.False(s.postPanelGameObject.activeSelf);
		Assert.True(s.sharePanelGameObject.activeSelf);
		Assert.Equal("http://app.storyapp.example/cat/?1", s.sharePanelGameObject.transform.Find("urlText").GetComponent<Text>().text);
		Assert.Equal("I wrote a story: \"A day at sea\" by Taro #CatsByTheSeaStory http://app.storyapp.example/cat/?1", SocialConnector.SocialConnector.lastText);

		// Cleared so the next check sees only what the URL share button sends.
		SocialConnector.SocialConnector.lastText = null;
		Run("call MakeScene.shareUrlButtonCallback");
		Assert.EndsWith("?1", SocialConnector.SocialConnector.lastText);

		// a friend's device opens the link in a later run of the servers
		server.Stop();
		server = GameServer.Server.Start(server.folder);
		System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(dataDir, "friend"));
		// Setting story mode "user" and the scheme value "1" before start opens story 1 in the
		// story scene. That scene fetches it into the friend folder as story/user/1.json.
		Relaunch(() => { Singleton.storyModeString = "user"; Singleton.urlSchemeString = "1"; });
		Run("wait 1");
		Assert.Equal("A day at sea", Find<StoryScene>().titlePanelGameObject.transform.Find("titleText").GetComponent<Text>().text);
		Assert.True(File.Exists(Path.Combine(dataDir, "friend", "story", "user", "1.json")));
		NoExceptions();
	}

	/// <summary>
	/// Sending is refused twice, first for a missing title and then for too few fish. Each refusal
	/// enlarges the panel that needs attention.
	/// </summary>
	[Fact]
	public void APostWithoutATitleOrEnoughFishIsNotSent()
	{
		var s = ThreePages();
		Transform Post(string name) => s.postPanelGameObject.transform.Find(name);
		Singleton.haveFishDictionary["fish"] = 100;
		Run("call MakeScene.sendButtonCallback");
		// With no title, the title field is scaled up while the money panel stays at 1.
		Assert.True(Post("titleInputField").localScale.x > 1);
		Assert.Equal(1f, Post("moneySetPanel").localScale.x);

		// The wait lets the title field settle back to scale 1 before the second try, as checked
		// below.
		Run("wait 1", "type MakeScene/postPanelGameObject/titleInputField A day at sea");
		// 29 fish is one short of the 30-fish price, so this time the money panel is the one
		// scaled up.
		Singleton.haveFishDictionary["fish"] = 29;
		Run("call MakeScene.sendButtonCallback");
		Assert.True(Post("moneySetPanel").localScale.x > 1);
		Assert.Equal(1f, Post("titleInputField").localScale.x);

		Run("wait 1");
		// Neither try wrote a story to the server, the post panel stays open, and no fish were
		// taken.
		Assert.False(File.Exists(ServerFile("story_user", "1")));
		Assert.True(s.postPanelGameObject.activeSelf);
		Assert.Equal(29L, (long)Singleton.haveFishDictionary["fish"]);
		NoExceptions();
	}

	/// <summary>
	/// With the server stopped, sending fails. An error window opens, the loading panel is hidden
	/// again, and the story is kept as a draft with its title; no fish are taken, no list entry is
	/// added and no share panel appears.
	/// </summary>
	[Fact]
	public void APostTheServerFailsKeepsADraftAndShowsTheError()
	{
		var s = ThreePages();
		Singleton.haveFishDictionary["fish"] = 100;
		server.Stop();
		Run("type MakeScene/postPanelGameObject/titleInputField A day at sea", "call MakeScene.sendButtonCallback", "wait 1");

		Assert.True(s.windowPanelGameObject.activeSelf);
		// The message is followed by a bracketed part; only its start is checked.
		Assert.StartsWith("The story could not be posted.\n[", s.windowPanelGameObject.transform.Find("window/Text").GetComponent<Text>().text);
		Assert.False(s.postPanelGameObject.transform.Find("LoadingPanel").gameObject.activeSelf);
		Assert.Equal("A day at sea", JsonUtility.FromJson<Singleton.StoryClass>(ObscuredPrefs.GetString("storyDraftString")).title);
		Assert.Equal(100L, (long)Singleton.haveFishDictionary["fish"]);
		Assert.Empty(Singleton.userStoryList);
		Assert.False(s.sharePanelGameObject.activeSelf);

		// The error's close callback hides the window.
		Run("call MakeScene.apiErrorCloseButtonCallback");
		Assert.False(s.windowPanelGameObject.activeSelf);
		NoExceptions();
	}

	/// <summary>
	/// In the develop build, the menu fetches a sheet list and writes it to develop.json. It builds
	/// the story from a chosen sheet, saves and reopens it as sheet_1.json in the data folder, and
	/// logs its lines both on screen and to the clipboard.
	/// </summary>
	[Fact]
	public void TheSpreadsheetToolsFetchBuildSaveOpenAndLogASheet()
	{
		var s = Open(develop: true);
		Run("call MakeScene.menuButtonCallback", "call MakeScene.loadGoogleButtonCallback", "wait 1");
		Assert.Contains("sheet_1", File.ReadAllText(Path.Combine(dataDir, "develop.json")));
		var sheets = Tool("tool1Panel/spreadsheetDropdown").GetComponent<Dropdown>();
		// The dropdown lists the fetched sheets after the label "Sheet".
		Assert.Equal(new[] { "Sheet", "sheet_1" }, sheets.options.Select(o => o.text));

		// Picking sheet_1 enables save and builds both phases from it: two talk_a pages, with
		// kurota on the second, and one talk_b page.
		Pick("menuButtonPanelGameObject/windowPanel/window/tool1Panel/spreadsheetDropdown", 1);
		Assert.True(Tool("tool1Panel/save").GetComponent<Button>().interactable);
		Assert.Equal(new[] { "Nice weather for fishing.", "Shall we cast a line?" }, Story.talk_a.Select(p => p.character_a_text));
		Assert.Equal("kurota", Story.talk_a[1].character_a_setting.character);
		Assert.Equal("Thank you for the fish!", Story.talk_b.Single().character_a_text);
		// After this call the editor shows page 1 of the sheet, with Kurota selected in slot a's
		// tab.
		Run("call MakeScene.menuButtonCallback button");
		Assert.Equal("Nice weather for fishing.", s.text0InputField.text);
		var tab = Drop(s.characterTabPanelGameObject, "character_a");
		Assert.Equal("Kurota", tab.options[tab.value].text);

		// saving drops an unedited last page, and keeps one that differs only in its words
		Run("call MakeScene.nextPageButtonCallback", "call MakeScene.nextPageButtonCallback");
		// The second call turns past the sheet's last page and adds an unedited third page, so
		// talk_a holds 3.
		Assert.Equal(3, Story.talk_a.Count);
		Run("call MakeScene.saveGoogleButtonCallback");
		var file = Path.Combine(dataDir, "sheet_1.json");
		var saved = JsonUtility.FromJson<Singleton.StoryClass>(File.ReadAllText(file));
		Assert.Equal(new[] { "Nice weather for fishing.", "Shall we cast a line?" }, saved.talk_a.Select(p => p.character_a_text));
		Assert.Single(saved.talk_b);
		// Saving also removes that page from the story, leaving the view on page 2 of 49: 50 less
		// talk_b's one page.
		Assert.Equal("2/49", s.pageText.text);
		Run("call MakeScene.saveGoogleButtonCallback");
		// A second save writes the same two pages.
		Assert.Equal(2, JsonUtility.FromJson<Singleton.StoryClass>(File.ReadAllText(file)).talk_a.Count);

		Run("call MakeScene.deleteFrameButtonCallback");
		Assert.Single(Story.talk_a);
		// Opening reads sheet_1.json back, restoring the page the delete removed.
		Run("call MakeScene.openGoogleButtonCallback");
		Assert.Equal(2, Story.talk_a.Count);

		Run("call MakeScene.logButtonCallback");
		Assert.True(s.logPanelGameObject.activeSelf);
		// Each page is logged as the cat's name in brackets followed by its words, with talk_b
		// after talk_a. The clipboard gets tab-separated key and text rows, beginning with an
		// empty title row.
		Assert.Equal("\n[Kurota]\nNice weather for fishing.\n\n[Kurota]\nShall we cast a line?\n\n[Kurota]\nThank you for the fish!\n\n", s.logPanelGameObject.transform.Find("Text").GetComponent<Text>().text);
		Assert.Equal("story/1/title\t\nstory/1/talk_a/0/a\tNice weather for fishing.\nstory/1/talk_a/1/a\tShall we cast a line?\nstory/1/talk_b/0/a\tThank you for the fish!\n", GUIUtility.systemCopyBuffer);
		Run("call MakeScene.logCloseButtonCallback");
		Assert.False(s.logPanelGameObject.activeSelf);

		// the next start reads the fetched sheets from develop.json
		Reopen(develop: true);
		// Two options again: the label and sheet_1.
		Assert.Equal(2, Tool("tool1Panel/spreadsheetDropdown").GetComponent<Dropdown>().options.Count);
		NoExceptions();
	}

	[Fact]
	public void AnEmptySettingOnTheNextPageKeepsWhatThePageBeforeShows()
	{
		// pages of a sheet carry no scene settings; once saved and opened again they hold empty ones
		var s = Open(develop: true);
		Run("call MakeScene.menuButtonCallback", "call MakeScene.loadGoogleButtonCallback", "wait 1");
		Pick("menuButtonPanelGameObject/windowPanel/window/tool1Panel/spreadsheetDropdown", 1);
		Run("call MakeScene.menuButtonCallback button");
		// Page 1 is set to option 2. Pages from the sheet have no place, and saving and opening
		// leave page 2's place as "".
		Pick("backgroundInfoPanelGameObject/placeDropdown", 2);
		Run("call MakeScene.saveGoogleButtonCallback", "call MakeScene.openGoogleButtonCallback");
		Assert.Equal("", Story.talk_a[1].common_setting.place);

		// Turning to page 2 keeps the dropdown on page 1's option 2 without writing it into page
		// 2, which stays "".
		Run("call MakeScene.nextPageButtonCallback");
		Assert.Equal("2/49", s.pageText.text);
		Assert.Equal(2, Drop(s.backgroundInfoPanelGameObject, "placeDropdown").value);
		Assert.Equal("", Story.talk_a[1].common_setting.place);
		Run("call MakeScene.prevPageButtonCallback");
		// Going back to page 1 shows its own stored option 2.
		Assert.Equal(2, Drop(s.backgroundInfoPanelGameObject, "placeDropdown").value);
		NoExceptions();
	}

	[Fact]
	public void LeavingGoesHomeFromTheEditor()
	{
		Open();
		// The back button leaves the maker for the home scene; the wait covers the load.
		Run("call MakeScene.prevIndexButtonCallback", "wait 3");
		Assert.Null(Find<MakeScene>());
		Assert.NotNull(Find<IndexScene>());
		NoExceptions();
	}
}
