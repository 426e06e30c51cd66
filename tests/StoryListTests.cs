/*
 * Drives the user story list (UI_story) and story links that arrive from outside the game. Stories
 * are seeded as JSON files in a user or a master folder. The userStoryList pref orders them as
 * comma-separated ids, with master ids prefixed by m, and the list's thumbnails carry those same
 * names. The facts check the header, thumbnails, sharing, the ask-then-delete flow, and the
 * ten-thumbnail window that moves while scrolling. They also check links that download, save and
 * open a story, and links that end in a load or JSON error.
 */
using System;
using System.IO;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoryListTests : GameTest
{

	/// <summary>
	/// A minimal version-1 story with two talk pages: kurota and mike on the first, mike alone on
	/// the second, and no mission or present. Tests replace "A walk" to tell stories apart.
	/// </summary>
	const string Walk = "{\"version\":1,\"title\":\"A walk\",\"name\":\"Mio\",\"talk_a\":[{\"character_a_setting\":{\"character\":\"kurota\"},\"character_b_setting\":{\"character\":\"mike\"}},{\"character_a_setting\":{\"character\":\"mike\"}}],\"mission\":\"\",\"talk_b\":[],\"present\":\"\"}";

	[Fact]
	public void TheListShowsTheStoriesAndDeletesOneAfterAsking()
	{
		// Seeds user story 5 and master story 7; the pref lists the master one as m7, with m7
		// first.
		LaterLaunch(() =>
		{
			foreach (var (mode, id) in new[] { ("user", "5"), ("master", "7") }) File.WriteAllText(StoryFile(mode, id), Walk.Replace("A walk", "Story " + id));
			ObscuredPrefs.SetString("userStoryList", "m7,5");
		});
		Run("call IndexScene.userStoryButtonCallback", "wait 1");
		var list = Find<UI_story>();
		Assert.Equal(Term("ui/story/title_story"), Text(list.headerSetGameObject, "Text"));
		// Outside delete mode, no empty text, confirm window or cancel button is showing.
		Assert.False(Active(list.scrollViewGameObject, "emptyText") || list.windowPanelGameObject.activeSelf || Active(list.headerSetGameObject, "cancelButton"));
		var thumb = list.contentsGameObject.transform.Find("5").gameObject;
		Assert.Equal("Story 5", Text(thumb, "titleText"));
		// mike comes twice, so he is first
		Assert.Equal("mike", thumb.transform.Find("cat_0/Image").GetComponent<SVGImporter.SVGImage>().vectorGraphics.name);
		// kurota appears once, so exactly two cat slots are filled and the third stays hidden.
		Assert.True(Active(thumb, "cat_1") && !Active(thumb, "cat_2"));

		// Sharing m7 formats the share term with the title, a " by " author suffix, the story
		// hashtag, and a link that ends in the list id m7.
		Run("click UI_story/contentsGameObject/m7/shareButton");
		Assert.Equal(string.Format(Term("ui/story/info_share"), "Story 7", " by Mio", Term("ui/common/hashtag_story"), "http://share.example/cat/?m7"), SocialConnector.SocialConnector.lastText);
		Run("call UI_story.searchButtonCallback");
		Assert.EndsWith(WWW.EscapeURL(Term("ui/common/hashtag_story")), Application.lastOpenedURL);
		Run("call UI_story.officialButtonCallback");
		Assert.StartsWith("https://twitter.com/", Application.lastOpenedURL);

		// In delete mode a tap on a thumbnail asks first: the header switches to the delete title
		// and the window shows the delete question.
		Run("call UI_story.deleteButtonCallback", "click UI_story/contentsGameObject/5");
		Assert.Equal(Term("ui/bottle/title_delete"), Text(list.headerSetGameObject, "Text"));
		Assert.Equal(Term("ui/story/info_delete"), Text(list.windowPanelGameObject, "window/Text"));
		// Answering no and then cancelling leaves delete mode, so the next tap on 5 opens the
		// story in user mode instead of asking.
		Run("call UI_story.deleteNoButtonCallback", "call UI_story.cancelButtonCallback", "click UI_story/contentsGameObject/5", "wait 1");
		Assert.True(InScene("StoryScene"));
		Assert.Equal("user", Singleton.storyModeString);
		Run("call StoryScene.prevButtonCallback", "wait 2", "call IndexScene.userStoryButtonCallback", "wait 1");
		list = Find<UI_story>();

		// Confirming removes the master file and drops m7 from the pref, which leaves "5".
		Run("call UI_story.deleteButtonCallback", "click UI_story/contentsGameObject/m7", "call UI_story.deleteYesButtonCallback");
		Assert.False(File.Exists(StoryFile("master", "7")));
		Assert.Equal("5", ObscuredPrefs.GetString("userStoryList"));
		// Delete mode is still on after the first removal, so a tap and yes delete the last story.
		// The empty list then shows its empty text, hides the delete button and resets the header.
		Run("click UI_story/contentsGameObject/5", "call UI_story.deleteYesButtonCallback");
		Assert.False(File.Exists(StoryFile("user", "5")));
		Assert.Equal("", ObscuredPrefs.GetString("userStoryList"));
		Assert.True(Active(list.scrollViewGameObject, "emptyText"));
		Assert.False(Active(list.headerSetGameObject, "deleteButton"));
		Assert.Equal(Term("ui/story/title_story"), Text(list.headerSetGameObject, "Text"));

		Run("call UI_story.prevButtonCallback", "wait 1");
		Assert.True(InScene("IndexScene"));
		NoExceptions();
		// The list's send button leads to MakeScene.
		Run("call IndexScene.userStoryButtonCallback", "wait 1", "call UI_story.sendButtonCallback", "wait 1");
		Assert.True(InScene("MakeScene"));
	}

	/// <summary>
	/// Names of the active thumbnails in list order, which is how the scroll fact sees which
	/// stories are laid out.
	/// </summary>
	static string[] Shown(UI_story list) => list.thumbnailStoryGameObjectList.Where(t => t.activeSelf).Select(t => t.name).ToArray();

	[Fact]
	public void PastTenStoriesTheListScrollsAndADeleteDownThereListsTheRestFromTheFirst()
	{
		// Eleven ids, one more than the ten thumbnails shown at first.
		var ids = Enumerable.Range(1, 11).Select(i => i.ToString()).ToArray();
		LaterLaunch(() =>
		{
			foreach (var id in ids) File.WriteAllText(StoryFile("user", id), Walk);
			ObscuredPrefs.SetString("userStoryList", string.Join(",", ids));
		});
		Run("call IndexScene.userStoryButtonCallback", "wait 1");
		var list = Find<UI_story>();
		Assert.Equal(ids.Take(10), Shown(list));
		// the player scrolls down a row
		list.contentsGameObject.transform.localPosition = new Vector3(0, 20.5f + 41, 0);
		Run("wait 0.1");
		Assert.Equal(ids.Skip(1), Shown(list));

		// Deleting 5 while scrolled relists from the first story, so the shown ids become 1 to 4
		// and 6 to 11, ten in all.
		Run("call UI_story.deleteButtonCallback", "click UI_story/contentsGameObject/5", "call UI_story.deleteYesButtonCallback", "wait 0.1");
		Assert.Equal(ids.Take(4).Concat(ids.Skip(5)), Shown(list));
		NoExceptions();
	}

	[Fact]
	public void AStoryLinkDownloadsTheStorySavesItListsItFirstAndOpensIt()
	{
		FirstLaunch();
		// Story 3 is placed in the server's story_user folder; the link must fetch it, save the
		// exact text locally and list it.
		File.WriteAllText(ServerFile("story_user", "3"), Walk);
		File.WriteAllText(ServerFile("story_master", "4"), Walk.Replace("A walk", "The lighthouse"));
		Relaunch(() => { Singleton.storyModeString = "user"; Singleton.urlSchemeString = "3"; });
		Run("wait 1");
		Assert.True(InScene("StoryScene"));
		Assert.Equal("A walk", Text(Find<StoryScene>().titlePanelGameObject, "titleText"));
		Assert.Equal(Walk, File.ReadAllText(StoryFile("user", "3")));
		Assert.Equal("3", ObscuredPrefs.GetString("userStoryList"));
		// the story plays to its end and goes home
		Run("wait 4", "call StoryScene.nextPageButtonCallback", "call StoryScene.nextPageButtonCallback", "wait 2");
		Assert.True(InScene("IndexScene"));
		NoExceptions();

		// A master link's id is listed with an m prefix at the front, giving m4,3, while the
		// played file name stays plain 4.
		Relaunch(() => { Singleton.storyModeString = "master"; Singleton.urlSchemeString = "4"; });
		Run("wait 1");
		Assert.True(InScene("StoryScene"));
		Assert.Equal("m4,3", ObscuredPrefs.GetString("userStoryList"));
		Assert.Equal("4", Singleton.storyFileNameString);
		NoExceptions();
	}

	[Fact]
	public void AStoryLinkThatFailsToDownloadOrIsNotJsonShowsItsError()
	{
		FirstLaunch();
		// Id 2 has no server file and id 6 is not JSON, so they fail with the load and parse
		// errors respectively; neither one is saved or listed.
		File.WriteAllText(ServerFile("story_user", "6"), "not a story");
		foreach (var (id, error) in new[] { ("2", "ERROR_LoadFile"), ("6", "ERROR_JsonParse") })
		{
			Relaunch(() => { Singleton.storyModeString = "user"; Singleton.urlSchemeString = id; });
			Run("wait 1");
			var window = Find<LoadingScene>().windowPanelGameObject;
			Assert.True(window.activeSelf);
			Assert.Equal(Term("ui/error/" + error) + "\n[" + error + "]", Text(window, "window/Text"));
			Assert.False(File.Exists(StoryFile("user", id)));
			Assert.Equal("", ObscuredPrefs.GetString("userStoryList"));
		}
		// Pressing OK on the last error window leads home.
		Run("call LoadingScene.errorWindowOkButtonCallback", "wait 0.2");
		Assert.True(InScene("IndexScene"));
	}
}
