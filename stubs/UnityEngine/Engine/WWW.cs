// Stand-in for the engine's WWW and WWWForm (a working replacement: real HTTP through one
// HttpClient; GET, or POST of a multipart form).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly MultipartFormDataContent m_Content = new MultipartFormDataContent();

		public void AddField(string fieldName, string value) { m_Content.Add(new StringContent(value ?? ""), fieldName); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			ByteArrayContent part = new ByteArrayContent(contents);
			part.Headers.ContentType = new MediaTypeHeaderValue(mimeType ?? "application/octet-stream");
			m_Content.Add(part, fieldName, fileName ?? fieldName + ".dat");
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();
		static readonly List<Task> s_InFlight = new List<Task>();

		readonly Task m_Task;
		readonly int m_Frame = Time.frameCount;
		byte[] m_Bytes;
		string m_Error;
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url.Contains("://") ? url : "http://" + url;
			m_Task = Fetch(this.url, form);
			lock (s_InFlight)
				s_InFlight.Add(m_Task);
		}

		// Engine.RunUntil/RunFor run game time faster than the clock: before a frame they wait (up
		// to the limit, in real time) for the requests still in flight, so that a reply arrives
		// within a frame or two of game time, whatever the machine's speed.
		internal static void WaitForRequests(int millisecondsLimit)
		{
			Task[] pending;
			lock (s_InFlight)
			{
				s_InFlight.RemoveAll(t => t.IsCompleted);
				pending = s_InFlight.ToArray();
			}
			if (pending.Length > 0 && !Task.WaitAll(pending, millisecondsLimit))
			{
				// Not waited for again: a request that hangs costs one wait, not one a frame.
				lock (s_InFlight)
					s_InFlight.RemoveAll(t => Array.IndexOf(pending, t) >= 0);
			}
		}

		public string url { get; }

		async Task Fetch(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage response = form == null
					? await s_Client.GetAsync(url).ConfigureAwait(false)
					: await s_Client.PostAsync(url, form.m_Content).ConfigureAwait(false);
				byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				int code = (int)response.StatusCode;
				string reason = string.IsNullOrEmpty(response.ReasonPhrase) ? response.StatusCode.ToString() : response.ReasonPhrase;
				lock (m_Headers)
				{
					foreach (var h in response.Headers)
						m_Headers[h.Key] = string.Join(", ", h.Value);
					foreach (var h in response.Content.Headers)
						m_Headers[h.Key] = string.Join(", ", h.Value);
					m_Headers["STATUS"] = "HTTP/" + response.Version.Major + "." + response.Version.Minor + " " + code + " " + reason;
				}
				m_Bytes = body;
				if (code >= 400)
					m_Error = code + " " + reason;
			}
			catch (Exception e)
			{
				m_Error = (e.InnerException ?? e).Message;
			}
		}

		void Wait()
		{
			try
			{
				m_Task.Wait();
			}
			catch (AggregateException)
			{
			}
		}

		// As in the engine, a reply is seen on a frame after the one that made the request.
		public bool isDone { get { return m_Task.IsCompleted && Time.frameCount > m_Frame; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { Wait(); return m_Error; } }
		public byte[] bytes { get { Wait(); return m_Bytes ?? new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { Wait(); return (Texture2D)StandIn.World.NewInstance(typeof(Texture2D)); } }

		public Dictionary<string, string> responseHeaders
		{
			get
			{
				Wait();
				lock (m_Headers)
					return new Dictionary<string, string>(m_Headers);
			}
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }

		public void Dispose() { }
	}
}
