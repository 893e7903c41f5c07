// Stand-in for the Unity engine: WWW and WWWForm over HttpClient. The game's URLs stay as written; the
// GAME_SERVER setting (e.g. http://127.0.0.1:8123) sends every request to that local server, with the
// original host as the first part of the path. Without it nothing leaves this machine: requests to other
// hosts fail as if offline. Written for this project from how the game's scripts call it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		/// Where the game's servers are: the GAME_SERVER setting unless the host sets it.
		public static string Server = Environment.GetEnvironmentVariable("GAME_SERVER");

		readonly Task _request;
		byte[] _bytes = new byte[0];
		string _error;
		Dictionary<string, string> _headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			string target = MapUrl(url);
			if (target == null)
			{
				_error = "Could not resolve host: no network for " + url;
				_request = Task.CompletedTask;
				return;
			}
			var message = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
			message.Headers.ConnectionClose = true;
			if (postData != null)
			{
				message.Content = new ByteArrayContent(postData);
				message.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
				foreach (var h in headers)
					if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
						message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
			_request = Send(message);
		}

		/// The URL as it is sent: loopback addresses as they are, other hosts to the local server.
		public static string MapUrl(string url)
		{
			var uri = new Uri(url);
			if (uri.IsLoopback) return url;
			if (string.IsNullOrEmpty(Server)) return null;
			return Server.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery;
		}

		async Task Send(HttpRequestMessage message)
		{
			try
			{
				using (HttpResponseMessage response = await Client.SendAsync(message).ConfigureAwait(false))
				{
					_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					var headers = new Dictionary<string, string>();
					foreach (var h in response.Headers.Concat(response.Content.Headers))
						headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					headers["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
					_headers = headers;
					if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception)
			{
				_error = "Cannot connect to destination host";
			}
		}

		public string url { get; private set; }
		public bool isDone { get { return _request.IsCompleted; } }
		public string error { get { return isDone ? _error : null; } }
		public byte[] bytes { get { return isDone ? _bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get { return isDone ? _headers : new Dictionary<string, string>(); } }

		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }

		/// The coroutine waiting on it resumes in the frame after the answer came: the engine waits for it
		/// here, so a run's frames don't depend on the network's speed.
		internal bool WaitDone()
		{
			try { _request.Wait(TimeSpan.FromSeconds(15)); } catch (AggregateException) { }
			return true;
		}

		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
		}
	}
}
