// Stand-in for the Unity engine's WWW and WWWForm: real HTTP, and a local file for a file:// URL. GAME_SERVER_URL,
// when set, replaces the scheme and host of every other URL, so the game's servers resolve to the servers' stand-in
// (stubs/Server) on this machine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value ?? ""));
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task task;
		byte[] body;
		public string error { get; private set; }
		// frames run in simulated time without sleeping, so a reply counts as arrived by the first frame that looks for it
		public bool isDone { get { task.Wait(); return true; } }
		public string text => body == null ? "" : Encoding.UTF8.GetString(body);
		public byte[] bytes => body ?? new byte[0];
		public override bool keepWaiting => !isDone;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			var target = Redirect(url);
			task = Task.Run(async () =>
			{
				try
				{
					if (target.StartsWith("file://")) { body = System.IO.File.ReadAllBytes(new Uri(target).LocalPath); return; }
					HttpResponseMessage r = form == null
						? await client.GetAsync(target)
						: await client.PostAsync(target, new FormUrlEncodedContent(form.fields));
					body = await r.Content.ReadAsByteArrayAsync();
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
			});
		}

		internal static string Redirect(string url)
		{
			var server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(server) || !Uri.TryCreate(url, UriKind.Absolute, out var u) || u.IsFile) return url;
			return server.TrimEnd('/') + u.PathAndQuery;
		}

		public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
		public void Dispose() { }
	}
}
