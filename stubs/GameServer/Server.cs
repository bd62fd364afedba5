// Stand-in for the game's server (HTTP part): HttpListener on http://localhost:<port>/, reads the
// form field `request`, decodes it with Messages.Serializer as the type Network/Client.cs sends to
// that path, answers 200 with the same type, or a 4xx/503 with a Messages.Error body.
// Also: `GET /cheat/{energy|coins|shields}?{name}=N&id=ID` (UI/CheatScreen.cs) sets that value.
// Switches: `maintenance` answers every request with error 69696 (HTTP 503); `forceInvalidVersion`
// answers 426, as does a request with an empty `version`. Requests are handled one at a time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Messages;

namespace GameServer
{
	public partial class Server
	{
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>
		{
			{ "/access/login", typeof(LoginPayload) }, { "/access/loginNoFb", typeof(LoginPayload) },
			{ "/access/name", typeof(NamePayload) }, { "/access/email", typeof(EmailPayload) },
			{ "/spinner/spin", typeof(SpinPayload) }, { "/pvp/attack", typeof(AttackPayload) },
			{ "/pvp/steal", typeof(StealPayload) }, { "/pvp/revenge", typeof(RevengePayload) },
			{ "/pvp/target", typeof(TargetPayload) }, { "/inventory/buy", typeof(BuyPayload) },
			{ "/inventory/repair", typeof(RepairPayload) }, { "/social/ranking", typeof(RankingPayload) },
			{ "/social/avatar", typeof(AvatarPayload) }, { "/social/info", typeof(InfoPayload) },
			{ "/social/invite", typeof(InvitePayload) }, { "/social/setFb", typeof(FbConnectPayload) },
			{ "/social/setDevice", typeof(DevicePayload) }, { "/metrics/event", typeof(EventPayload) },
			{ "/metrics/campaign", typeof(EventPayload) }, { "/metrics/load", typeof(EventPayload) },
			{ "/payment/products", typeof(StorePayload) }, { "/payment/validate", typeof(PurchasePayload) },
			{ "/rewards/rate", typeof(RatePayload) }, { "/rewards/video", typeof(RatePayload) },
			{ "/rewards/daily", typeof(RewardPayload) }, { "/rewards/ticket", typeof(RewardPayload) },
			{ "/rewards/special", typeof(RewardPayload) },
		};

		readonly Messages.Serializer m_Model = new Messages.Serializer();
		readonly object m_Lock = new object();
		readonly int m_Port;
		HttpListener m_Listener;
		Thread m_Thread;

		public Server(int port = 1508)
		{
			m_Port = port;
		}

		public int port { get { return m_Port; } }
		public bool maintenance { get; set; }
		public bool forceInvalidVersion { get; set; }

		public void Start()
		{
			m_Listener = new HttpListener();
			m_Listener.Prefixes.Add("http://localhost:" + m_Port + "/");
			m_Listener.Start();
			m_Thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			m_Thread.Start();
		}

		public void Stop()
		{
			if (m_Listener == null)
				return;
			m_Listener.Close();
			m_Thread.Join(2000);
			m_Listener = null;
		}

		public static void Main(string[] args)
		{
			int port;
			var server = new Server(args.Length > 0 && int.TryParse(args[0], out port) ? port : 1508);
			// The switches from the command line: `maintenance`, `invalid-version`.
			server.maintenance = Array.IndexOf(args, "maintenance") >= 0;
			server.forceInvalidVersion = Array.IndexOf(args, "invalid-version") >= 0;
			server.Start();
			Console.WriteLine("Game-server stand-in on http://localhost:" + server.port + "/ (Enter stops)");
			// Without a console (input closed) it runs until killed.
			if (Console.ReadLine() == null)
				Thread.Sleep(Timeout.Infinite);
			server.Stop();
		}

		void Loop()
		{
			while (true)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = m_Listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Handle(ctx);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("GameServer: " + e);
					try
					{
						ctx.Response.StatusCode = 500;
						ctx.Response.Close();
					}
					catch (Exception)
					{
					}
				}
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			int status = 200;
			object reply;
			lock (m_Lock)
			{
				try
				{
					reply = Dispatch(ctx.Request);
				}
				catch (Refusal r)
				{
					status = r.status;
					reply = new Error { id = r.id, description = r.Message, user = r.user };
				}
			}
			byte[] bytes = reply as byte[];
			if (bytes == null)
			{
				using (var ms = new MemoryStream())
				{
					m_Model.Serialize(ms, reply);
					bytes = ms.ToArray();
				}
			}
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = "application/x-protobuf";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		object Dispatch(HttpListenerRequest request)
		{
			string path = request.Url.AbsolutePath;
			if (path.StartsWith("/cheat/"))
				return Encoding.ASCII.GetBytes(Cheat(path.Substring(7), request.QueryString));
			if (maintenance)
				throw new Refusal(503, 69696, "maintenance");
			Type type;
			if (!s_Types.TryGetValue(path, out type))
				throw new Refusal(404, 404, "unknown path " + path);
			byte[] data = ReadField(request, "request");
			if (data == null)
				throw new Refusal(400, 400, "no form field 'request'");
			object message;
			try
			{
				using (var ms = new MemoryStream(data))
				{
					message = m_Model.Deserialize(ms, null, type);
				}
			}
			catch (Exception e)
			{
				throw new Refusal(400, 400, "undecodable request: " + e.Message);
			}
			var version = (string)type.GetField("version").GetValue(message);
			if (forceInvalidVersion || string.IsNullOrEmpty(version))
				throw new Refusal(426, 426, "invalid version");
			return Answer(path, message);
		}

		/// <summary>
		/// The field's bytes from a multipart/form-data body (what WWWForm sends), or from an
		/// urlencoded one; null when absent.
		/// </summary>
		static byte[] ReadField(HttpListenerRequest request, string name)
		{
			byte[] body;
			using (var ms = new MemoryStream())
			{
				request.InputStream.CopyTo(ms);
				body = ms.ToArray();
			}
			string contentType = request.ContentType ?? "";
			if (contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
			{
				string boundary = null;
				foreach (var param in contentType.Split(';'))
				{
					var p = param.Trim();
					if (p.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
						boundary = p.Substring(9).Trim('"');
				}
				if (boundary == null)
					return null;
				byte[] delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary);
				byte[] headEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
				var nameRegex = new Regex("(^|[;\\s])name=\"?" + Regex.Escape(name) + "\"?(;|\\s|$)", RegexOptions.IgnoreCase);
				// A leading CRLF lets the first delimiter match like the others.
				var all = new byte[body.Length + 2];
				all[0] = 13;
				all[1] = 10;
				Buffer.BlockCopy(body, 0, all, 2, body.Length);
				int pos = IndexOf(all, delimiter, 0);
				while (pos >= 0)
				{
					int start = pos + delimiter.Length;
					int headerEnd = IndexOf(all, headEnd, start);
					int next = headerEnd < 0 ? -1 : IndexOf(all, delimiter, headerEnd + 4);
					if (next < 0)
						return null;
					string headers = Encoding.UTF8.GetString(all, start, headerEnd - start);
					if (nameRegex.IsMatch(headers))
						return all[(headerEnd + 4)..next];
					pos = next;
				}
				return null;
			}
			foreach (string pair in Encoding.ASCII.GetString(body).Split('&'))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0 && WebUtility.UrlDecode(pair.Substring(0, eq)) == name)
				{
					byte[] value = Encoding.ASCII.GetBytes(pair.Substring(eq + 1));
					return WebUtility.UrlDecodeToBytes(value, 0, value.Length);
				}
			}
			return null;
		}

		static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			for (int i = from; i <= data.Length - pattern.Length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j])
					j++;
				if (j == pattern.Length)
					return i;
			}
			return -1;
		}

		class Refusal : Exception
		{
			public readonly int status;
			public readonly int id;
			public readonly User user;

			public Refusal(int status, int id, string description, User user = null) : base(description)
			{
				this.status = status;
				this.id = id;
				this.user = user;
			}
		}
	}
}
