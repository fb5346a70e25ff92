// Stand-in for the game's server: the API calls GameServerApi makes, the content zips and the licence-key URL, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;

namespace GameServer
{
	public class Server : IDisposable
	{
		// The password the client passes to ZipUtil (DownloadManager.unzip_withDefPass), as written there.
		public const string ZipPassword = "ZIP_PASSWORD_PLACEHOLDER";
		// Phrases of the course the client asks for (1680).
		const int CoursePhrases = 1680;

		public class Word
		{
			public int pkidx, idx, level, grade;
			public string word_en, word_jp, snd_en, snd_jp, img_name, speech_eng;
		}

		static readonly JsonSerializerOptions JsonOpts = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly string[] Apis = { "login", "loginonlypassword", "getuserinfo", "insertusergamestatus", "insertusertotalrecord",
			"upgrade_member_new", "getcontentsinfo", "getfav", "addfav", "removefav", "getdownloadinfo", "key_load.php" };
		static readonly HashSet<string> CommonFields = new HashSet<string> { "device", "device_name", "macaddr", "ver", "ver_code", "course", "version", "vercode", "account", "pwd" };
		static readonly byte[] SilentWav = MakeWav(), BlankPng = MakePng();

		// Server state, readable by tests: accounts by id (the profile fields of the user node plus id/password),
		// favourites (pkidx in order of adding) and the total records and game statuses received, per account id.
		public readonly Dictionary<string, JsonObject> Accounts = new Dictionary<string, JsonObject>();
		public readonly Dictionary<string, List<int>> Favorites = new Dictionary<string, List<int>>();
		public readonly Dictionary<string, List<Dictionary<string, string>>> TotalRecords = new Dictionary<string, List<Dictionary<string, string>>>();
		public readonly Dictionary<string, List<Dictionary<string, string>>> GameStatuses = new Dictionary<string, List<Dictionary<string, string>>>();
		public List<Word> Words { get; private set; }
		public string DataDir { get; private set; }
		public int Port { get; private set; }
		public string Url { get { return "http://127.0.0.1:" + Port; } }

		readonly Dictionary<string, List<int>> examRates = new Dictionary<string, List<int>>();
		readonly Dictionary<string, byte[]> zipCache = new Dictionary<string, byte[]>();
		HttpListener listener;
		int dataWords;

		// Loads the data folder and listens on 127.0.0.1:port (0 = a free port); returns the bound port.
		public int Start(int port, string dataDir)
		{
			DataDir = dataDir;
			Words = JsonSerializer.Deserialize<List<Word>>(File.ReadAllText(Path.Combine(dataDir, "words.json")), JsonOpts);
			// The course has CoursePhrases phrases; past the data file its phrases repeat under their own numbers.
			for (int n = (dataWords = Words.Count) + 1, count = Words.Count; n <= CoursePhrases; n++)
			{
				var w = Words[(n - 1) % count];
				int level = (n - 1) / 10 + 1;
				Words.Add(new Word { pkidx = n, idx = n, level = level, grade = (level - 1) / 5 + 1, word_en = w.word_en, word_jp = w.word_jp,
					snd_en = string.Format("w{0:0000}_en.wav", n), snd_jp = string.Format("w{0:0000}_jp.wav", n), img_name = string.Format("w{0:0000}.png", n), speech_eng = w.speech_eng });
			}
			foreach (JsonObject a in JsonNode.Parse(File.ReadAllText(Path.Combine(dataDir, "accounts.json"))).AsArray())
			{
				var id = (string)a["id"];
				Accounts[id] = a;
				Favorites[id] = a["favs"] == null ? new List<int>() : a["favs"].AsArray().Select(x => (int)x).ToList();
				a.Remove("favs");
			}
			for (int i = 0; ; i++)
			{
				Port = port != 0 ? port : FreePort();
				listener = new HttpListener();
				listener.Prefixes.Add(Url + "/");
				try { listener.Start(); break; }
				catch (HttpListenerException) when (port == 0 && i < 5) { listener.Close(); }
			}
			Task.Run(Loop);
			return Port;
		}

		public void Stop()
		{
			if (listener == null) return;
			listener.Close();
			listener = null;
		}

		public void Dispose() { Stop(); }

		// GAME_SERVER_DATA, else stubs/GameServer/data found upwards from the program's folder or the current one.
		public static string FindDataDir()
		{
			var env = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
			if (!string.IsNullOrEmpty(env)) return env;
			foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
				for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					var p = Path.Combine(d.FullName, "stubs", "GameServer", "data");
					if (Directory.Exists(p)) return p;
				}
			throw new DirectoryNotFoundException("stubs/GameServer/data not found; set GAME_SERVER_DATA");
		}

		static int FreePort()
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			var port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		async Task Loop()
		{
			var l = listener;
			while (l.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await l.GetContextAsync(); }
				catch (Exception) { return; }
				_ = Task.Run(() => Handle(ctx));
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			int status = 200;
			string type = "application/json; charset=utf-8";
			byte[] body;
			try
			{
				var path = ctx.Request.Url.AbsolutePath;
				var name = path.Substring(path.LastIndexOf('/') + 1);
				var f = ctx.Request.QueryString["f"];
				if (name == "i" && f != null)
				{
					lock (zipCache) body = GetZip(f);
					if (body == null) { status = 404; type = "text/plain"; body = Encoding.UTF8.GetBytes("not found"); }
					else type = "application/zip";
				}
				else
				{
					object rcv = null;
					if (Apis.Contains(name))
						lock (Accounts) rcv = Api(name, ReadForm(ctx.Request));
					if (rcv == null) { status = 404; rcv = Error("unknown api: " + name); }
					body = JsonSerializer.SerializeToUtf8Bytes(new { RCV = rcv }, JsonOpts);
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				status = 500;
				body = JsonSerializer.SerializeToUtf8Bytes(new { RCV = Error(e.Message) }, JsonOpts);
			}
			try
			{
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = type;
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
			catch (Exception) { }
		}

		// Fields of an application/x-www-form-urlencoded body (what WWWForm posts).
		static Dictionary<string, string> ReadForm(HttpListenerRequest req)
		{
			var form = new Dictionary<string, string>();
			string body;
			using (var r = new StreamReader(req.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
			foreach (var kv in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				var i = kv.IndexOf('=');
				form[WebUtility.UrlDecode(i < 0 ? kv : kv.Substring(0, i))] = i < 0 ? "" : WebUtility.UrlDecode(kv.Substring(i + 1));
			}
			return form;
		}

		static string Get(Dictionary<string, string> form, string key) { return form.TryGetValue(key, out var v) ? v : ""; }
		static int Int(Dictionary<string, string> form, string key) { return int.TryParse(Get(form, key), out var v) ? v : 0; }
		static List<int> Ints(string list) { return list.Split(',').Select(s => int.TryParse(s.Trim(), out var v) ? v : 0).Where(v => v > 0).ToList(); }
		static object Error(string reason) { return new { err_reason = reason }; }
		static bool IsTrial(JsonObject a) { return (string)a["user_type"] == "trial"; }
		static List<T> Of<T>(Dictionary<string, List<T>> d, string id) { return d.TryGetValue(id, out var l) ? l : d[id] = new List<T>(); }
		// The form without the fields every call sends.
		static Dictionary<string, string> Received(Dictionary<string, string> form) { return form.Where(kv => !CommonFields.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value); }

		// The account named by `account`; its password must match `pwd`, except for the trial account on plain calls
		// (the trial edition sends "testtest" and no password).
		JsonObject Find(Dictionary<string, string> form, bool login)
		{
			if (!Accounts.TryGetValue(Get(form, "account"), out var a)) return null;
			return (!login && IsTrial(a)) || (string)a["password"] == Get(form, "pwd") ? a : null;
		}

		JsonObject UserNode(JsonObject a)
		{
			var n = (JsonObject)a.DeepClone();
			n.Remove("id");
			n.Remove("password");
			var level = Math.Max(1, (int)a["level"]);
			var members = Accounts.Values.Where(x => !IsTrial(x)).ToList();
			n["result"] = 1;
			n["grade"] = (level - 1) / 5 + 1;
			n["my_ranking"] = 1 + members.Count(x => (int)x["level"] > level);
			n["count_members"] = members.Count;
			return n;
		}

		object Api(string name, Dictionary<string, string> form)
		{
			if (name == "key_load.php") return new { keys = new string[0] };	// the licence server stand-in never hands out a key
			if (name == "login" || name == "loginonlypassword")
			{
				var a = name == "login" ? Find(form, true)
					: Accounts.Values.FirstOrDefault(x => IsTrial(x) && (string)x["password"] == Get(form, "pwd"));
				return a != null ? UserNode(a) : new { result = 0 };
			}
			var acc = Find(form, false);
			if (acc == null) return Error("IDまたはパスワードが正しくありません");
			var id = (string)acc["id"];
			switch (name)
			{
				case "getuserinfo":
					return UserNode(acc);
				case "insertusergamestatus":
					Of(GameStatuses, id).Add(Received(form));
					foreach (var k in new[] { "level", "class", "phrase", "pattern", "correct_count", "memory_number_of_times" })
						if (int.TryParse(Get(form, k), out var v)) acc[k] = v;
					var total = Int(form, "exam_total_questions");
					if (total > 0)
					{
						var rates = Of(examRates, id);
						rates.Add(Int(form, "exam_correct_questions") * 100 / total);
						if (rates.Count > 3) rates.RemoveAt(0);
						acc["last_3exam_correct_rate"] = (int)rates.Average();
					}
					return UserNode(acc);
				case "insertusertotalrecord":
					Of(TotalRecords, id).Add(Received(form));
					acc["brain"] = Math.Max(1, (int)acc["brain"] + 1);
					return new { result = 1 };
				case "upgrade_member_new":
					var nick = Get(form, "name").Trim();
					if (nick == "") return Error("ニックネームを入力してください");
					acc["name"] = nick;
					acc["sex"] = Get(form, "sex") == "f" ? "f" : "m";
					return new { result = 1, is_success = 1 };
				case "getcontentsinfo":
					IEnumerable<Word> items;
					if (form.TryGetValue("idx_list", out var list))
						items = Ints(list).Select(p => Words.FirstOrDefault(w => w.pkidx == p)).Where(w => w != null);
					else if (form.TryGetValue("search_key", out var key))
					{
						key = key.Trim();
						items = key == "" ? Enumerable.Empty<Word>() : Words.Take(dataWords).Where(w => w.word_en.Contains(key, StringComparison.OrdinalIgnoreCase) || w.word_jp.Contains(key, StringComparison.OrdinalIgnoreCase));
					}
					else
					{
						int from = Int(form, "from_idx"), count = Int(form, "count");
						items = Words.Where(w => w.pkidx >= from && w.pkidx < from + count);
					}
					return new { result = 1, items = items.ToList() };
				case "getfav":
					return new { result = 1, items = Of(Favorites, id).Select(p => new { plays_num = p }).ToList() };
				case "addfav":
				case "removefav":
					var ids = Ints(Get(form, "pkidx_list"));
					if (ids.Count == 0) return Error("pkidx_list がありません");
					var favs = Of(Favorites, id);
					foreach (var p in ids)
						if (name == "removefav") favs.Remove(p);
						else if (!favs.Contains(p)) favs.Add(p);
					return new { result = 1, is_success = 1 };
				case "getdownloadinfo":
					var g = Math.Max(1, Int(form, "grade"));
					return new[] { new { csv_zip = $"eng_csv/i_csv{g:000}.zip", img_zip = $"eng_image/i_img{g:000}.zip", sound_zip = $"eng_sound/i_snd{g:000}_ogg.zip", grade = g, is_basic_data = 0 } };
			}
			return null;
		}

		// A zip for "/<folder>/<name>.zip": from data/content/<folder>/<name>/, else a per-grade zip from the words; null = 404.
		byte[] GetZip(string f)
		{
			var m = Regex.Match(f, @"^/?(eng_csv|eng_image|eng_sound)/([A-Za-z0-9_\-]+)\.zip$");
			if (!m.Success) return null;
			string folder = m.Groups[1].Value, name = m.Groups[2].Value, cacheKey = folder + "/" + name;
			if (zipCache.TryGetValue(cacheKey, out var cached)) return cached;
			var files = ContentFiles(Path.Combine(DataDir, "content", folder, name)) ?? GradeFiles(folder, name);
			return files == null || files.Count == 0 ? null : zipCache[cacheKey] = Zip(files);
		}

		static List<(string, byte[])> ContentFiles(string dir)
		{
			if (!Directory.Exists(dir)) return null;
			var files = new List<(string, byte[])>();
			foreach (var p in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(p => p, StringComparer.Ordinal))
			{
				var rel = Path.GetRelativePath(dir, p).Replace('\\', '/');
				if (rel != "files.txt") files.Add((rel, File.ReadAllBytes(p)));
			}
			var list = Path.Combine(dir, "files.txt");
			if (File.Exists(list))
				foreach (var line in File.ReadAllLines(list))
				{
					var data = Generated(line.Trim());
					if (data != null) files.Add((line.Trim(), data));
				}
			return files;
		}

		static byte[] Generated(string name)
		{
			switch (Path.GetExtension(name).ToLowerInvariant())
			{
				case ".wav": case ".ogg": case ".mp3": return SilentWav;
				case ".png": case ".jpg": return BlankPng;
				default: return null;
			}
		}

		// i_csvNNN (eng_csv: i_csvNNN.csv), i_imgNNN (eng_image: the words' images), i_sndNNN_ogg (eng_sound: their sounds).
		List<(string, byte[])> GradeFiles(string folder, string name)
		{
			var m = Regex.Match(name, @"^i_(csv|img|snd)(\d{3})(_ogg)?$");
			if (!m.Success || folder != (m.Groups[1].Value == "csv" ? "eng_csv" : m.Groups[1].Value == "img" ? "eng_image" : "eng_sound")) return null;
			var grade = int.Parse(m.Groups[2].Value);
			var words = Words.Where(w => w.grade == grade).ToList();
			if (words.Count == 0) return null;
			switch (m.Groups[1].Value)
			{
				case "csv":
					var csv = new StringBuilder("pkidx,idx,level,grade,word_en,word_jp,snd_en,snd_jp,img_name,speech_eng\n");
					foreach (var w in words)
						csv.Append(string.Join(",", w.pkidx, w.idx, w.level, w.grade, w.word_en, w.word_jp, w.snd_en, w.snd_jp, w.img_name, w.speech_eng)).Append('\n');
					return new List<(string, byte[])> { ($"i_csv{grade:000}.csv", Encoding.UTF8.GetBytes(csv.ToString())) };
				case "img":
					return words.Select(w => (w.img_name, BlankPng)).ToList();
				default:
					return words.SelectMany(w => new[] { w.snd_en, w.snd_jp }).Select(n => (n, SilentWav)).ToList();
			}
		}

		static byte[] Zip(List<(string name, byte[] data)> files)
		{
			var ms = new MemoryStream();
			using (var zs = new ZipOutputStream(ms) { IsStreamOwner = false, Password = ZipPassword, UseZip64 = UseZip64.Off })
				foreach (var (name, data) in files)
				{
					zs.PutNextEntry(new ZipEntry(name) { Size = data.Length, DateTime = DateTime.Now });
					zs.Write(data, 0, data.Length);
				}
			return ms.ToArray();
		}

		// 0.5 s of silence, 16-bit mono 16 kHz.
		static byte[] MakeWav()
		{
			const int n = 16000;
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + n); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(16000); w.Write(32000); w.Write((short)2); w.Write((short)16);
			w.Write(Encoding.ASCII.GetBytes("data")); w.Write(n); w.Write(new byte[n]);
			return ms.ToArray();
		}

		// A white 4x4 8-bit greyscale PNG.
		static byte[] MakePng()
		{
			var raw = new byte[20];
			for (int i = 0; i < raw.Length; i++) raw[i] = (byte)(i % 5 == 0 ? 0 : 255);
			var z = new MemoryStream();
			using (var zl = new ZLibStream(z, CompressionLevel.Optimal, true)) zl.Write(raw, 0, raw.Length);
			var ms = new MemoryStream();
			ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(ms, "IHDR", new byte[] { 0, 0, 0, 4, 0, 0, 0, 4, 8, 0, 0, 0, 0 });
			Chunk(ms, "IDAT", z.ToArray());
			Chunk(ms, "IEND", new byte[0]);
			return ms.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var t = Encoding.ASCII.GetBytes(type);
			var crc = new Crc32();
			crc.Update(t);
			crc.Update(data);
			s.Write(BigEndian(data.Length));
			s.Write(t);
			s.Write(data);
			s.Write(BigEndian((int)crc.Value));
		}

		static byte[] BigEndian(int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }
	}
}
