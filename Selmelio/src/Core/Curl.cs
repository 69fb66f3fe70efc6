/*
 * Builds an HTTP request from the instance's properties, sends it and wraps the reply in a
 * CurlResponse. The synchronous Execute blocks on ExecuteAsync, which calls Send. Send gets a
 * fresh client from CreateRequest and passes Method, RequestUrl (Url plus the Get variables) and
 * the PostToString body to GetResponseMessage. Any exception becomes a failed AsyncResult carrying
 * its message. Headers, Cookies and ContentType live on the instance, so what one call writes into
 * them carries over to the next. Upload sends a multipart form through a client built the same
 * way.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Selmelio.Core
{
	public class Curl
	{
		//create .net std lib http client on each call to improve SOA architecture
		private HttpClient HttpClientGetter()
		{
			// A new client is made for every request and takes Timeout, the proxy, cookies, redirect
			// and decompression settings as they are at that moment, so a change applies from the
			// next call on.
			var handler = new HttpClientHandler() { AllowAutoRedirect = AllowRedirect, CookieContainer = CookieContainer ?? Cookies, AutomaticDecompression = AutomaticDecompression ?? DecompressionMethods.None };
			// When Proxy is null, the handler keeps its own default proxy setting.
			if (Proxy != null) handler.Proxy = Proxy;
			// Timeout is in milliseconds, so the default 120000 gives two minutes.
			return new HttpClient(handler) { Timeout = TimeSpan.FromMilliseconds(Timeout) };
		}

		/// <summary>
		/// CreateRequest uses this only when Method is Post and no ContentType has been set.
		/// </summary>
		public const string PostContentType = "application/x-www-form-urlencoded";

		/// <summary>
		/// timeout in milliseconds
		/// </summary>
		public int Timeout { get; set; } = 120000; // 2 minutes
		public int Retries { get; set; } = 3;

		public string Username { get; set; } = "";
		public string Password { get; set; } = "";
		public bool AllowRedirect { get; set; } = true;
		/// <summary>
		/// The raw request body; PostToString sends it as is or joins it with the Post variables.
		/// </summary>
		public string PostText { get; set; } = "";

		//even for single thread use, this is preferred because it performs better than a regular dictionary
		public ConcurrentDictionary<string, string> Headers { get; set; } = new();
		/// <summary>
		/// This is used only while CookieContainer is null. The same container object goes to each
		/// new handler, so cookies from one call are sent on later calls from this instance.
		/// </summary>
		public CookieContainer Cookies { get; set; } = new();
		public ConcurrentDictionary<string, string> Post { get; set; } = new();
		public ConcurrentDictionary<string, string> Get { get; set; } = new();
		/// <summary>
		/// SetHeaders appends a message for each header it can't add; the shown code never clears
		/// this list.
		/// </summary>
		public List<string> ErrorMessages { get; } = new();

		/// <summary>
		/// define which logging mechanism you would like.  This defaults to Console.WriteLine.
		/// </summary>
		public Action<string> Log { get; set; } = Console.WriteLine;

		public Curl(string url)
		{
			Url = url;
		}

		public string Url { get; set; }
		/// <summary>
		/// The getter uses integer division, so a Timeout of 1500 reads as 1; setting 30 stores
		/// 30000.
		/// </summary>
		public int TimeoutInSeconds
		{
			get => Timeout / 1000;
			set => Timeout = value * 1000;
		}
		public DecompressionMethods? AutomaticDecompression { get; set; }
		/// <summary>
		/// When set, this replaces Cookies as the container given to each handler.
		/// </summary>
		public CookieContainer CookieContainer { get; set; }
		public enum Methods
		{
			Get,
			Post,
			JsonPost,

			/// <summary>
			/// HTTP Request Method "DELETE".  "Delete" interferes with SQL method naming
			/// </summary>
			Delete,
			Put,
			Patch
		};

		public Methods Method { get; set; }
		public string UserAgent { get; set; }
		public bool KeepAlive { get; set; }

		public Curl AddBasicAuthorization(string username, string password)
		{
			// For username "a" and password "b", the text "a:b" is encoded by ToBase64. This is
			// stored under the same Authorization key that AddBearerToken uses.
			var key = StringExtensions.ToBase64(username + ":" + password);
			AddHeader("Authorization", "Basic " + key);
			return this;
		}

		public Curl AddBearerToken(string token)
		{
			AddHeader("Authorization", "Bearer " + token);
			return this;
		}

		/// <summary>
		/// awesome post
		/// </summary>
		public Curl AddJsonPost(string requestData)
		{
			Method = Methods.JsonPost;
			ContentType = "application/json";
			// PostToString sends this unchanged unless Post variables also exist.
			PostText = requestData; //don't escape
			return this;
		}

		public Curl AddJsonPost<T>(T requestData, JsonSerializerSettings serializerSettings)
		{
			Method = Methods.JsonPost;
			ContentType = "application/json";
			PostText = JsonConvert.SerializeObject(requestData, serializerSettings);
			return this;
		}

		public Curl AddJsonPost<T>(T requestData) 
		{
			Method = Methods.JsonPost;
			ContentType = "application/json";
			PostText = JsonConvert.SerializeObject(requestData);
			return this;
		}

		/// <summary>
		/// Method keeps its default, Get, so this sends a GET to the url with no body.
		/// </summary>
		public static bool Execute(string url, out CurlResponse response, out string errorMessage)
		{
			var req = new Curl(url);
			return req.Execute(out response, out errorMessage);
		}


		public Boolean Execute(out CurlResponse response, out string errorMessage)
		{
			AsyncResult<CurlResponse> result = null;

			// The async work runs on the thread pool and this thread waits for it. ExecuteAsync
			// turns exceptions into a failed result, so result is set once Wait returns.
			Task.Run(async () => 
			{ 
				result = await ExecuteAsync();
			}).Wait();
            if (result.IsSuccessful == false)
            {
                errorMessage = result.ErrorMessage;
                response = null;
                return false;
            }

            response = result.Data;
            errorMessage = null;
            return true;
        }

        public async Task<AsyncResult<CurlResponse>> ExecuteAsync()
		{
			try
			{
				// Failures while building the request, sending it or reading the reply all come
				// back as a failed result rather than an exception.
				return await Send();
			}
			catch (Exception ex)
			{
				return new AsyncResult<CurlResponse>(ex.Message);
			}
		}

		public IWebProxy Proxy { get; set; }
		public void SetProxy(string address)
		{
			// new Uri throws UriFormatException if address is not a valid absolute URI.
			Proxy = new WebProxy()
			{
				Address = new Uri(address)
			};				
		}

		/// <summary>
		/// When true, the body is not read as text; callers read it with CurlResponse.GetBytes.
		/// </summary>
		public bool IsBinaryResponse { get; set; }

		private async Task<AsyncResult<CurlResponse>> Send()
		{
			// For Method Get, PostToString returns an empty body.
			var res = await CreateRequest().GetResponseMessage(Method, RequestUrl, PostToString(), ContentType);
			if(res.IsSuccessful == false)
			{
				return new AsyncResult<CurlResponse>(res.ErrorMessage);
			}

			return new AsyncResult<CurlResponse>(await CurlResponse.New(res.Data, IsBinaryResponse));
		}

		public bool IgnoreSSLErrors { get; set; }

		private HttpClient CreateRequest()
		{
			var client = HttpClientGetter();

			// The default is stored on the instance, so a later call keeps it even after Method
			// changes.
			if (ContentType.IsEmpty())
			{
				if (Method == Methods.Post)
				{
					ContentType = PostContentType;
				}
				else if (Method == Methods.JsonPost)
				{
					ContentType = "application/json";
				}
			}

			SetHeaders(client);
			return client;
		}

		public string Referer { get; set; }

		private string RequestUrl
		{
			get
			{
				var uri = Url;
				var varsString = GetToString();
				if (varsString.IsEmpty() == false)
				{
					if (uri.Contains("?") == false)
						uri += "?";
					if (uri.EndsWith("?") == false && uri.EndsWith("&") == false)
						uri += "&";
					uri += varsString;
				}

				return uri;
			}
		}

		public string ContentType { get; set; }

		private void SetHeaders(HttpClient req)
		{

			// The user agent is written into Headers itself, so it stays there for later calls.
			if (UserAgent.IsEmpty() == false)
				Headers["user-agent"] = UserAgent;

			//http://stackoverflow.com/questions/540896/c-sharp-enumerating-collections-and-adding-to-collections
			foreach (KeyValuePair<string, string> entry in Headers.ToArray())
			{
				try
				{
					var key = entry.Key.ToLowerInvariant();
					// DefaultRequestHeaders.Add throws for names it rejects, such as content
					// headers like Content-Type. The error is recorded and the remaining headers
					// are still added.
					req.DefaultRequestHeaders.Add(entry.Key, entry.Value);
				}
				catch (Exception ex)
				{
					ErrorMessages.Add($"Error setting header {entry.Key}={entry.Value} because " + ex.Message);
				}
			}
		}

        /// <summary>
        /// Pairs are joined with "&amp;" through AddToList, so {a=1, b=2} gives "a=1&amp;b=2" in
        /// the dictionary's enumeration order. Values were escaped when added unless marked
        /// encoded, and keys are used as given.
        /// </summary>
        private string IDictionaryToVars(IDictionary<string, string> dict)
		{
			string returnVal = "";

			//http://stackoverflow.com/questions/540896/c-sharp-enumerating-collections-and-adding-to-collections
			foreach (KeyValuePair<string, string> entry in dict.ToArray())
			{
				returnVal = returnVal.AddToList(entry.Key + "=" + entry.Value, "&");
			}

			return returnVal;
		}

		private string GetToString()
		{
			return IDictionaryToVars(Get);
		}

		private string PostToString()
		{
			// A GET request sends no body even when Post variables or PostText are set.
			if (Method == Methods.Get)
			{
				//if not post, return nothing
				return string.Empty;
			}

			if (PostText.IsEmpty())
			{
				return IDictionaryToVars(Post);
			}
			else
			{
				if (Post.Count == 0)
				{
					return PostText;
				}
				else
				{
					//need to append the postVars list in the IDictionary
					if (PostText.EndsWith("&") == false)
						return PostText + "&" + IDictionaryToVars(Post);
					else
						return PostText + IDictionaryToVars(Post);
				}
			}
		}

		public void AddGetVariable(string key, string value)
		{
			AddGetVariable(key, value, false);
		}

		public void AddGetVariable(string key, string value, bool isEncoded)
		{
			AddVariable(Get, key, value, isEncoded);
		}

		public void AddPostVariable(string key, string value)
		{
			AddPostVariable(key, value, false);
		}

		public void AddPostVariable(string key, string value, bool isEncoded)
		{
			AddVariable(Post, key, value, isEncoded);
		}

		public void AddPostVariables(Dictionary<string, string> dict)
		{
			AddPostVariables(dict, false);
		}

		public void AddPostVariables(Dictionary<string, string> dict, bool isEncoded)
		{
			foreach (var key in dict)
			{
				AddPostVariable(key.Key, key.Value, isEncoded);
			}
		}

		private void AddVariable(ConcurrentDictionary<string, string> collection, string key, string value, bool isEncoded)
		{
			// Only the value is escaped; the key is stored as given.
			if (isEncoded == false)
				value = value.Escape();
			collection.Set(key, value);
		}

		public Curl AddHeader(string key, string value)
		{
			Headers.Set(key, value);
			return this;
		}

		public void AddHeaders(IDictionary<string, string> dict)
		{
			foreach (var key in dict)
			{
				// TryAdd leaves a header that already exists unchanged, while AddHeader replaces
				// it through Set.
				Headers.TryAdd(key.Key, key.Value);
			}
		}

		public bool Upload(FileInfo file, out CurlResponse response, out string errorMessage)
		{
			return Upload(file.ReadBinary(), file.Name, out response, out errorMessage);
		}

		public async Task<AsyncResult<CurlResponse>> Upload(byte[] image, string fileName)
		{
			try
			{
				// Headers, such as the authorization key, and Timeout are applied as for Execute.
				using var client = CreateRequest();

				// The boundary comes from the current time formatted with the invariant culture.
				string boundary = "Upload----" + DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture);
				using var content = new MultipartFormDataContent(boundary);
				// The image bytes are sent under the fixed form field name "bilddatei" with
				// fileName as the file name.
				content.Add(new StreamContent(new MemoryStream(image)), "bilddatei", fileName);

				// This posts to Url alone, so Get variables and Method are not used here.
				using var message = await client.PostAsync(Url, content);

				// The reply is always read as text here, whatever IsBinaryResponse is set to.
				var val = await CurlResponse.New(message, false);
				return new AsyncResult<CurlResponse>(val);
			}
			catch (Exception ex)
			{
				// A request that fails, such as one to a server that can't be reached, is reported as Execute reports it.
				return new AsyncResult<CurlResponse>(ex.Message);
			}
		}

		public bool Upload(byte[] binaryData, string fileName, out CurlResponse response, out string errorMessage)
		{
			// Like Execute, this blocks on the async Upload, which catches exceptions, so result
			// is set after Wait.
			AsyncResult<CurlResponse> result = null;
			Task.Run(async () =>
			{
				result = await Upload(binaryData, fileName);
			}).Wait();

			if(result.IsSuccessful == false)
			{
				response = null;
				errorMessage = result.ErrorMessage;
				return false;
			}

			response = result.Data;
			errorMessage = null;
			return true;
		}
	}
}
