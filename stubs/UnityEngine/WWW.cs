// Stand-in for UnityEngine.WWW and Ping (Unity 4): WWW fetches over HTTP with HttpClient; Ping sends a real echo request.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed partial class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task<string> request;
		string m_Error;

		public WWW(string url)
		{
			this.url = url;
			request = Fetch(url);
		}

		async Task<string> Fetch(string url)
		{
			try
			{
				HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false);
				string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				return body;
			}
			catch (Exception e)
			{
				m_Error = e.GetBaseException().Message;
				return "";
			}
		}

		public string url { get; private set; }
		public bool isDone { get { return request.IsCompleted; } }
		public string error { get { return isDone ? m_Error : null; } }
		public string text { get { return isDone ? request.Result : ""; } }

		/// <summary>
		/// Dispose does nothing here, so the request runs on, while Unity's WWW aborts it.
		/// </summary>
		public void Dispose() { }
	}

	// One echo request through System.Net.NetworkInformation.Ping; time stays -1 when no reply came.
	public sealed partial class Ping
	{
		readonly Task request;

		public Ping(string address)
		{
			ip = address;
			time = -1;
			request = Send(address);
		}

		async Task Send(string address)
		{
			try
			{
				using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
				{
					System.Net.NetworkInformation.PingReply reply = await ping.SendPingAsync(address, 1000).ConfigureAwait(false);
					if (reply.Status == System.Net.NetworkInformation.IPStatus.Success) time = (int)reply.RoundtripTime;
				}
			}
			catch (Exception) { }
		}

		public string ip { get; private set; }
		public int time { get; private set; }
		public bool isDone { get { return request.IsCompleted; } }
	}
}
