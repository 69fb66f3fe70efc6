// Stand-in for the SolriVan API server; it is not the real server. It answers the client at
// {server}/apiv1/?action=... with {"status", "message", "data"}, on the loopback port that
// SOLRIVAN_STUB_PORT gives, and takes the key that SOLRIVAN_API_KEY gives in X-Authorization.
// - a wrong key: status ERROR with a message
// - a multipart upload (field "bilddatei"): the file is kept in memory and its code is the data
// - a request with an uploadCode in the query or the form, or the action "download" with one in
//   the posted "data" JSON: the bytes of that upload
// - any other action: the posted "data" JSON is the data
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

var port = Environment.GetEnvironmentVariable("SOLRIVAN_STUB_PORT") ?? "5099";
var apiKey = Environment.GetEnvironmentVariable("SOLRIVAN_API_KEY") ?? "stub-key";
var uploads = new ConcurrentDictionary<string, byte[]>();

var builder = WebApplication.CreateSlimBuilder(args);
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
var app = builder.Build();

app.Map("/apiv1/", async (HttpRequest request) =>
{
	if (request.Headers["X-Authorization"] != apiKey)
		return Results.Json(new { status = "ERROR", message = "invalid api key" });

	var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
	if (form?.Files["bilddatei"] is { } file)
	{
		using var bytes = new MemoryStream();
		await file.CopyToAsync(bytes);
		var code = Guid.NewGuid().ToString("N");
		uploads[code] = bytes.ToArray();
		return Results.Json(new { status = "OK", message = "", data = new { uploadCode = code } });
	}

	string data = form?["data"].FirstOrDefault();
	string uploadCode = request.Query["uploadCode"].FirstOrDefault() ?? form?["uploadCode"].FirstOrDefault()
		?? (request.Query["action"] == "download" && !string.IsNullOrEmpty(data) ? JsonNode.Parse(data, new() { PropertyNameCaseInsensitive = true })?["uploadCode"]?.GetValue<string>() : null);
	if (uploadCode != null)
		return uploads.TryGetValue(uploadCode, out var stored) ? Results.Bytes(stored) : Results.Json(new { status = "ERROR", message = "no upload " + uploadCode });

	if (string.IsNullOrEmpty(data))
		return Results.Json(new { status = "ERROR", message = $"no data posted for action {request.Query["action"]}" });
	return Results.Text($"{{\"status\":\"OK\",\"message\":\"\",\"data\":{data}}}", "application/json");
});

app.Run();
