// Stand-in for the game's web servers: one HttpListener on 127.0.0.1 serves every path the game calls and answers
// from what was posted to it (kept in memory, a fresh store per start). The replies are in the forms the callers read:
// - POST /api/soc/index.php
//     mode=save key=bottle json=...        keeps the bottle, "OK"
//     mode=load key=bottle                 a kept bottle, drawn at random: its JSON, "[id]", its id; none kept: 404
//     mode=save key=story_<mode> json=...  keeps the story, replies its new id (served at /o/soc_story_<mode>/<id>.json)
//     id=<userId> alone                    compensation: the compensations table (userId -> amount and limit, empty
//                                          unless a test fills it) gives "ok:{"amount":..,"limit":..}", else
//                                          "ng:{"data":"none"}" (the caller shows term ui/setting/compensation/none)
// - GET /o/soc_story_<mode>/<id>.json      the kept story, else 404
// - POST /api/cloud/index.php              mode=save key=soc id json: keeps it, "OK"; mode=load key=soc id: "OK" when
//                                          that id has kept data, else 404
// - GET /macros/s/<script>/exec            the spreadsheet script: the sheets of the data file Server/sheets.json
// Anything else: 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;

namespace GameServer
{
	public class Server
	{
		public class Compensation { public string amount; public string limit; }

		/// <summary>Compensations per userId; empty by default.</summary>
		public readonly Dictionary<string, Compensation> compensations = new Dictionary<string, Compensation>();
		/// <summary>Kept bottles: id -> JSON as posted.</summary>
		public readonly Dictionary<int, string> bottles = new Dictionary<int, string>();
		/// <summary>Kept stories: "user"/"master" + "/" + id -> JSON as posted.</summary>
		public readonly Dictionary<string, string> stories = new Dictionary<string, string>();
		/// <summary>Kept cloud saves: userId -> JSON as posted.</summary>
		public readonly Dictionary<string, string> clouds = new Dictionary<string, string>();

		readonly HttpListener listener = new HttpListener();
		readonly Random random = new Random();
		int nextId = 1;

		public string Url { get; private set; }

		/// <summary>Starts a fresh server on a free loopback port.</summary>
		public static Server Start()
		{
			var tcp = new TcpListener(IPAddress.Loopback, 0);
			tcp.Start();
			int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
			tcp.Stop();
			var server = new Server { Url = "http://127.0.0.1:" + port };
			server.listener.Prefixes.Add(server.Url + "/");
			server.listener.Start();
			server.listener.BeginGetContext(server.Serve, null);
			return server;
		}

		public void Stop() { listener.Close(); }

		void Serve(IAsyncResult result)
		{
			HttpListenerContext context;
			try { context = listener.EndGetContext(result); listener.BeginGetContext(Serve, null); }
			catch (Exception) { return; }
			string reply;
			lock (this) reply = Answer(context.Request);
			var bytes = Encoding.UTF8.GetBytes(reply ?? "");
			context.Response.StatusCode = reply == null ? 404 : 200;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		// the reply's body, or null for 404
		string Answer(HttpListenerRequest request)
		{
			string path = request.Url.AbsolutePath;
			var form = HttpUtility.ParseQueryString(request.HasEntityBody ? new StreamReader(request.InputStream).ReadToEnd() : "");
			string mode = form["mode"], key = form["key"], json = form["json"];

			if (path == "/api/soc/index.php")
			{
				if (mode == null && form["id"] != null)
				{
					if (!compensations.TryGetValue(form["id"], out var c)) return "ng:{\"data\":\"none\"}";
					return "ok:{\"amount\":\"" + c.amount + "\",\"limit\":\"" + c.limit + "\"}";
				}
				if (key == "bottle" && mode == "save" && json != null) { bottles[nextId++] = json; return "OK"; }
				if (key == "bottle" && mode == "load")
				{
					if (bottles.Count == 0) return null;
					var ids = new List<int>(bottles.Keys);
					int id = ids[random.Next(ids.Count)];
					return bottles[id] + "[id]" + id;
				}
				if ((key == "story_user" || key == "story_master") && mode == "save" && json != null)
				{
					int id = nextId++;
					stories[key.Substring(6) + "/" + id] = json;
					return id.ToString();
				}
				return null;
			}
			if (path.StartsWith("/o/soc_story_") && path.EndsWith(".json"))
			{
				stories.TryGetValue(path.Substring(13, path.Length - 18), out var story);
				return story;
			}
			if (path == "/api/cloud/index.php" && key == "soc" && form["id"] != null)
			{
				if (mode == "save" && json != null) { clouds[form["id"]] = json; return "OK"; }
				if (mode == "load") return clouds.ContainsKey(form["id"]) ? "OK" : null;
				return null;
			}
			if (path.StartsWith("/macros/s/") && path.EndsWith("/exec"))
				return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Server", "sheets.json"));
			return null;
		}
	}
}
