/*
 * Sends HTTP requests and downloads a URL into a file. HttpClientExtensions.GetResponseMessage
 * maps a Methods value to the matching HttpClient call and turns any thrown exception into a
 * failed AsyncResult. FileDownloader.Download adds QueryString to SourceUrl and sends Headers and
 * the form-encoded Post values on a new HttpClient. It rejects a failing status or a SolriVan JSON
 * error, then streams the body into Target and reports progress in whole percentages. The blocking
 * Download(out) and the static DownloadFile wrap that async method for synchronous callers.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using static Selmelio.Core.Curl;

namespace Selmelio.Core {

    public static class HttpClientExtensions {
        /// <summary>
        /// Sets the content type to JSON; only Post, JsonPost, Put and Patch send the payload, so
        /// Get and Delete ignore it.
        /// </summary>
        public static Task<AsyncResult<HttpResponseMessage>> GetResponseMessage(this HttpClient httpClient, Methods method, string url, string payload) =>
            GetResponseMessage(httpClient, method, url, payload, "application/json");

        public static async Task<AsyncResult<HttpResponseMessage>> GetResponseMessage(this HttpClient httpClient, Methods method, string url, string payload, string contentType) {
            try {
                HttpResponseMessage response;
                // Any value not listed falls through to GetAsync, as Get does.
                switch (method) {
                    case Methods.Post:
                    case Methods.JsonPost:
                        response = await httpClient.PostAsync(url, new StringContent(payload, System.Text.Encoding.UTF8, contentType));
                        break;
                    case Methods.Put:
                        response = await httpClient.PutAsync(url, new StringContent(payload, System.Text.Encoding.UTF8, contentType));
                        break;
                    case Methods.Patch:
                        response = await httpClient.PatchAsync(url, new StringContent(payload, System.Text.Encoding.UTF8, contentType));
                        break;
                    case Methods.Delete:
                        response = await httpClient.DeleteAsync(url);
                        break;
                    case Methods.Get:
                    default:
                        response = await httpClient.GetAsync(url);
                        break;
                }

                // Any response is a successful result whatever its status code, so callers must
                // check IsSuccessStatusCode themselves, as Download does.
                return new AsyncResult<HttpResponseMessage>(response);
            } catch (Exception ex) {
                // Only the message is kept, and the string constructor passes it to
                // AsyncResult.Logger when it is not empty.
                return new AsyncResult<HttpResponseMessage>(ex.Message);
            }
        }
    }

    public class FileDownloader {

        public string SourceUrl { get; }
        public FileInfo Target { get; }
        
        private Action<double> Progress { get; }

        /// <summary>
        /// Highest percentage seen so far; OnProgress ignores any value not above it.
        /// </summary>
        private double PercentCompleted;
        
        public bool IsSolriVanServer { get; set; }
        public int TimeoutInSeconds { get; set; } = 30;

        /// <summary>
        /// Passes a do-nothing callback so Progress can be called without a null check.
        /// </summary>
        public FileDownloader(string sourceUrl, FileInfo target) : this(sourceUrl, target, (pct) => { }) { }

        public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> Post { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> QueryString { get; set; } = new Dictionary<string, string>();

        public double PercentageMod {
            get; set;
        } = 10;

        public List<Cookie> Cookies { get; set; } = new List<Cookie>(); 

        public FileDownloader(string sourceUrl, FileInfo target, Action<double> progress) {
            this.SourceUrl = sourceUrl;
            this.Target = target;
            this.Progress = progress;
        }

        /// <summary>
        /// Builds a downloader with default settings for one URL and runs the blocking Download.
        /// </summary>
        public static bool DownloadFile(string fromUrl, FileInfo target, Action<double> progress, out string errorMessage) {

            FileDownloader downloader = new FileDownloader(fromUrl, target, progress);
            return downloader.Download(out errorMessage);
        }

        public Methods Method { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        

        /// <summary>
        /// Reports only increases that land on a multiple of PercentageMod. With the default 10,
        /// the sequence 9, 10, 10, 15, 20 calls Progress twice, with 10 and 20: 9 and 15 are not
        /// multiples, and the second 10 is not above PercentCompleted.
        /// </summary>
        private void OnProgress(int percentage) {
            var pct = Converters.ToDouble(percentage);
            if(pct > PercentCompleted) {
                PercentCompleted = pct;                
                if(PercentCompleted %  PercentageMod == 0) {
                    Progress(pct);
                }
            }
        }

        /// <summary>
        /// Succeeds at once when Target's folder exists; otherwise it tries to create the folder
        /// and turns any exception into errorMessage and false.
        /// </summary>
        private bool CreateDirectory(out string errorMessage) {

            if(Directory.Exists(Target.DirectoryName)) {
                errorMessage = null;
                return true;
            }
            try {
                Directory.CreateDirectory(Target.DirectoryName);
                errorMessage = null;
                return true;
            } catch (Exception ex) {
                errorMessage = "could not create directory because " + ex.Message;
                return false;
            }

        }
        
        public async Task<AsyncResult<FileInfo>> Download() {
            // Each query pair is added after '&', so SourceUrl must already hold the '?' that
            // starts its query string. A null or empty QueryString leaves the URL unchanged.
            var theUrl = SourceUrl;
            if(QueryString != null)
                foreach (var kvp in QueryString) theUrl = theUrl + "&" + kvp.Key + "=" + kvp.Value.Escape();

            // A POST sends the Post values as a form, as Curl does.
            using(var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(TimeoutInSeconds) }) {
                // The payload is the Post pairs joined as key=escaped value with '&', or empty
                // when Post is null. Headers go only on this client, because each call makes a new
                // one.
                var sent = await WithHeaders(client).GetResponseMessage(Method, theUrl, Post?.Select(p => p.Key + "=" + p.Value.Escape()).Join("&") ?? "", PostContentType);
                // A failure here means the request threw, for example on a timeout, and the result
                // carries that message.
                if(!sent) return new AsyncResult<FileInfo>(sent.ErrorMessage);
                using var response = sent.Data;
                // The SolriVan server answers a failed request with its JSON reply, which is not the file.
                if(IsSolriVanServer && response.Content.Headers.ContentType?.MediaType == "application/json" && !SolriVanAPIResponse.IsSuccessful(await response.Content.ReadAsStringAsync(), out var error))
                    return new AsyncResult<FileInfo>(error);
                // A 404 reply, for example, gives "download failed because the server answered
                // 404" followed by the reason phrase.
                if(!response.IsSuccessStatusCode) return new AsyncResult<FileInfo>("download failed because the server answered " + (int)response.StatusCode + " " + response.ReasonPhrase);
                Target.EnsureFolderExists();
             
                try {
                    // FileMode.CreateNew throws if Target already exists, and the catch turns that
                    // into a failed result, so an existing file is never overwritten.
                    using(var binaryFile = new FileStream(Target.FullName, FileMode.CreateNew))
                    using(var body = await response.Content.ReadAsStreamAsync()) {
                        // A hundredth of the reply at a time at most, so each whole percentage is reported.
                        var length = response.Content.Headers.ContentLength ?? 0;
                        // For a 1,000,000-byte reply the buffer is 10,000 bytes. A 50-byte reply
                        // gives 0, which is raised to 1. Anything above 8,192,000 bytes is capped
                        // at 81,920, and that cap is also used when there is no Content-Length.
                        var buffer = new byte[length > 0 ? Math.Clamp(length / 100, 1, 81920) : 81920];
                        long copied = 0;
                        for(int read; (read = await body.ReadAsync(buffer)) > 0;) {
                            await binaryFile.WriteAsync(buffer.AsMemory(0, read));
                            copied += read;
                            // Without a known length no progress is reported. With a length of
                            // 10,000 bytes and 2,500 copied, OnProgress gets 25.
                            if(length > 0) OnProgress((int)(copied * 100 / length));
                        }
                    }
                    // Refresh makes the returned FileInfo show the written file's existence and
                    // length instead of the state read before the download.
                    Target.Refresh();
                    return new AsyncResult<FileInfo>(Target);
                } catch(Exception ex) {
                    return new AsyncResult<FileInfo>(ex.Message);
                }

            }
            
        }

        /// <summary>
        /// Adds each header to the client's defaults, so it goes with every request on that client,
        /// and returns the same client for chaining.
        /// </summary>
        private HttpClient WithHeaders(HttpClient client) {
            foreach (var header in Headers) client.DefaultRequestHeaders.Add(header.Key, header.Value);
            return client;
        }

        /// <summary>
        /// Runs the async Download on the thread pool and blocks until it ends, so its awaits do
        /// not resume on the caller's context. The outcome becomes a bool plus errorMessage, which
        /// is null on success.
        /// </summary>
        public bool Download(out string errorMessage) {

            AsyncResult<FileInfo> result = null;
            Task.Run(async () => {
                result = await Download();
            }).Wait();
            
            if(!result) {
                errorMessage = result.ErrorMessage;
                return false;
            }

            errorMessage = null;
            return true;
        }
    }
}
