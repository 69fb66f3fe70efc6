/*
 * Sends a file-backed request in two steps. The bytes are first uploaded through Request.Upload,
 * which returns an upload code, and the request model carrying that code is then posted to the
 * named action through SolriVanAPIRequest<TResponse>. File and Filename must both be set, or
 * nothing is sent.
 */
using Selmelio.Module.Do.Responses.UploadFile;

namespace Selmelio.Core
{
    public class SolriVanAPIUploadRequest<TRequest, TResponse>
        where TRequest : SolriVanUploadRequest
        where TResponse : class, iSerializable
    {
        public SolriVanAPIUploadRequest(string serverUrl, string apiKey, string action, TRequest data)
        {
            ServerUrl = serverUrl;
            APIKey = apiKey;
            Action = action;
            Data = data;
        }

        public string ServerUrl { get; set; }
        public string APIKey { get; set; }
        public string Action { get; set; }
        public TRequest Data { get; set; }

        public bool Send(out TResponse response, out string errorMessage)
        {
            // These checks run before any network call, so a missing file or name never starts an
            // upload.
            if (Data.File == null)
            {
                errorMessage = "did not send upload request because Data.File is null";
                response = default;
                return false;
            }
            if (Data.Filename == null)
            {
                errorMessage = "did not send upload request because Data.Filename is null";
                response = default;
                return false;
            }

            // Upload failures get the "upload file failed because" prefix, which separates them
            // from errors of the action call.
            if (Request.Upload(ServerUrl, APIKey, Data.File, Data.Filename, out var uploadCode, out errorMessage) == false)
            {
                errorMessage = "upload file failed because " + errorMessage;
                response = default;
                return false;
            }

            // Data is changed in place: after a successful upload its UploadCode stays set even if
            // the following action call fails.
            Data.UploadCode = uploadCode;
            var request = new SolriVanAPIRequest<TResponse>(ServerUrl, APIKey, Action, Data)
            {
                Method = Curl.Methods.Post
            };
            return request.Send(out response, out errorMessage);
        }
    }
}
