// Stand-in for Unity's WWW and WWWForm: the request completes in the constructor. file:// reads the
// disk; http(s) goes through HttpClient, sent to StandInHost.ServerUrl (keeping path and query) when set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}

	public sealed class WWW : IDisposable
	{
		/// <summary>
		/// Each request gives up after 30 s in this stub, whereas Unity's WWW sets no timeout of
		/// its own and waits until the request finishes.
		/// </summary>
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		public string url { get; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string error { get; private set; }
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
		public bool isDone => true;
		public float progress => 1f;
		public int size => bytes.Length;
		public string text => error != null ? "" : new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd();

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			try {
				if (string.IsNullOrEmpty(url))
					error = "URL is empty";
				else if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
					ReadFile(url.Substring(7));
				else
					Request(form);
			} catch (Exception e) {
				error = e.Message;
			}
			if (error != null)
				bytes = new byte[0];
		}

		void ReadFile(string path)
		{
			if (Path.DirectorySeparatorChar == '\\' && path.Length > 2 && path[0] == '/' && path[2] == ':')
				path = path.Substring(1);
			if (File.Exists(path))
				bytes = File.ReadAllBytes(path);
			else
				error = "Couldn't open file " + path;
		}

		void Request(WWWForm form)
		{
			var target = new Uri(url);
			if (!string.IsNullOrEmpty(StandInHost.ServerUrl)) {
				var server = new Uri(StandInHost.ServerUrl);
				target = new UriBuilder(target) { Scheme = server.Scheme, Host = server.Host, Port = server.Port }.Uri;
			}
			var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, target);
			if (form != null)
				request.Content = new FormUrlEncodedContent(form.fields);
			using (var response = http.Send(request)) {
				foreach (var h in response.Headers)
					responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				foreach (var h in response.Content.Headers)
					responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				responseHeaders["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
				if (!response.IsSuccessStatusCode) {
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
					return;
				}
				var buffer = new MemoryStream();
				response.Content.ReadAsStream().CopyTo(buffer);
				bytes = buffer.ToArray();
			}
		}

		public Texture2D texture {
			get {
				var t = new Texture2D(8, 8) { name = Path.GetFileNameWithoutExtension(url) };
				t.LoadImage(bytes);
				return t;
			}
		}

		public AudioClip GetAudioClip() => AudioClip.FromBytes(Path.GetFileNameWithoutExtension(url), bytes);

		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

		// The response stays readable: there is no native request to release.
		public void Dispose() { }
	}
}
