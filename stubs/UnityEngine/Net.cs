// Stand-in for UnityEngine's WWW and WWWForm: real HTTP in the background, file:// read from disk.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IEngineWait
	{
		static readonly HttpClient client = new HttpClient();
		public string url;
		volatile bool done;
		byte[] data;
		string err;
		AssetBundle bundle;
		Task task;

		public WWW(string url) : this(url, null, null) {}

		public WWW(string url, byte[] postData, Hashtable headers) {
			this.url = url;
			if (url.StartsWith("file://")) {
				string path = url.Substring(7);
				try { data = File.ReadAllBytes(path); }
				catch (Exception e) { err = "Couldn't open file " + path + ": " + e.Message; }
				done = true;
				return;
			}
			var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, ServerUrl(url));
			if (postData != null)
				req.Content = new ByteArrayContent(postData);
			if (headers != null) {
				foreach (DictionaryEntry h in headers) {
					string k = h.Key.ToString(), v = h.Value.ToString();
					if (!req.Headers.TryAddWithoutValidation(k, v) && req.Content != null)
						req.Content.Headers.TryAddWithoutValidation(k, v);
				}
			}
			task = Task.Run(async () => {
				try {
					using (var res = await client.SendAsync(req)) {
						data = await res.Content.ReadAsByteArrayAsync();
						if (!res.IsSuccessStatusCode)
							err = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				} catch (Exception e) {
					err = e.Message;
				}
				done = true;
			});
		}

		// GAME_SERVER_URL replaces scheme, host and port of http(s) URLs; path and query stay.
		static Uri ServerUrl(string url) {
			var uri = new Uri(url);
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(server) || (uri.Scheme != "http" && uri.Scheme != "https"))
				return uri;
			var s = new Uri(server);
			return new UriBuilder(uri) { Scheme = s.Scheme, Host = s.Host, Port = s.Port }.Uri;
		}

		public bool isDone { get { return done; } }
		// A coroutine waiting on the request waits for the response within the frame, so frame counts stay repeatable.
		public bool keepWaiting {
			get {
				// This blocks the calling thread until the HTTP response arrives, unlike Unity's
				// WWW, which never blocks a caller.
				if (task != null)
					task.Wait();
				return !done;
			}
		}
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }

		public AssetBundle assetBundle {
			get {
				if (bundle == null && done && err == null)
					bundle = AssetBundle.FromBytes(data);
				return bundle;
			}
		}
	}

	public class WWWForm
	{
		StringBuilder body = new StringBuilder();

		public void AddField(string fieldName, string value) {
			if (body.Length > 0)
				body.Append('&');
			body.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value));
		}

		public Hashtable headers {
			get {
				var h = new Hashtable();
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
	}
}
