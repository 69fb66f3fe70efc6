/*
 * Holds the parts of a SolriVan API call: server, key, action name, HTTP method and optional form
 * and query fields. The data constructor serializes a model to JSON into a single "data" POST
 * field and sets the method to Post. Download sends the call through a FileDownloader to the
 * /apiv1/ action URL, with the key in an X-Authorization header and a 61-second timeout, and
 * writes the response to a file.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Selmelio.Core
{
    public class SolriVanAPIRequest
    {
        public SolriVanAPIRequest()
        {
        }

        public SolriVanAPIRequest(string serverUrl, string apiKey, string action)
        {
            ServerUrl = serverUrl;
            APIKey = apiKey;
            Action = action;
        }

        public SolriVanAPIRequest(string serverUrl, string apiKey, string action, iSerializable data)
            : this(serverUrl, apiKey, action)
        {
            Post = new Dictionary<string, string>()
            {
                { "data", JsonConvert.SerializeObject(data) }
            };
            Method = Curl.Methods.Post;
        }

        public string ServerUrl { get; set; }
        public string APIKey { get; set; }
        public string Action { get; set; }
        public Curl.Methods Method { get; set; }
        public Dictionary<string, string> Post { get; set; }
        public Dictionary<string, string> QueryString { get; set; }

        /// <summary>
        /// Uses the serverUrl and apiKey passed in, not the ServerUrl and APIKey properties;
        /// Method, Post and QueryString come from the instance.
        /// </summary>
        public bool Download(string serverUrl, string apiKey, FileInfo target, Action<double> progress, out string errorMessage)
        {
            var request = new FileDownloader(serverUrl + "/apiv1/?action=" + Action, target, progress)
            {
                Method = Method,
                Headers = new Dictionary<string, string>()
                {
                    { "X-Authorization", apiKey }
                },
                Post = Post,
                QueryString = QueryString,
                IsSolriVanServer = true,
                TimeoutInSeconds = 61,
            };
            if (!request.Download(out errorMessage))
            {
                return false;
            }

            return true;
        }
    }
}
