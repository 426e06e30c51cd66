// Each test is a fresh launch: a new data folder, a new engine and the game's static state anew.
// Tests run one at a time, since the engine and Singleton keep static state.
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using GameServer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected readonly StringWriter output = new StringWriter();
	protected readonly Player player;
	/// <summary>A fresh game servers' stand-in for each test, its store in the test's folder.</summary>
	protected Server server;

	protected GameTest()
	{
		Directory.CreateDirectory(dataDir);
		server = Server.Start(Path.Combine(dataDir, "server"));
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
		EngineHost.Echo = false;
		EngineHost.Reset();
		player = new Player(output);
	}

	/// <summary>Runs typed commands as the example takes them.</summary>
	protected void Run(params string[] lines) { foreach (var l in lines) player.Run(l); }

	/// <summary>A first launch, after which the player is past the tutorial and has today's daily bonus, so a
	/// later launch goes straight home; prefs is the saved data that the later launches find.</summary>
	protected void FirstLaunch(Action prefs = null)
	{
		player.Start();
		Run("wait 2");
		ObscuredPrefs.SetString("dailyBonusTimeString", DateTime.Now.ToString(CultureInfo.InvariantCulture));
		ObscuredPrefs.SetInt("howto", 1);
		prefs?.Invoke();
	}

	/// <summary>A named player back on a later day (no daily bonus, no tutorial): a first launch, then the given
	/// saved data, then a new launch that reaches the home scene.</summary>
	protected void LaterLaunch(Action prefs = null)
	{
		FirstLaunch(prefs);
		Relaunch();
		Run("wait 5");
	}

	/// <summary>A new start of the app on the same data: the engine and static state begin anew;
	/// beforeStart is what the device hands the app as it opens.</summary>
	protected void Relaunch(Action beforeStart = null) { EngineHost.Reset(); beforeStart?.Invoke(); player.Start(); }

	/// <summary>A file of the servers' store (kind/id.json), as the operators see it.</summary>
	protected string ServerFile(string kind, string id) => Path.Combine(Directory.CreateDirectory(Path.Combine(server.folder, kind)).FullName, id + ".json");

	protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
	protected static bool InScene(string name) => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == name;
	protected static string Term(string term) => I2.Loc.ScriptLocalization.Get(term);
	protected static string Text(GameObject go, string path) => go.transform.Find(path).GetComponent<Text>().text;
	protected static string Mesh(GameObject go, string path) => go.transform.Find(path).GetComponent<TextMeshProUGUI>().text;
	protected static bool Active(GameObject go, string path) => go.transform.Find(path).gameObject.activeSelf;

	/// <summary>Where the example's show prints the object's collider.</summary>
	protected static string Point(GameObject go)
	{
		var p = Camera.main.WorldToScreenPoint(go.transform.position);
		return p.x.ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture);
	}

	protected void Tap(GameObject go) => Run("tap " + Point(go));

	/// <summary>The season that "realtime" stands for this month.</summary>
	protected static string ThisSeason => "winter,winter,spring,spring,spring,summer,summer,summer,autumn,autumn,autumn,winter".Split(',')[DateTime.Now.Month - 1];

	/// <summary>Where a story is kept on the device, as a download or the maker keeps it.</summary>
	protected string StoryFile(string mode, string id) => Path.Combine(Directory.CreateDirectory(Path.Combine(dataDir, "story", mode)).FullName, id + ".json");

	protected void NoExceptions() => Assert.True(EngineHost.Exceptions.Count == 0, string.Join("\n", EngineHost.Exceptions.Select(e => e.ToString())));

	public void Dispose()
	{
		server.Stop();
		try { Directory.Delete(dataDir, true); } catch (IOException) { }
	}
}
