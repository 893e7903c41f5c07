// Stand-in for the game's servers: a small HTTP server on 127.0.0.1 that serves files from a folder laid out as
// <folder>/<host>/<path> (the WWW stand-in sends http://host/path?query to {Url}/host/path?query; the query is
// ignored) and accepts every POST with 200 "{}", keeping what it got. Written for this project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

public class LocalServer : IDisposable
{
	readonly string _folder;
	readonly HttpListener _listener = new HttpListener();
	readonly List<string> _requests = new List<string>();
	readonly List<string> _posts = new List<string>();

	/// Called (on a server thread) with one line for each request served: "GET /host/path 200", "POST /host/path body".
	public event Action<string> Served;

	/// Writes each line to the console too (default true).
	public bool Echo = true;

	public LocalServer(string folder, int port = 0)
	{
		_folder = Path.GetFullPath(folder);
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Url = "http://127.0.0.1:" + port;
		_listener.Prefixes.Add(Url + "/");
	}

	/// Where it listens, e.g. "http://127.0.0.1:54321" (no trailing slash): the value for GAME_SERVER.
	public string Url { get; private set; }

	/// Every request served, as "METHOD /host/path?query STATUS".
	public List<string> Requests { get { lock (_requests) return new List<string>(_requests); } }

	/// Every POST accepted, as "/host/path?query body".
	public List<string> Posts { get { lock (_posts) return new List<string>(_posts); } }

	public void Start()
	{
		_listener.Start();
		Task.Run(Loop);
	}

	public void Stop()
	{
		if (_listener.IsListening) _listener.Stop();
	}

	public void Dispose()
	{
		Stop();
		_listener.Close();
	}

	async Task Loop()
	{
		while (_listener.IsListening)
		{
			HttpListenerContext context;
			try { context = await _listener.GetContextAsync().ConfigureAwait(false); }
			catch (Exception) { return; } // stopped
			try { Handle(context); }
			catch (Exception e) { Log("error " + e.Message); }
			finally { try { context.Response.Close(); } catch (Exception) { } }
		}
	}

	void Handle(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		HttpListenerResponse response = context.Response;
		string target = request.Url.PathAndQuery;
		response.Headers.Set("Date", DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture));
		byte[] body;
		if (request.HttpMethod == "POST")
		{
			string posted;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) posted = reader.ReadToEnd();
			lock (_posts) _posts.Add(target + " " + posted);
			body = Encoding.UTF8.GetBytes("{}");
			response.ContentType = "application/json";
			Log("POST " + target + " " + posted);
		}
		else
		{
			string file = Path.GetFullPath(Path.Combine(_folder, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/')));
			if (!file.StartsWith(_folder + Path.DirectorySeparatorChar) || !File.Exists(file))
			{
				response.StatusCode = 404;
				body = Encoding.UTF8.GetBytes("Not found: " + request.Url.AbsolutePath);
				response.ContentType = "text/plain";
			}
			else
			{
				body = File.ReadAllBytes(file);
				response.Headers.Set("ETag", "\"" + Convert.ToHexString(SHA1.HashData(body)).Substring(0, 16).ToLowerInvariant() + "\"");
				string ext = Path.GetExtension(file).ToLowerInvariant();
				response.ContentType = ext == ".json" ? "application/json" : ext == ".png" ? "image/png" : "text/plain";
			}
			Log(request.HttpMethod + " " + target + " " + response.StatusCode);
		}
		lock (_requests) _requests.Add(request.HttpMethod + " " + target + " " + response.StatusCode);
		response.ContentLength64 = body.Length;
		if (request.HttpMethod != "HEAD") response.OutputStream.Write(body, 0, body.Length);
	}

	void Log(string line)
	{
		if (Echo) Console.WriteLine("[server stand-in] " + line);
		Served?.Invoke(line);
	}
}
