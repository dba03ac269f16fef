// Stand-in for the game's server: a plain HttpListener on 127.0.0.1 (a free port), not a rebuilt server.
// POST /1.0/{api}.php: the body is the base64 of Rijndael-256/CBC/PKCS7 over the request's JSON, with the key
// phpkey[api] and the IV in the "svr_iv" header. GET /resource/mst/{file}: a master table, encrypted with
// mstkey[name]. GET /resource/filelist.json and /resource/{path}: the file list and the files under data/files/.
// Every encrypted answer carries a fresh 32-character IV in the "SVR_IV" header; errors also carry
// STATUS/ERROR_TYPE/ERROR_CODE. The key tables are the client's own (GameManager.phpkey, GameManager.mstkey),
// handed in by whoever starts the server. State lives in memory, seeded from data/ (see Handlers.cs), and in the
// state file when the starter names one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace ServerStandIn
{
	public partial class GameServer
	{
		const string IvChars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
		static readonly JavaScriptSerializer Json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

		readonly IDictionary<string, string> phpkey;
		readonly IDictionary<string, string> mstkey;
		readonly Random random = new Random();
		HttpListener listener;
		Thread thread;
		readonly string statePath;
		string failType;
		int failStatus, failTypeCount, failStatusCount;

		/// <summary>"http://127.0.0.1:{port}/" once Start has run.</summary>
		public string BaseUrl { get; private set; }

		/// <param name="statePath">where the users and master versions are kept between runs; null: in memory only</param>
		public GameServer(IDictionary<string, string> phpkey, IDictionary<string, string> mstkey, string statePath = null)
		{
			this.phpkey = phpkey;
			this.mstkey = mstkey;
			this.statePath = statePath;
			LoadData();
		}

		public void Start()
		{
			if (statePath != null && File.Exists(statePath)) LoadState();
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			BaseUrl = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(BaseUrl);
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
			thread.Start();
		}

		public void Stop()
		{
			if (listener == null) return;
			listener.Close();
			listener = null;
		}

		/// <summary>Raises one master's version (and so the master list version): clients download it again.</summary>
		public void RaiseMasterVersion(string name)
		{
			lock (this)
			{
				Dictionary<string, object> mst = masters[name];
				mst["version"] = Convert.ToInt32(mst["version"]) + 1;
				SaveState();
			}
		}

		/// <summary>Makes the next count API answers an error of that type ("reboot", "versionup", "retry", "maintenance").</summary>
		public void FailNext(string type, int count = 1)
		{
			lock (this) { failType = type; failTypeCount = count; }
		}

		/// <summary>Makes the next count answers (API or file) an HTTP error with that status, e.g. 500.</summary>
		public void FailNextStatus(int status, int count = 1)
		{
			lock (this) { failStatus = status; failStatusCount = count; }
		}

		void Serve()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try { ctx = listener.GetContext(); }
				catch (Exception) { return; }
				try
				{
					lock (this) Route(ctx);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine("GameServer: " + ex);
					try { Send(ctx, 500, "Internal Server Error", new byte[0], null); } catch (Exception) { }
				}
			}
		}

		void Route(HttpListenerContext ctx)
		{
			string path = ctx.Request.Url.AbsolutePath;
			if (path.StartsWith("/1.0/") && path.EndsWith(".php") && ctx.Request.HttpMethod == "POST")
			{
				string api = path.Substring(5, path.Length - 9);
				if (!phpkey.ContainsKey(api)) { Send(ctx, 404, "Not Found", new byte[0], null); return; }
				string key = phpkey[api];
				if (Failed(ctx, key)) return;
				string body;
				using (StreamReader sr = new StreamReader(ctx.Request.InputStream, Encoding.ASCII)) body = sr.ReadToEnd();
				Dictionary<string, object> req = body.Length == 0 ? new Dictionary<string, object>()
					: (Dictionary<string, object>)Json.DeserializeObject(Decrypt(body, key, ctx.Request.Headers["svr_iv"]));
				Dictionary<string, object> res = failType == null ? Api(api, req) : Error(failType, 9000, "サーバーからエラーが返されました。");
				if (failType != null && --failTypeCount <= 0) failType = null;
				if (res.ContainsKey("error_data"))
				{
					Dictionary<string, object> err = (Dictionary<string, object>)res["error_data"];
					ctx.Response.Headers["ERROR_TYPE"] = (string)err["type"];
					ctx.Response.Headers["ERROR_CODE"] = err["code"].ToString();
				}
				// before the answer: the client may end the process as soon as it has it
				SaveState();
				SendEncrypted(ctx, 200, "OK", res, key);
			}
			else if (path.StartsWith("/resource/mst/"))
			{
				string file = path.Substring(14);
				Dictionary<string, object> mst = masters.Values.FirstOrDefault(m => MasterFile(m) == file);
				if (mst == null || !mstkey.ContainsKey((string)mst["name"])) { Send(ctx, 404, "Not Found", new byte[0], null); return; }
				string key = mstkey[(string)mst["name"]];
				if (Failed(ctx, key)) return;
				SendEncrypted(ctx, 200, "OK", new Dictionary<string, object> { { mst["name"] + "_mst", Keyed((object[])mst["rows"]) } }, key);
			}
			else if (path.StartsWith("/resource/"))
			{
				if (Failed(ctx, null)) return;
				string file = path.Substring(10);
				byte[] bytes;
				if (file == "filelist.json") bytes = Encoding.UTF8.GetBytes(Json.Serialize(FileList()));
				else if (!files.TryGetValue(file, out bytes)) { Send(ctx, 404, "Not Found", new byte[0], null); return; }
				Send(ctx, 200, "OK", bytes, null);
			}
			// a file asked for by its name alone, as from a developer's machine (Experiment's download)
			else if (files.Keys.FirstOrDefault(f => Path.GetFileName(f) == path.Substring(1)) is string named) Send(ctx, 200, "OK", files[named], null);
			else Send(ctx, 404, "Not Found", new byte[0], null);
		}

		/// <summary>Answers with the HTTP error set by FailNextStatus, if any.</summary>
		bool Failed(HttpListenerContext ctx, string key)
		{
			if (failStatus == 0) return false;
			int status = failStatus;
			if (--failStatusCount <= 0) failStatus = 0;
			string desc = status == 500 ? "Internal Server Error" : "Error";
			ctx.Response.Headers["STATUS"] = "HTTP/1.1 " + status + " " + desc;
			ctx.Response.Headers["ERROR_TYPE"] = "retry";
			ctx.Response.Headers["ERROR_CODE"] = status.ToString();
			Dictionary<string, object> res = Error("retry", status, "通信エラーが発生しました。");
			res["code"] = status;
			if (key == null) Send(ctx, status, desc, new byte[0], null);
			else SendEncrypted(ctx, status, desc, res, key);
			return true;
		}

		void SendEncrypted(HttpListenerContext ctx, int status, string desc, Dictionary<string, object> res, string key)
		{
			string iv = NewToken(32);
			Send(ctx, status, desc, Encoding.ASCII.GetBytes(Encrypt(Json.Serialize(res), key, iv)), iv);
		}

		static void Send(HttpListenerContext ctx, int status, string desc, byte[] body, string iv)
		{
			HttpListenerResponse resp = ctx.Response;
			resp.StatusCode = status;
			resp.StatusDescription = desc;
			if (iv != null) resp.Headers["SVR_IV"] = iv;
			resp.ContentType = "text/plain; charset=UTF-8";
			resp.ContentLength64 = body.Length;
			resp.OutputStream.Write(body, 0, body.Length);
			resp.Close();
		}

		string NewToken(int length)
		{
			StringBuilder sb = new StringBuilder(length);
			for (int i = 0; i < length; i++) sb.Append(IvChars[random.Next(IvChars.Length)]);
			return sb.ToString();
		}

		static RijndaelManaged Cipher()
		{
			return new RijndaelManaged { Padding = PaddingMode.PKCS7, Mode = CipherMode.CBC, KeySize = 256, BlockSize = 256 };
		}

		static string Encrypt(string plain, string key, string iv)
		{
			using (RijndaelManaged r = Cipher())
			using (ICryptoTransform t = r.CreateEncryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv)))
			{
				byte[] b = Encoding.UTF8.GetBytes(plain);
				return Convert.ToBase64String(t.TransformFinalBlock(b, 0, b.Length));
			}
		}

		static string Decrypt(string base64, string key, string iv)
		{
			using (RijndaelManaged r = Cipher())
			using (ICryptoTransform t = r.CreateDecryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(iv)))
			{
				byte[] b = Convert.FromBase64String(base64.Trim());
				return Encoding.UTF8.GetString(t.TransformFinalBlock(b, 0, b.Length));
			}
		}

		/// <summary>
		/// The protocol's collections: a JSON object keyed "1", "2", ... (the client turns JSON arrays into lists it
		/// cannot store), and [] when empty. Nested arrays of the data set are turned the same way.
		/// </summary>
		static object Keyed(IEnumerable<object> rows)
		{
			Dictionary<string, object> res = new Dictionary<string, object>();
			foreach (object row in rows) res[(res.Count + 1).ToString()] = Plain(row);
			return res.Count == 0 ? (object)new object[0] : res;
		}

		static object Plain(object value)
		{
			if (value is IList list) return Keyed(list.Cast<object>());
			if (value is Dictionary<string, object> map) return map.ToDictionary(kv => kv.Key, kv => Plain(kv.Value));
			return value;
		}

		/// <summary>Reads a JSON file of the data set (embedded from data/).</summary>
		static object ReadData(string name)
		{
			using (Stream s = typeof(GameServer).Assembly.GetManifestResourceStream(name))
			using (StreamReader sr = new StreamReader(s, Encoding.UTF8))
				return Json.DeserializeObject(sr.ReadToEnd());
		}

		static IEnumerable<string> DataNames(string folder)
		{
			return typeof(GameServer).Assembly.GetManifestResourceNames().Where(n => n.StartsWith(folder)).OrderBy(n => n);
		}
	}
}
