/*
 * Finds a free loopback port by briefly binding a TcpListener to port 0, then serves HTTP there on
 * a background loop that records each request before handing it to the handler and writing the
 * answer.
 */
using System.Net;
using System.Net.Sockets;

namespace Selmelio.Tests;

/// <summary>
/// A loopback HTTP listener that records each request and answers with the given handler.
/// </summary>
sealed class LocalListener : IDisposable
{
	readonly HttpListener Listener = new();
	public string Url { get; }
	/// <summary>
	/// Additions are locked because the loop runs on another thread than the test that reads the
	/// list.
	/// </summary>
	public List<(string Method, string Url, string Body, WebHeaderCollection Headers)> Requests { get; } = new();

	public LocalListener(Func<HttpListenerRequest, string, (int Status, string Body)> handler)
	{
		var socket = new TcpListener(IPAddress.Loopback, 0);
		socket.Start();
		var port = ((IPEndPoint)socket.LocalEndpoint).Port;
		socket.Stop();
		Url = $"http://127.0.0.1:{port}/";
		Listener.Prefixes.Add(Url);
		Listener.Start();
		Task.Run(async () =>
		{
			while (Listener.IsListening)
			{
				var context = await Listener.GetContextAsync();
				// The body is read once here and then shared by the record and the handler,
				// because the request stream cannot be read again.
				var body = new StreamReader(context.Request.InputStream).ReadToEnd();
				lock (Requests) Requests.Add((context.Request.HttpMethod, context.Request.Url.PathAndQuery, body, (WebHeaderCollection)context.Request.Headers));
				var (status, answer) = handler(context.Request, body);
				context.Response.StatusCode = status;
				using (var writer = new StreamWriter(context.Response.OutputStream)) writer.Write(answer);
			}
		});
	}

	public void Dispose() => Listener.Close();
}
