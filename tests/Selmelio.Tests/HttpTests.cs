/*
 * Exercises the HTTP, process and file-copy helpers against real endpoints. A LocalListener on
 * loopback serves the Curl, FileDownloader and RestService tests, the Shell and RoboCopier tests
 * run real programs on real directories under the temp folder, and the SolriVan client test talks
 * to the server named by two environment variables. Each test runs an operation and then checks
 * the returned flag and error text against what the listener recorded or what landed on disk.
 * Temporary directories are created in each test and deleted at its end.
 */
using System.Text;
using Selmelio.Core;
using Selmelio.Core.Services;
using Selmelio.Core.SolriVanAPIServer;
using Selmelio.Core.SolriVanAPIServer.Abstracts;
using Xunit;

namespace Selmelio.Tests;

public class HttpTests
{
	[Fact]
	public void CurlSendsQueryVariablesAndJsonPostWithBasicAuth()
	{
		// The handler echoes the method, so each response shows which verb reached the server.
		using var listener = new LocalListener((r, body) => (200, "answer to " + r.HttpMethod));
		var get = new Curl(listener.Url + "items") { Method = Curl.Methods.Get };
		// The value holds a space and an ampersand, which must be percent-encoded as %20 and %26
		// in the recorded path.
		get.AddGetVariable("q", "a b&c");
		Assert.True(get.Execute(out var response, out var error), error);
		Assert.Equal("answer to GET", response.Text);
		Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);

		var post = new Curl(listener.Url + "items").AddBasicAuthorization("user", "pass").AddJsonPost(new { name = "n" });
		post.Cookies.Add(new Uri(listener.Url), new System.Net.Cookie("session", "abc"));
		Assert.True(post.Execute(out response, out error), error);
		Assert.Equal("answer to POST", response.Text);

		// Requests are recorded in arrival order, so index 0 is the GET and index 1 is the POST.
		Assert.Equal("/items?q=a%20b%26c", listener.Requests[0].Url);
		Assert.Equal("{\"name\":\"n\"}", listener.Requests[1].Body);
		// The expected header is user:pass, UTF-8 encoded and then Base64 encoded.
		Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user:pass")), listener.Requests[1].Headers["Authorization"]);
		Assert.StartsWith("application/json", listener.Requests[1].Headers["Content-Type"]);
		Assert.Equal("session=abc", listener.Requests[1].Headers["Cookie"]);

		// Nothing is expected to listen on loopback port 1, so the connection fails and Execute
		// must return false with a non-empty error.
		Assert.False(new Curl("http://127.0.0.1:1/").Execute(out _, out error));
		Assert.False(error.IsEmpty());
		// A zero timeout must fail even against the live listener.
		Assert.False(new Curl(listener.Url) { Timeout = 0 }.Execute(out _, out error));
	}

	[Fact]
	public void FileDownloaderSavesOnceAndFailsWhenTargetExists()
	{
		// The /slow route blocks for two seconds, which is longer than the one-second timeout used
		// below.
		using var listener = new LocalListener((r, body) => r.Url.AbsolutePath switch
		{
			"/slow" => (200, Task.Delay(2000).ContinueWith(_ => "late").Result),
			"/big" => (200, new string('b', 1000)),
			"/missing" => (404, "not found"),
			_ => (200, "content " + r.QueryString["id"]),
		});
		// The GUID directory does not exist yet, so the download is expected to create it.
		var target = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "file.txt"));
		// The handler reads id from the query, so the QueryString entry must be added to the URL
		// that already carries x=1, producing "content 7".
		var downloader = new FileDownloader(listener.Url + "get?x=1", target) { QueryString = new() { { "id", "7" } } };
		Assert.True(downloader.Download(out var error), error);
		Assert.Equal("content 7", File.ReadAllText(target.FullName));

		// A second download to the same file must refuse to overwrite it, with an error mentioning
		// that the file exists.
		Assert.False(FileDownloader.DownloadFile(listener.Url + "get?x=1", target, pct => { }, out error));
		Assert.Contains("exists", error);

		var reports = new List<double>();
		Assert.True(FileDownloader.DownloadFile(listener.Url + "big", new FileInfo(Path.Combine(target.DirectoryName, "big.txt")), reports.Add, out error), error);
		// The 1000-byte body yields ten progress reports, 10, 20 and so on up to 100 percent, in
		// that order.
		Assert.Equal(Enumerable.Range(1, 10).Select(i => i * 10.0), reports);
		var missing = new FileInfo(Path.Combine(target.DirectoryName, "missing.txt"));
		Assert.False(new FileDownloader(listener.Url + "missing", missing).Download(out error));
		Assert.Contains("404", error);
		// A 404 must leave no partial file behind.
		Assert.False(File.Exists(missing.FullName));
		Assert.False(new FileDownloader(listener.Url + "slow", new FileInfo(Path.Combine(target.DirectoryName, "slow.txt"))) { TimeoutInSeconds = 1 }.Download(out error));
		target.Directory.Delete(true);
	}

	[Fact]
	public void ShellRunsProgramsAndRoboCopierMirrorsATree()
	{
		var lines = new List<string>();
		// sh -c prints "one", an empty line, and "two" on stderr, then exits 3; Execute still
		// succeeds because the process ran, and the exit code is exposed through ExitCode.
		var shell = new Shell("sh", "-c \"echo one; echo; echo two >&2; exit 3\"") { Output = lines.Add };
		Assert.True(shell.Execute(out var error), error);
		Assert.Equal(3, shell.ExitCode);
		// Both streams feed Output and may interleave, hence the sort; the test also expects the
		// empty line to be left out.
		Assert.Equal(new[] { "one", "two" }, lines.OrderBy(l => l));
		// After the process has exited, Kill fails and its error says the process could not be
		// found.
		Assert.False(shell.Kill(out error));
		Assert.Contains("could not find the process", error);
		Assert.False(new Shell("no-such-program", "").Execute(out error));
		// The folder name contains a space, so the script path must reach the process whole rather
		// than being split into arguments.
		var tools = Directory.CreateTempSubdirectory().CreateSubdirectory("my tools");
		var script = Path.Combine(tools.FullName, "run.sh");
		File.WriteAllText(script, "#!/bin/sh\necho ran\nexit 4\n");
		// The owner needs execute permission for the script to run directly.
		File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
		lines.Clear();
		var spaced = new Shell(script, "") { Output = lines.Add };
		Assert.True(spaced.Execute(out error), error);
		Assert.Equal(4, spaced.ExitCode);
		Assert.Equal(new[] { "ran" }, lines);
		tools.Parent.Delete(true);

		var root = Directory.CreateTempSubdirectory();
		var source = root.CreateSubdirectory("source");
		var target = root.CreateSubdirectory("target");
		File.WriteAllText(Path.Combine(source.CreateSubdirectory("sub").FullName, "a.txt"), "a");
		File.WriteAllText(Path.Combine(source.FullName, "skip.log"), "x");
		File.WriteAllText(Path.Combine(source.CreateSubdirectory("cache").FullName, "c.txt"), "c");
		File.WriteAllText(Path.Combine(target.FullName, "old.txt"), "old");
		// Purge removes old.txt, which is not in the source, while the *.log pattern and the cache
		// folder keep those files out of the target.
		var copier = new RoboCopier(source, target) { OpenInSeparateWindow = false, IsPurgeEnabled = true, ExcludedFileNames = { "*.log" }, ExcludedDirectoryNames = { "cache" }, Output = lines.Add };
		Assert.True(copier.Copy(out error), error);
		// Only sub/a.txt may remain; the expected path uses a forward slash as the separator.
		Assert.Equal(new[] { "sub/a.txt" }, Directory.GetFiles(target.FullName, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(target.FullName, f)));
		// A missing source directory makes Copy fail.
		Assert.False(new RoboCopier(new DirectoryInfo(Path.Combine(root.FullName, "none")), target).Copy(out error));
		root.Delete(true);
	}

	public class Item
	{
		public string Name { get; set; }
	}

	/// <summary>
	/// Counts OnResult calls and sets Retry on every result, so failing requests are attempted
	/// again.
	/// </summary>
	class Service : RestService
	{
		public int Calls;
		protected override Result<T> OnResult<T>(Result<T> result)
		{
			Calls++;
			result.Retry = true;
			return result;
		}
	}

	[Fact]
	public async Task RestServiceGetsPostsAndReportsFailures()
	{
		using var listener = new LocalListener((r, body) => r.Url.AbsolutePath switch
		{
			"/item" => (200, r.HttpMethod == "POST" ? body : "{\"Name\":\"got\"}"),
			"/bad" => (200, "not json"),
			_ => (404, ""),
		});
		var service = new Service();
		var got = await service.Get<Item>(listener.Url + "item");
		Assert.True(got.IsSuccessful, got.ErrorMessage);
		Assert.Equal("got", got.Data.Name);

		var posted = await service.Post(listener.Url + "item", new Item { Name = "sent" });
		Assert.True(posted.IsSuccessful, posted.ErrorMessage);

		service.Calls = 0;
		var missing = await service.Get<Item>(listener.Url + "missing");
		Assert.False(missing.IsSuccessful);
		Assert.Contains("doesn't exist", missing.ErrorMessage);
		// Retry is set on every result, yet the test expects exactly one retry, giving two calls
		// for the 404.
		Assert.Equal(2, service.Calls);

		var bad = await service.Get<Item>(listener.Url + "bad");
		Assert.False(bad.IsSuccessful);
		// A 200 response with a non-JSON body still fails, at deserialization.
		Assert.Contains("Failed to deserialize", bad.ErrorMessage);
	}

	/// <summary>
	/// The address and key come from the environment, so the SolriVan test needs a reachable server
	/// with both variables set.
	/// </summary>
	static readonly string ServerUrl = Environment.GetEnvironmentVariable("SOLRIVAN_SERVER_URL");
	static readonly string ApiKey = Environment.GetEnvironmentVariable("SOLRIVAN_API_KEY");

	public class Echo : iSerializable
	{
		public string Text { get; set; }
	}

	/// <summary>
	/// The data property carries the payload, which the server must echo back through the adapter.
	/// </summary>
	public class EchoRequest : Request<Echo>
	{
		public EchoRequest(IServer server) : base(server) { }
		public Echo data { get; set; }
	}

	[Fact]
	public async Task SolriVanClientTalksToTheServer()
	{
		// The plus sign and ampersand must arrive unchanged, so neither may be altered by form or
		// query encoding.
		var request = new SolriVanAPIRequest<Echo>(ServerUrl, ApiKey, "echo", new Echo { Text = "a+b & c" });
		Assert.True(request.Send(out var echo, out var error), error);
		Assert.Equal("a+b & c", echo.Text);

		var upload = new SolriVanUploadRequest(new byte[] { 1, 2, 3 }, "f.bin");
		var uploadRequest = new SolriVanAPIUploadRequest<SolriVanUploadRequest, SolriVanUploadRequest>(ServerUrl, ApiKey, "save", upload);
		Assert.True(uploadRequest.Send(out var saved, out error), error);
		Assert.Equal("f.bin", saved.Filename);
		// The server returns an upload code, which is later used to fetch the same bytes.
		Assert.False(saved.UploadCode.IsEmpty());

		var target = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin"));
		// This download passes the code in the query string; the next one sends it as a posted
		// body instead.
		var download = new SolriVanAPIRequest(ServerUrl, ApiKey, "download") { QueryString = new() { { "uploadCode", saved.UploadCode } } };
		Assert.True(download.Download(ServerUrl, ApiKey, target, pct => { }, out error), error);
		Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(target.FullName));
		target.Delete();
		var posted = new SolriVanAPIRequest(ServerUrl, ApiKey, "download", new Module.Do.Responses.UploadFile.Response { UploadCode = saved.UploadCode });
		Assert.True(posted.Download(ServerUrl, ApiKey, target, pct => { }, out error), error);
		Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(target.FullName));
		target.Delete();
		// A wrong key fails with the server's message and must leave no file behind.
		Assert.False(posted.Download(ServerUrl, "wrong-key", target, pct => { }, out error));
		Assert.Equal("invalid api key", error);
		Assert.False(File.Exists(target.FullName));
		// The connection to port 1 fails, and the error starts with "upload file failed because".
		Assert.False(new SolriVanAPIUploadRequest<SolriVanUploadRequest, SolriVanUploadRequest>("http://127.0.0.1:1", ApiKey, "save", upload).Send(out _, out error));
		Assert.StartsWith("upload file failed because", error);

		Assert.True(new SolriVanAPIRequest<Module.Do.Responses.UploadFile.Response>(ServerUrl, ApiKey, "upload").Upload(new byte[] { 4 }, "g.bin", out var uploaded, out error), error);
		Assert.False(uploaded.UploadCode.IsEmpty());

		Assert.False(new SolriVanAPIRequest<Echo>(ServerUrl, "wrong", "echo", new Echo()).Send(out _, out error));
		Assert.Equal("invalid api key", error);
		Assert.False(new SolriVanAPIRequest<Echo>("", ApiKey, "echo").Send(out _, out error));
		// An empty server URL is rejected with a fixed message.
		Assert.Equal("The ServerUrl specified is empty.", error);

		// Must run before the EchoRequest sends below, which go through the adapter.
		CurlClientAdapter.Use();
		var sent = await new EchoRequest(new Server(ServerUrl, ApiKey, "echo")) { data = new Echo { Text = "through the adapter" } }.Send();
		Assert.True(sent.IsSuccessful, sent.ErrorMessage);
		Assert.Equal("through the adapter", sent.Data.Text);
		// An empty action name makes the send fail.
		Assert.False((await new EchoRequest(new Server(ServerUrl, ApiKey, "")).Send()).IsSuccessful);
	}
}
