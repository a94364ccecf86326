// Stand-in for the CI HTTP helper: real HTTP through HttpClient. POST sends the fields as a form;
// Send runs any method and queues its callback, which a hidden runner object ("CI.Request", kept
// across levels) calls from its Update on the main loop. A failed request ends with empty
// responseData. Host hook: Request.WaitAll(ms) blocks until no request is in flight.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace CI {
	public class RequestState {
		public volatile bool isDone;
		public object responseData;
	}

	public class Request {
		private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		private static readonly ConcurrentQueue<Action> _callbacks = new ConcurrentQueue<Action>();
		private static int _pending;
		private static RequestRunner _runner;
		public RequestState requestState = new RequestState();

		public void POST(string url, Hashtable data) {
			List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
			foreach (DictionaryEntry e in data)
				fields.Add(new KeyValuePair<string, string>(e.Key.ToString(), Convert.ToString(e.Value, CultureInfo.InvariantCulture)));
			Start(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(fields) }, null);
		}

		public void Send(string url, string method, bool isAsync, Action<Request> callback) {
			if (_runner == null)
				_runner = new GameObject("CI.Request").AddComponent<RequestRunner>();
			Start(new HttpRequestMessage(new HttpMethod(method.ToUpperInvariant()), url), callback);
		}

		void Start(HttpRequestMessage message, Action<Request> callback) {
			Interlocked.Increment(ref _pending);
			Task.Run(async () => {
				string body = "";
				try {
					using (HttpResponseMessage resp = await _client.SendAsync(message))
						body = await resp.Content.ReadAsStringAsync();
				} catch (Exception ex) {
					Console.Error.WriteLine("[http] " + message.Method + " " + message.RequestUri + " failed: " + ex.Message);
				}
				requestState.responseData = body;
				requestState.isDone = true;
				if (callback != null)
					_callbacks.Enqueue(() => callback(this));
				Interlocked.Decrement(ref _pending);
			});
		}

		public static bool WaitAll(int timeoutMs) {
			return SpinWait.SpinUntil(() => Volatile.Read(ref _pending) == 0, timeoutMs);
		}

		internal static void RunCallbacks() {
			Action a;
			while (_callbacks.TryDequeue(out a))
				a();
		}
	}

	public class RequestRunner : MonoBehaviour {
		void Awake() {
			DontDestroyOnLoad(gameObject);
		}

		void Update() {
			Request.RunCallbacks();
		}
	}
}
