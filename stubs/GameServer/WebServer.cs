// Stand-in for the game's patch and web servers: Version.txt, the asset bundles, the answers' pictures (blank) and the web protocol's POSTs, on 127.0.0.1.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace GameServer
{
	// A small HTTP/1.1 server. Requests come straight or through it as an HTTP proxy
	// (absolute form "GET http://any.host/path HTTP/1.1"); either way they are served by path.
	public sealed class WebServer : IDisposable
	{
		public const string PortSetting = "GAMESERVER_PORT";
		public const string DataSetting = "GAMESERVER_DATA";
		public const string ChatSetting = "GAMESERVER_CHAT";
		public const string BundlesSetting = "GAMESERVER_BUNDLES";
		// The folder, among the answers, of the account the server answers for instead of the shipped one (new-account: a new player).
		public const string AccountSetting = "GAMESERVER_ACCOUNT";

		// The answer to a packet that has no file in the data folder.
		public const int UnknownPacketCode = 9999;

		// A picture that the answers name (the sign-in answer's promotion image): a blank placeholder, one transparent pixel.
		static readonly byte[] BlankPicture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

		TcpListener listener;
		readonly string chatAddress;

		// Each POST's form fields, in the order they came (what the game sent: reports too).
		public readonly ConcurrentQueue<Dictionary<string, string>> Received = new ConcurrentQueue<Dictionary<string, string>>();

		public int Port { get; private set; }
		public string DataPath { get; private set; }
		// The answers of the account the AccountSetting names, which come before DataPath's; null for the shipped account.
		public string AccountPath { get; private set; }
		// The folder of the shipped bundles, one folder of data files per bundle (src/Assets/Bundles).
		public string BundlesPath { get; private set; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
		public string WebUrl { get { return BaseUrl + "/web"; } }
		public string PatchUrl { get { return BaseUrl + "/patch"; } }
		public string ChatAddress { get { return chatAddress ?? ("127.0.0.1:" + (Port + 1)); } }

		// port 0: the GAMESERVER_PORT setting, else a free port. dataPath null: GAMESERVER_DATA, else the shipped data.
		public WebServer(int port = 0, string dataPath = null, string chatAddress = null)
		{
			if (port == 0)
				int.TryParse(Environment.GetEnvironmentVariable(PortSetting), out port);
			Port = port;
			DataPath = dataPath ?? Environment.GetEnvironmentVariable(DataSetting);
			if (string.IsNullOrEmpty(DataPath))
				DataPath = Path.Combine(AppContext.BaseDirectory, "GameServerData");
			string account = Environment.GetEnvironmentVariable(AccountSetting);
			AccountPath = string.IsNullOrEmpty(account) ? null : Path.Combine(DataPath, account);
			this.chatAddress = chatAddress ?? Environment.GetEnvironmentVariable(ChatSetting);
			if (this.chatAddress == string.Empty)
				this.chatAddress = null;
			BundlesPath = Environment.GetEnvironmentVariable(BundlesSetting);
			if (string.IsNullOrEmpty(BundlesPath))
				BundlesPath = FindShippedBundles();
		}

		// src/Assets/Bundles, found by walking up from the current folder and from the program's folder.
		static string FindShippedBundles()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string candidate = Path.Combine(dir.FullName, "src", "Assets", "Bundles");
					if (Directory.Exists(candidate))
						return candidate;
				}
			return null;
		}

		public void Start()
		{
			listener = new TcpListener(IPAddress.Loopback, Port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			TcpListener l = listener;
			Thread thread = new Thread(() => AcceptLoop(l));
			thread.IsBackground = true;
			thread.Name = "GameServer.WebServer";
			thread.Start();
		}

		public void Dispose()
		{
			if (listener != null)
				listener.Stop();
			listener = null;
		}

		// Ends when the listener stops (Dispose), even before the loop first waits on it.
		void AcceptLoop(TcpListener l)
		{
			while (true)
			{
				TcpClient client;
				try { client = l.AcceptTcpClient(); }
				catch (SocketException) { return; }
				catch (ObjectDisposedException) { return; }
				catch (InvalidOperationException) { return; }
				Task.Run(() => Serve(client));
			}
		}

		void Serve(TcpClient client)
		{
			using (client)
			{
				try
				{
					NetworkStream stream = client.GetStream();
					string method, path;
					Dictionary<string, string> headers;
					byte[] body;
					if (!ReadRequest(stream, out method, out path, out headers, out body))
						return;
					byte[] bundle = method == "GET" ? Bundle(path) : null;
					if (bundle != null)
					{
						WriteResponse(stream, 200, "application/octet-stream", bundle);
						return;
					}
					if (method == "GET" && path.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
					{
						WriteResponse(stream, 200, "image/png", BlankPicture);
						return;
					}
					int status;
					string contentType;
					string answer = Answer(method, path, headers, body, out status, out contentType);
					WriteResponse(stream, status, contentType, Encoding.UTF8.GetBytes(answer));
				}
				catch (IOException) { }
				catch (SocketException) { }
			}
		}

		string Answer(string method, string path, Dictionary<string, string> headers, byte[] body, out int status, out string contentType)
		{
			status = 200;
			contentType = "text/plain; charset=utf-8";
			if (method == "GET" && path.EndsWith("/Version.txt", StringComparison.OrdinalIgnoreCase))
				return Utility.AES.AESEncrypt128(VersionText());

			if (method == "POST")
			{
				string type;
				headers.TryGetValue("content-type", out type);
				Dictionary<string, string> form = FormFields.Parse(type, body);
				Received.Enqueue(form);
				contentType = "application/json; charset=utf-8";
				return PacketAnswer(form);
			}

			status = 404;
			return "Not Found";
		}

		// GET .../NAME.unity3d: the bundle NAME, a zip archive of the data files in its shipped folder; null when none ships.
		public byte[] Bundle(string path)
		{
			const string extension = ".unity3d";
			if (BundlesPath == null || !path.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
				return null;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			name = name.Substring(0, name.Length - extension.Length);
			string folder = Path.Combine(BundlesPath, name);
			if (name.Length == 0 || name.StartsWith(".") || !Directory.Exists(folder))
				return null;
			using (MemoryStream m = new MemoryStream())
			{
				using (ZipArchive zip = new ZipArchive(m, ZipArchiveMode.Create, true))
					foreach (string file in Directory.GetFiles(folder))
						zip.CreateEntryFromFile(file, Path.GetFileName(file));
				return m.ToArray();
			}
		}

		// The version file that VersionChecker reads, naming this machine's servers. No secret keys.
		public string VersionText()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("{\"PatchList\":[{");
			sb.Append("\"PackageName\":\"com.jaldavex.eternalhero\",");
			sb.Append("\"Version\":\"1.0.0\",");
			sb.Append("\"AppURL\":\"").Append(BaseUrl).Append("/app\",");
			sb.Append("\"PatchURL\":\"").Append(PatchUrl).Append("\",");
			sb.Append("\"ServerURL\":\"").Append(WebUrl).Append("\",");
			sb.Append("\"ChatServerURL\":\"").Append(ChatAddress).Append("\",");
			sb.Append("\"ServerStatus\":\"0\",");
			sb.Append("\"Message\":\"\",");
			sb.Append("\"AllowGuestLogin\":\"1\",");
			sb.Append("\"CSURL\":\"\",");
			sb.Append("\"IntroURL\":\"\",");
			sb.Append("\"PacketKey\":\"\"");
			sb.Append("}]}");
			return sb.ToString();
		}

		// The answer to a web protocol POST: the answer chosen by the request (ChosenAnswer), else data/<packet_type>.json,
		// with this machine's addresses filled in, and each {FORM:field} with the request's value of that field.
		public string PacketAnswer(Dictionary<string, string> form)
		{
			string packetType;
			if (!form.TryGetValue("packet_type", out packetType) || !IsNumber(packetType))
				return "{\"result\":" + UnknownPacketCode + "}";

			string file = null;
			foreach (string folder in AccountPath == null ? new[] { DataPath } : new[] { AccountPath, DataPath })
			{
				file = ChosenAnswer(Path.Combine(folder, packetType), form) ?? Path.Combine(folder, packetType + ".json");
				if (File.Exists(file))
					break;
			}
			if (!File.Exists(file))
				return "{\"result\":" + UnknownPacketCode + "}";

			string answer = File.ReadAllText(file)
				.Replace("{WEB_URL}", WebUrl)
				.Replace("{PATCH_URL}", PatchUrl)
				.Replace("{CHAT_ADDRESS}", ChatAddress)
				.Replace("{NOW}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
			return Regex.Replace(answer, @"\{FORM:([^}]*)\}", m =>
			{
				string value;
				form.TryGetValue(m.Groups[1].Value, out value);
				string quoted = JsonConvert.ToString(value ?? "");
				return quoted.Substring(1, quoted.Length - 2);
			});
		}

		// Where one packet type serves several kinds of request: data/<packet_type>/<field>=<value>[&<field>=<value>...].json,
		// the one whose fields the request's form all holds, the most fields first; null when none does.
		static string ChosenAnswer(string folder, Dictionary<string, string> form)
		{
			if (!Directory.Exists(folder))
				return null;
			string chosen = null;
			int chosenCount = 0;
			foreach (string file in Directory.GetFiles(folder, "*.json"))
			{
				string[] conditions = Path.GetFileNameWithoutExtension(file).Split('&');
				bool holds = true;
				foreach (string condition in conditions)
				{
					int equals = condition.IndexOf('=');
					string value;
					if (equals < 0 || !form.TryGetValue(condition.Substring(0, equals), out value) || value != condition.Substring(equals + 1))
						holds = false;
				}
				if (holds && (conditions.Length > chosenCount || (conditions.Length == chosenCount && string.CompareOrdinal(file, chosen) < 0)))
				{
					chosen = file;
					chosenCount = conditions.Length;
				}
			}
			return chosen;
		}

		static bool IsNumber(string s)
		{
			if (string.IsNullOrEmpty(s))
				return false;
			foreach (char c in s)
				if (c < '0' || c > '9')
					return false;
			return true;
		}

		static bool ReadRequest(Stream stream, out string method, out string path, out Dictionary<string, string> headers, out byte[] body)
		{
			method = path = null;
			body = null;
			headers = new Dictionary<string, string>();

			string requestLine = ReadLine(stream);
			if (string.IsNullOrEmpty(requestLine))
				return false;
			string[] parts = requestLine.Split(' ');
			if (parts.Length < 3)
				return false;
			method = parts[0].ToUpperInvariant();
			path = PathOf(parts[1]);

			string line;
			while (!string.IsNullOrEmpty(line = ReadLine(stream)))
			{
				int colon = line.IndexOf(':');
				if (colon > 0)
					headers[line.Substring(0, colon).Trim().ToLowerInvariant()] = line.Substring(colon + 1).Trim();
			}

			string lengthText;
			int length = 0;
			if (headers.TryGetValue("content-length", out lengthText))
				int.TryParse(lengthText, out length);
			body = new byte[length];
			int read = 0;
			while (read < length)
			{
				int n = stream.Read(body, read, length - read);
				if (n <= 0)
					return false;
				read += n;
			}
			return true;
		}

		// "http://host:port/a/b?x=1" (proxy form) or "/a/b?x=1": the path, "/a/b".
		static string PathOf(string target)
		{
			Uri uri;
			if (Uri.TryCreate(target, UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https"))
				return uri.AbsolutePath;
			int query = target.IndexOf('?');
			return query >= 0 ? target.Substring(0, query) : target;
		}

		static string ReadLine(Stream stream)
		{
			List<byte> bytes = new List<byte>();
			while (true)
			{
				int b = stream.ReadByte();
				if (b < 0)
					return bytes.Count == 0 ? null : Encoding.ASCII.GetString(bytes.ToArray());
				if (b == '\n')
					break;
				if (b != '\r')
					bytes.Add((byte)b);
			}
			return Encoding.ASCII.GetString(bytes.ToArray());
		}

		static void WriteResponse(Stream stream, int status, string contentType, byte[] body)
		{
			string reason = status == 200 ? "OK" : "Not Found";
			string head = "HTTP/1.1 " + status + " " + reason + "\r\n"
				+ "Content-Type: " + contentType + "\r\n"
				+ "Content-Length: " + body.Length + "\r\n"
				+ "Connection: close\r\n\r\n";
			byte[] headBytes = Encoding.ASCII.GetBytes(head);
			stream.Write(headBytes, 0, headBytes.Length);
			stream.Write(body, 0, body.Length);
			stream.Flush();
		}
	}
}
