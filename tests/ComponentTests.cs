// The small components, each on an object made as a scene carries it (a component a script asks for is
// filled as the designer left it), or in the scene that carries it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class ComponentTests : GameTest
{
	/// <summary>
	/// Maps angles from 0..360 to -180..180, for example 326 to -34, so that wing angles on either
	/// side of zero compare by sign.
	/// </summary>
	static float Signed(float angle) => angle > 180 ? angle - 360 : angle;

	// the values a reading takes frame by frame over that many seconds
	static List<T> Watch<T>(float seconds, System.Func<T> read)
	{
		var seen = new List<T>();
		for (var end = Time.time + seconds; Time.time < end;) { EngineHost.RunFrame(); seen.Add(read()); }
		return seen;
	}

	[Fact]
	public void ResetCameraPutsEveryActiveMeshVertexOfTheTargetsInView()
	{
		var cam = new GameObject("Main Camera").GetComponent<SetCamPos>();
		cam.transform.eulerAngles = new Vector3(30, 45, 0);
		var target = new GameObject("park");
		target.transform.position = new Vector3(5, 0, 3);
		target.GetComponent<MeshFilter>().mesh.vertices = new[] { new Vector3(-4, 0, -4), new Vector3(4, 0, 4), new Vector3(4, 2, -4) };
		var part = target.transform.Find("tree");
		part.localPosition = new Vector3(0, 0, 6);
		part.GetComponent<MeshFilter>().mesh.vertices = new[] { new Vector3(0, 5, 0), new Vector3(-1, 0, 1) };
		var hidden = target.transform.Find("hidden");
		hidden.GetComponent<MeshFilter>().mesh.vertices = new[] { new Vector3(100, 100, 100) };
		// The inactive child has a far-off vertex; if the camera counted it, it would back away
		// and no listed point would touch an edge.
		hidden.gameObject.SetActive(false);
		cam.targetObject = new[] { target };

		cam.resetCameraFunction();

		var camera = cam.GetComponent<Camera>();
		var points = new[] { (target.transform, new Vector3(-4, 0, -4)), (target.transform, new Vector3(4, 0, 4)), (target.transform, new Vector3(4, 2, -4)), (part, new Vector3(0, 5, 0)), (part, new Vector3(-1, 0, 1)) }
			.Select(p => camera.WorldToScreenPoint(p.Item1.TransformPoint(p.Item2))).ToArray();
		foreach (var p in points)
		{
			// Each point lies in front of the near plane and within the screen, with half a pixel
			// to spare.
			Assert.True(p.z > camera.nearClipPlane);
			Assert.InRange(p.x, -0.5f, Screen.width + 0.5f);
			Assert.InRange(p.y, -0.5f, Screen.height + 0.5f);
		}
		// as close as it may: some point touches an edge of the screen
		Assert.Contains(points, p => new[] { p.x, p.y, Screen.width - p.x, Screen.height - p.y }.Min() < 1);
		NoExceptions();
	}

	[Fact]
	public void TheSeagullBobsUpAndDownAndFlapsBothWings()
	{
		var gull = new GameObject("kamome");
		gull.transform.localPosition = new Vector3(0, 10, 0);
		var left = gull.transform.Find("left");
		var right = gull.transform.Find("right");
		gull.GetComponent<Kamome>();

		// Each frame records the height, the left wing's angle and the right wing's angle.
		var frames = Watch(6, () => (gull.transform.localPosition.y, Signed(left.localEulerAngles.z), Signed(right.localEulerAngles.z)));

		// up one or two units and back down, the wings out to 34 degrees and back
		var top = frames.Max(f => f.Item1);
		Assert.Contains(Mathf.Round(top), new[] { 11f, 12f });
		// After its highest point the gull drops back to its start height of 10.
		Assert.Equal(10f, frames.SkipWhile(f => f.Item1 < top).Min(f => f.Item1), 3);
		Assert.Equal(-34f, frames.Min(f => f.Item2), 2);
		Assert.Equal(34f, frames.Max(f => f.Item3), 2);
		// After the left wing reaches about -34 degrees, it later comes back to about 0.
		Assert.Contains(frames.SkipWhile(f => f.Item2 > -33.9f), f => f.Item2 > -0.1f);
		NoExceptions();
	}

	[Fact]
	public void TheLoadingIconSpinsAndCountsItsDots()
	{
		var loading = new GameObject("loading");
		var text = loading.transform.Find("TextMesh").GetComponent<TMPro.TextMeshProUGUI>();
		text.text = "LOADING";
		var icon = loading.transform.Find("icon");
		icon.GetComponent<LoadingIcon>();

		var texts = Watch(1.4f, () => text.text);

		// Keeps only the frames where the text changed, so the dot cycle can be compared
		// regardless of frame rate.
		var changes = texts.Where((t, i) => i == 0 || t != texts[i - 1]).ToArray();
		Assert.Equal(new[] { "LOADING.", "LOADING..", "LOADING...", "LOADING", "LOADING." }, changes);
		// The icon turns -3 degrees each frame: for example 100 frames give -300, which wraps to
		// 60.
		Assert.Equal(Mathf.Repeat(-3f * texts.Count, 360), icon.localEulerAngles.z, 1);
		NoExceptions();
	}

	[Fact]
	public void TheFrostedPanelScrollsItsImagesAndFadesOutOfTheWay()
	{
		var panel = new GameObject("contentsLoadPanel");
		var image0 = panel.transform.Find("Image_0");
		var image1 = panel.transform.Find("Image_1");
		image1.localPosition = new Vector3(0, 20, 0);
		panel.GetComponent<AwaBackground>().scrollBool = true;

		// the first image goes 155.5 up in 16 s, the second in 32 s, over and over
		Run("wait 8");
		// Halfway through its 16 s cycle the first image has risen 77.75. The second, starting at
		// 20, has risen 38.875 in a quarter of its 32 s cycle.
		Assert.InRange(image0.localPosition.y, 155.5f / 2 - 1, 155.5f / 2 + 1);
		Assert.InRange(image1.localPosition.y, 20 + 155.5f / 4 - 1, 20 + 155.5f / 4 + 1);
		Run("wait 9");
		// At 17 s the first image has wrapped and is 1 s into a new cycle, at 155.5 / 16 ≈ 9.7.
		Assert.InRange(image0.localPosition.y, 155.5f / 16 - 1, 155.5f / 16 + 1);

		panel.GetComponent<AwaBackground>().fadeOutFunction();
		Run("wait 0.2");
		// Midway through the fade, the alpha is strictly between opaque and clear. Once the fade
		// finishes, the panel is deactivated.
		Assert.InRange(panel.GetComponent<CanvasGroup>().alpha, 0.05f, 0.95f);
		Run("wait 0.3");
		Assert.Equal(0f, panel.GetComponent<CanvasGroup>().alpha);
		Assert.False(panel.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void TheMarkerTurnsClearAfterFourSeconds()
	{
		var marker = new GameObject("marker");
		var material = marker.GetComponent<MeshRenderer>().material;
		marker.GetComponent<ArMarkerFadeOut>();

		Run("wait 3.9");
		// Still fully opaque just before four seconds; shortly after, the material is clear white.
		Assert.Equal(1f, material.color.a);
		Run("wait 0.2");
		Assert.Equal(new Color(1, 1, 1, 0), material.color);
		NoExceptions();
	}

	[Fact]
	public void TheCanvasBoundsStretchThePanelsOverTheScreenWhenItsSizeChanges()
	{
		var bounds = new GameObject("Canvas").GetComponent<SetCanvasBounds>();
		var safe = (RectTransform)bounds.transform.Find("SafeArea");
		bounds.panel = new[] { safe };
		var width = Screen.width;
		try
		{
			Run("wait 0.1");
			Assert.Equal(Vector2.zero, safe.anchorMin);
			Assert.Equal(Vector2.one, safe.anchorMax);

			safe.anchorMin = new Vector2(0.1f, 0.1f);
			Run("wait 0.1");
			// The bounds are not reapplied each frame: an anchor changed by hand stays until the
			// screen's size changes.
			Assert.Equal(new Vector2(0.1f, 0.1f), safe.anchorMin);
			Screen.width = 1125;
			Run("wait 0.1");
			Assert.Equal(Vector2.zero, safe.anchorMin);
		}
		finally { Screen.width = width; }
		NoExceptions();
	}

	[Fact]
	public void TheFishOfTheHomeSceneKeepFacingTheCamera()
	{
		player.Start();
		Run("wait 3");
		var camera = Find<IndexScene>().mainCameraGameObject.transform;
		camera.position = new Vector3(3, 8, -12);
		Run("wait 0.1");

		var fish = Object.FindObjectsOfType<Fish>().Where(f => f.enabled).ToArray();
		Assert.NotEmpty(fish);
		foreach (var f in fish)
			Assert.True(Vector3.Distance((camera.position - f.transform.position).normalized, f.transform.forward) < 1e-3f, f.name);
		NoExceptions();
	}

	[Fact]
	public void TheCatSwapsItsRodAsItFallsAsleepAndWakesAndCastsWithASound()
	{
		var cat = new GameObject("kurota");
		var animator = cat.GetComponent<Animator>();
		// The rod-swapping behaviour is attached to the animator before any state is played.
		animator.behaviours.Add(ScriptableObject.CreateInstance<catAnimation>());
		var handRod = cat.transform.Find("metarig/hips/spine/chest/shoulder_R/upper_arm_R/forearm_R/hand_R/props/sao").gameObject;
		var groundRod = cat.transform.Find("sao").gameObject;
		groundRod.SetActive(false);

		animator.Play("sit_sleeping_1 0");
		Assert.False(handRod.activeSelf);
		Assert.True(groundRod.activeSelf);
		animator.Play("sit_sleeping_2 0");
		Assert.True(groundRod.activeSelf);
		animator.Play("sit_raise_rod_finish");
		Assert.True(handRod.activeSelf);
		Assert.False(groundRod.activeSelf);

		animator.Play("sit_throw_rod 0 0");
		// Casting plays the throw sound once; the repeat cast below, made while the work timer
		// runs, adds no second entry.
		Assert.Single(EngineHost.Log, "[audio] play sao_throw");
		// no sound while the work timer runs
		Singleton.timerWorkingBool = true;
		animator.Play("sit_wait_rod_1");
		animator.Play("sit_throw_rod 0 0");
		Assert.Single(EngineHost.Log, "[audio] play sao_throw");
		NoExceptions();
	}

	[Fact]
	public void TheTyperTypesOneCharacterAFrameAndTakesItBackOff()
	{
		var typer = new GameObject("message").GetComponent<Typer>();

		// "¥n" in the text is typed as a line break.
		typer.StartTyping("Hi¥nyou");
		var typed = Watch(0.3f, () => typer.textComp.text);
		// Distinct is used because one text can last several frames.
		Assert.Equal(new[] { "H", "Hi", "Hi\n", "Hi\ny", "Hi\nyo", "Hi\nyou" }, typed.Distinct());

		typer.StartCoroutine(typer.TypeOff());
		var erased = Watch(0.3f, () => typer.textComp.text);
		Assert.Equal(new[] { "Hi\nyo", "Hi\ny", "Hi\n", "Hi", "H", "" }, erased.Distinct());
		NoExceptions();
	}

	[Fact]
	public void AClickRaisesTheHandlersEventWithItsObject()
	{
		var button = new GameObject("catButton");
		var handler = button.GetComponent<ClickHandler>();
		var clicked = new List<GameObject>();
		handler.AddClickHandler(clicked.Add);

		handler.OnPointerClick(new PointerEventData());

		Assert.Equal(new[] { button }, clicked);
	}

	[Fact]
	public void TheExampleLogsItsThreeMessagesAndTheRemoteLoggerSendsThemOnlyWhenOn()
	{
		var before = RemoteLogger.received.Count;
		new GameObject("logger").GetComponent<ExampleScript>();
		Run("wait 0.1");
		// The count is taken from before the object, since the received list is shared across
		// tests.
		Assert.Equal(new[] { "[remote log] on", "Test - Log", "Warning: Test - Warning", "Error: Test - Error" }, RemoteLogger.received.Skip(before));

		before = RemoteLogger.received.Count;
		new GameObject("quiet logger").GetComponent<ExampleScript>().remoteLogger = false;
		Run("wait 0.1");
		Assert.Equal(before, RemoteLogger.received.Count);
		// The quiet object still logs its error locally: the engine log holds the error from both
		// objects.
		Assert.Equal(2, EngineHost.Log.Count(l => l == "Error: Test - Error"));
	}
}
