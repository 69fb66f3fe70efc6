using Newtonsoft.Json;
using Selmelio.Core;

namespace Selmelio.Module.Do.Responses.UploadFile;

/// <summary>
/// Uploads a file to the SolriVan server, which answers the code the upload is known by.
/// </summary>
public static class Request
{
	public const string Action = "upload-file";

	public static bool Upload(string serverUrl, string apiKey, byte[] file, string filename, out string uploadCode, out string errorMessage)
	{
		var request = new SolriVanAPIRequest<Response>(serverUrl, apiKey, Action) { Method = Curl.Methods.Post };
		uploadCode = request.Upload(file, filename, out var response, out errorMessage) ? response.UploadCode : null;
		return uploadCode != null;
	}
}

public class Response : iSerializable
{
	[JsonProperty("uploadCode")]
	public string UploadCode { get; set; }
}
