// Stand-in for the game's web servers: one HttpListener on 127.0.0.1 serves every path the game calls and answers
// from what was posted to it. It keeps that in files under a folder of its own, which outlives a run: $GAME_SERVER_DIR,
// by default game-server beside the game data. The replies are in the forms the callers read:
// - POST /api/soc/index.php
//     mode=save key=bottle json=...        keeps the bottle (bottle/<id>.json), "OK"
//     mode=load key=bottle                 a kept bottle, drawn at random: its JSON, "[id]", its id; none kept: 404
//     mode=save key=story_<mode> json=...  keeps the story (story_<mode>/<id>.json), replies its new id
//     id=<userId> alone                    compensation: what the operators put in compensation/<userId>.json
//                                          ({"amount":"300","limit":"..."}) gives "ok:" and that, else
//                                          "ng:{"data":"none"}" (the caller shows term ui/setting/compensation/none)
// - GET /o/soc_story_<mode>/<id>.json      the kept story, else 404
// - POST /api/cloud/index.php              mode=save key=soc id json: keeps it (cloud/<id>.json), "OK"; mode=load
//                                          key=soc id: "OK" when that id has kept data, else 404
// - GET /macros/s/<script>/exec            the spreadsheet script: the sheets of the data file Server/sheets.json
// Anything else: 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;

namespace GameServer
{
	public class Server
	{
		/// <summary>The folder that keeps what was posted, and what the operators put there.</summary>
		public readonly string folder;

		readonly HttpListener listener = new HttpListener();
		readonly Random random = new Random();

		Server(string folder) { this.folder = folder; }

		public string Url { get; private set; }

		/// <summary>Starts the server on a free loopback port, keeping its store in that folder (by default
		/// $GAME_SERVER_DIR, else game-server beside the game data).</summary>
		public static Server Start(string folder = null)
		{
			folder ??= Environment.GetEnvironmentVariable("GAME_SERVER_DIR");
			if (string.IsNullOrEmpty(folder)) folder = Path.Combine(Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(UnityEngine.Application.persistentDataPath)), "game-server");
			var tcp = new TcpListener(IPAddress.Loopback, 0);
			tcp.Start();
			int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
			tcp.Stop();
			var server = new Server(folder) { Url = "http://127.0.0.1:" + port };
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
					var compensation = Kept("compensation", form["id"]);
					return compensation == null ? "ng:{\"data\":\"none\"}" : "ok:" + compensation.Trim();
				}
				if (key == "bottle" && mode == "save" && json != null) { Keep("bottle", json); return "OK"; }
				if (key == "bottle" && mode == "load")
				{
					var ids = Ids("bottle");
					if (ids.Count == 0) return null;
					int id = ids[random.Next(ids.Count)];
					return Kept("bottle", id.ToString()) + "[id]" + id;
				}
				if ((key == "story_user" || key == "story_master") && mode == "save" && json != null) return Keep(key, json);
				return null;
			}
			if (path.StartsWith("/o/soc_story_") && path.EndsWith(".json"))
			{
				var story = path.Substring(13, path.Length - 18).Split('/');
				return story.Length == 2 ? Kept("story_" + story[0], story[1]) : null;
			}
			if (path == "/api/cloud/index.php" && key == "soc" && form["id"] != null)
			{
				if (mode == "save" && json != null) { Keep("cloud", json, form["id"]); return "OK"; }
				if (mode == "load") return Kept("cloud", form["id"]) != null ? "OK" : null;
				return null;
			}
			if (path.StartsWith("/macros/s/") && path.EndsWith("/exec"))
				return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Server", "sheets.json"));
			return null;
		}

		// the ids kept of a kind (bottle, story_user, ...): the names of its files
		List<int> Ids(string kind)
		{
			var dir = Path.Combine(folder, kind);
			if (!Directory.Exists(dir)) return new List<int>();
			return Directory.GetFiles(dir, "*.json").Select(f => int.TryParse(Path.GetFileNameWithoutExtension(f), out var id) ? id : 0).Where(id => id > 0).ToList();
		}

		// keeps the JSON under that id of its kind, else under the next one
		string Keep(string kind, string json, string id = null)
		{
			id ??= (Ids(kind).DefaultIfEmpty(0).Max() + 1).ToString();
			File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(folder, kind)).FullName, id + ".json"), json);
			return id;
		}

		string Kept(string kind, string id)
		{
			var file = Path.Combine(folder, kind, id + ".json");
			return File.Exists(file) ? File.ReadAllText(file) : null;
		}
	}
}
