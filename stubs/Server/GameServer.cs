// Stand-in for the game's server: an HttpListener on 127.0.0.1 with the three routes the game calls.
// GET /score/<encounter> answers the stored scores lowest first as [{"score": "<n>"}, ...];
// POST /score/<encounter> stores the posted form field "score" and answers {"status": "new_low_score"}
// when it is the lowest so far, else {"status": "ok"}; POST /metrics stores and prints the posted fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Server
{
	public class GameServer
	{
		public readonly Dictionary<string, List<long>> Scores = new Dictionary<string, List<long>>();
		public readonly List<Dictionary<string, string>> Metrics = new List<Dictionary<string, string>>();
		public string Url { get; private set; }

		private HttpListener _listener;

		public GameServer()
		{
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			Url = "http://127.0.0.1:" + port;
			_listener = new HttpListener();
			_listener.Prefixes.Add(Url + "/");
			_listener.Start();
			_listener.BeginGetContext(OnContext, null);
		}

		public void Stop()
		{
			_listener.Close();
		}

		private void OnContext(IAsyncResult ar)
		{
			HttpListenerContext ctx;
			try
			{
				ctx = _listener.EndGetContext(ar);
				_listener.BeginGetContext(OnContext, null);
			}
			catch (Exception)
			{
				return;
			}
			int status = 200;
			string reply;
			lock (this)
			{
				reply = Handle(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, ReadForm(ctx.Request));
			}
			if (reply == null)
			{
				status = 404;
				reply = "{\"status\": \"not_found\"}";
			}
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = "application/json";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		private static void Log(string line)
		{
			Console.WriteLine(line);
		}

		private string Handle(string method, string path, Dictionary<string, string> form)
		{
			if (path.StartsWith("/score/"))
			{
				string encounter = WebUtility.UrlDecode(path.Substring(7));
				List<long> list;
				if (!Scores.TryGetValue(encounter, out list))
				{
					Scores[encounter] = list = new List<long>();
				}
				if (method == "GET")
				{
					string reply = "[" + string.Join(", ", list.OrderBy(s => s).Select(s => "{\"score\": \"" + s + "\"}")) + "]";
					Log("server: GET " + path + " -> " + reply);
					return reply;
				}
				long score;
				string value;
				if (method != "POST" || !form.TryGetValue("score", out value) || !long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out score))
				{
					return null;
				}
				bool lowest = list.Count == 0 || score < list.Min();
				list.Add(score);
				string status = lowest ? "new_low_score" : "ok";
				Log("server: POST " + path + " score=" + score + " -> " + status);
				return "{\"status\": \"" + status + "\"}";
			}
			if (path == "/metrics" && method == "POST")
			{
				Metrics.Add(form);
				Log("server: metrics " + string.Join(" ", form.Select(kv => kv.Key + "=" + kv.Value)));
				return "{\"status\": \"ok\"}";
			}
			return null;
		}

		private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			if (!request.HasEntityBody)
			{
				return form;
			}
			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				body = reader.ReadToEnd();
			}
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				form[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return form;
		}
	}
}
