// Stand-in for the UnityHTTP plug-in (HTTP.Request): a real request through System.Net.Http. Send()
// blocks the frame until the reply or the time-out, then returns an IEnumerator that is already done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace HTTP
{
	public class Headers
	{
		readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public void Set(string name, string value) { values[name] = value; }
		internal IEnumerable<KeyValuePair<string, string>> All { get { return values; } }
	}

	public class Response
	{
		public int status;
		public string message;
		public string Text;
	}

	public class Request
	{
		static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };

		public string method;
		public string uri;
		public Headers headers = new Headers();
		public float timeout;	// seconds; 0 or less waits without limit
		public string Text;	// request body, sent as UTF-8
		public Response response;
		public Exception exception;
		public bool isDone;

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = uri;
		}

		public IEnumerator Send()
		{
			Perform();
			yield break;
		}

		void Perform()
		{
			response = null;
			exception = null;
			isDone = false;
			using (CancellationTokenSource cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource())
			{
				try
				{
					HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), uri);
					if (Text != null) msg.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(Text));
					foreach (KeyValuePair<string, string> h in headers.All)
					{
						if (msg.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
							msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						else
							msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
					using (HttpResponseMessage reply = client.Send(msg, cts.Token))
					using (StreamReader reader = new StreamReader(reply.Content.ReadAsStream(cts.Token), Encoding.UTF8))
					{
						Response r = new Response { status = (int)reply.StatusCode, message = reply.ReasonPhrase };
						r.Text = reader.ReadToEnd();
						response = r;
					}
				}
				catch (OperationCanceledException e)
				{
					exception = cts.IsCancellationRequested ? new TimeoutException("HTTP request to " + uri + " timed out after " + timeout + " s", e) : e;
				}
				catch (Exception e)
				{
					exception = e;
				}
			}
			isDone = true;
		}
	}
}
