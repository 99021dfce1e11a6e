// Stand-in for UnityEngine.WWW: a real HTTP GET run in a background task; a coroutine can yield on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
		readonly Task m_Task;
		volatile bool m_Done;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public WWW(string url)
		{
			m_Task = Task.Run(() => Fetch(url));
		}

		void Fetch(string url)
		{
			try
			{
				using HttpResponseMessage r = s_Client.GetAsync(url).GetAwaiter().GetResult();
				m_Headers["STATUS"] = $"HTTP/{r.Version} {(int)r.StatusCode} {r.ReasonPhrase}";
				foreach (var h in r.Headers.Concat(r.Content.Headers)) m_Headers[h.Key] = string.Join(", ", h.Value);
				m_Bytes = r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				if (!r.IsSuccessStatusCode) m_Error = $"{(int)r.StatusCode} {r.ReasonPhrase}";
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
			m_Done = true;
		}

		public bool isDone => m_Done;
		/// <summary>A coroutine that yields on the request waits up to a frame's time for its answer in each frame, so
		/// a quick answer comes in the frame it is asked for and a slow one lets game time pass as real time does.</summary>
		public override bool keepWaiting => !m_Task.Wait(TimeSpan.FromSeconds(1 / 60.0));

		/// <summary>Null on success; the failure or the HTTP status otherwise.</summary>
		public string error => m_Done ? m_Error : null;
		public byte[] bytes => m_Done ? m_Bytes : new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		public Dictionary<string, string> responseHeaders => m_Done ? m_Headers : new Dictionary<string, string>();

		/// <summary>Sized from a PNG header, else Unity's 8x8 "?" texture.</summary>
		public Texture2D texture
		{
			get
			{
				byte[] b = bytes;
				if (b.Length < 24 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G') return new Texture2D(8, 8);
				return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
			}
		}
	}
}
