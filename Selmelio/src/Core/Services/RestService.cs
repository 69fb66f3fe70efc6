/*
 * Wraps one HttpClient to send GET, POST, PUT, PATCH and DELETE requests, and turns each reply
 * into a Result holding a success flag, status code, raw body and, for typed calls, deserialized
 * data. Each public verb method first asks IsConnected, then goes through GetResponse, which calls
 * GetResponseMessage to perform the request and catch exceptions. The Result constructor reads the
 * body synchronously, and Result<T> then parses it with Deserializer. Subclasses hook in through
 * IsConnected, GetSerializerSettings, Deserializer and OnResult, and the typed path resends once
 * when OnResult leaves a failed result with Retry set.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using Selmelio.Core.NET8;
using Newtonsoft.Json;

namespace Selmelio.Core.Services;

public abstract class RestService
{
	/// <summary>
	/// Created once in the constructor and shared by every request this instance sends.
	/// </summary>
	protected HttpClient HttpClient { get; }
	/// <summary>
	/// Used both to serialize outgoing items and, through Deserializer, to parse replies; by
	/// default null values are left out when writing.
	/// </summary>
	protected JsonSerializerSettings SerializerSettings { get; set; }


	public RestService()
	{
		HttpClient = new HttpClient();
		// This is a virtual call made during construction, so a subclass override runs before that
		// subclass's own constructor body.
		SerializerSettings = GetSerializerSettings();
	}

	/// <summary>
	/// By default the service reports itself connected with no error. When an override returns
	/// false, callers return errorMessage as the failure or copy it into a Result&lt;T&gt;.
	/// </summary>
	protected virtual bool IsConnected(out Result errorMessage)
	{
		errorMessage = null;
		return true;
	}

	protected virtual JsonSerializerSettings GetSerializerSettings()
	{
		return new JsonSerializerSettings
		{
			NullValueHandling = NullValueHandling.Ignore
		};
	}


	/// <summary>
	/// Sends no body, and it is the only verb method that subclasses can override.
	/// </summary>
	public virtual async Task<Result<T>> Get<T>(string url) where T : class
	{
		if (!IsConnected(out var result))
		{
			return OnResult(new Result<T>(result));
		}

		return await GetResponse<T>(HttpClient, Methods.Get, url, null);
	}

	/// <summary>
	/// Serializes item with SerializerSettings and expects the reply to deserialize into the same
	/// type T.
	/// </summary>
	public async Task<Result<T>> Post<T>(string url, T item)
		where T : class
	{
		if (!IsConnected(out var result))
		{
			return OnResult(new Result<T>(result));
		}

		var json = JsonConvert.SerializeObject(item, SerializerSettings);
		return await GetResponse<T>(HttpClient, Methods.Post, url, json);
	}

	/// <summary>
	/// Sends json unchanged and returns an untyped Result, so the reply is never deserialized.
	/// </summary>
	public async Task<Result> PostJson(string url, string json)
	{
		if (!IsConnected(out var result))
		{
			return result;
		}

		return await GetResponse(HttpClient, Methods.Post, url, json);
	}

	/// <summary>
	/// Carries either the HttpResponseMessage or the exception from one call. A non-success status
	/// marks it failed and stores the status name and code.
	/// </summary>
	public class HttpResponseMessageResult : AsyncResult<HttpResponseMessage>
	{
		public HttpResponseMessageResult(HttpResponseMessage message) : base(message)
		{
			if (!message.IsSuccessStatusCode)
			{
				IsSuccessful = false;
				ErrorMessage = message.StatusCode.ToName();
				HttpStatusCode = message.StatusCode;
			}
		}

		/// <summary>
		/// The base receives ex.Message. When there is an inner exception, it and its message
		/// replace the outer ones, so the reported cause is one level deeper.
		/// </summary>
		public HttpResponseMessageResult(Exception ex) : base(ex.Message)
		{
			Exception = ex;

			if (ex.InnerException != null)
			{
				Exception = ex.InnerException;
				ErrorMessage = ex.InnerException.Message;
			}
		}

		public Exception Exception { get; }
		/// <summary>
		/// Set only for non-success replies; it stays at the default 0 after a success or an
		/// exception.
		/// </summary>
		public HttpStatusCode HttpStatusCode { get; }
	}

	#region Async Results

	/// <summary>
	/// Post, Put and Patch send json as a UTF-8 application/json body, while Get and Delete ignore
	/// json. Any exception comes back as a failed result and is not thrown.
	/// </summary>
	protected async Task<HttpResponseMessageResult> GetResponseMessage(HttpClient httpClient, Methods method, string url, string json)
	{
		try
		{
			HttpResponseMessage responseMessage;

			switch (method)
			{
				case Methods.Post:
					responseMessage = await httpClient.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));
					break;
				case Methods.Put:
					responseMessage = await httpClient.PutAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));
					break;
				case Methods.Patch:
					responseMessage = await httpClient.PatchAsync(url, new StringContent(json, Encoding.UTF8, "application/json"));
					break;
				case Methods.Delete:
					responseMessage = await httpClient.DeleteAsync(url);
					break;
				// Handles Get and also any other enum value.
				default: //Methods.Get:
					responseMessage = await httpClient.GetAsync(url);
					break;
			}

			return new HttpResponseMessageResult(responseMessage);
		}
		catch (Exception e)
		{
			return new HttpResponseMessageResult(e);
		}
	}

	#endregion

	#region Results
	protected Task<Result> GetResponse(HttpClient httpClient, Methods method, string url)
	{
		return GetResponse(httpClient, method, url, null);
	}

	protected Task<Result> GetResponse(HttpClient httpClient, Methods method, string url, string json)
	{
		return GetResponse(httpClient, new Request(this, method, url, json));
	}

	/// <summary>
	/// When the call itself failed, the Result is returned as built, without OnResult or LogError.
	/// Otherwise OnResult may replace it, and a result that is still failed logs its raw body.
	/// </summary>
	protected async Task<Result> GetResponse(HttpClient httpClient, Request req)
	{
		var messageResult = await GetResponseMessage(httpClient, req.Method, req.Url, req.Payload);
		if (!messageResult)
		{
			return new Result(req, messageResult);
		}

		var Result = OnResult(new Result(req, messageResult));
		if (!Result)
		{
			await Result.LogError();
		}

		return Result;
	}

	protected Task<Result<T>> GetResponse<T>(HttpClient httpClient, Methods method, string url) where T : class
	{
		return GetResponse<T>(httpClient, method, url, null);
	}

	protected Task<Result<T>> GetResponse<T>(HttpClient httpClient, Methods method, string url, string json) where T : class
	{
		return GetResponse<T>(httpClient, new Request(this, method, url, json));
	}

	internal class Response<T> where T : class
	{
		[JsonProperty("status")]
		public string Status { get; set; }

		[JsonProperty("message")]
		public string ErrorMessage { get; set; }

		[JsonProperty("data")]
		public T Data { get; set; }
	}

	/// <summary>
	/// Every outcome passes through OnResult, including HTTP failures. A success, or a failure
	/// without Retry, is returned at once. Otherwise the same Request is sent a second time.
	/// </summary>
	protected async Task<Result<T>> GetResponse<T>(HttpClient httpClient, Request req)
	{
		var messageResult = await GetResponseMessage(httpClient, req.Method, req.Url, req.Payload);

		var Result = OnResult(new Result<T>(req, messageResult, Deserializer<T>));
		if (Result)
		{
			return Result;
		}
		if (!Result.Retry)
		{
			return Result;
		}
		// retry once.
		messageResult = await GetResponseMessage(httpClient, req.Method, req.Url, req.Payload);
		// Only this second attempt's failure is logged here. Its Retry flag is not checked, so no
		// more than two requests go out.
		Result = OnResult(new Result<T>(req, messageResult, Deserializer<T>));
		if (!Result)
		{
			await Result.LogError();
		}
		return Result;
	}

	/// <summary>
	/// Overriding this changes how the body is parsed for every typed call.
	/// </summary>
	protected virtual T Deserializer<T>(string json)
	{
		return JsonConvert.DeserializeObject<T>(json, SerializerSettings);
	}

	/// <summary>
	/// An identity hook for typed results; overrides may inspect a result, replace it, or set
	/// Retry.
	/// </summary>
	protected virtual Result<T> OnResult<T>(Result<T> result)
	{
		return result;
	}

	/// <summary>
	/// An identity hook for untyped results; it runs only after the HTTP call succeeded, or for a
	/// failed connection check in Patch.
	/// </summary>
	protected virtual Result OnResult(Result result)
	{
		return result;
	}


	#endregion

	public async Task<Result> Put(string url, string json)
	{
		if (!IsConnected(out var result))
		{
			return result;
		}

		return await GetResponse(HttpClient, Methods.Put, url, json);
	}

	/// <summary>
	/// Unlike Put and Delete, this passes a failed connection check through OnResult.
	/// </summary>
	public async Task<Result> Patch(string url, string payload)
	{
		if (!IsConnected(out var result))
		{
			return OnResult(result);
		}

		return await GetResponse(HttpClient, Methods.Patch, url, payload);
	}

	public async Task<Result<T>> Patch<T>(string url, T item)
		where T : class
	{
		if (!IsConnected(out var result))
		{
			return OnResult(new Result<T>(result));
		}

		var json = JsonConvert.SerializeObject(item, SerializerSettings);
		return await GetResponse<T>(HttpClient, Methods.Patch, url, json);
	}

	public async Task<Result> Delete(string url)
	{
		if (!IsConnected(out var result))
		{
			return result;
		}

		return await GetResponse(HttpClient, Methods.Delete, url, null);
	}

	/// <summary>
	/// Records the runtime type name of the sending service, the verb, the URL and the payload, and
	/// stays attached to the Result.
	/// </summary>
	public class Request
	{
		public string RestService { get; set; }
		public Methods Method { get; set; }
		public string Url { get; set; }
		public string Payload { get; set; }

		public Request()
		{

		}

		public Request(RestService service, Methods method, string url)
		{
			this.RestService = service.GetType().Name;
			this.Method = method;
			this.Url = url;
		}

		public Request(RestService service, Methods method, string url, string payload) : this(service, method, url)
		{
			this.Payload = payload;
		}
	}

	/// <summary>
	/// The IsLogged flag lets LogError write at most once per instance.
	/// </summary>
	public class Result : AsyncResult
	{
		bool IsLogged;

		internal Result(string errorMessage) : base(errorMessage)
		{

		}

		/// <summary>
		/// Copies the reply's status and success flag, then reads the body into RawServerResponse.
		/// A read failure marks the result failed.
		/// </summary>
		public Result(Request req, HttpResponseMessageResult responseMessage) : base(responseMessage)
		{
			Request = req;
			ResponseMessage = responseMessage.Data;
			if (responseMessage.Data != null)
			{
				IsSuccessful = responseMessage.Data.IsSuccessStatusCode;
				StatusCode = responseMessage.Data.StatusCode;


				// The read runs on the thread pool, and Wait blocks the constructor until it ends;
				// exceptions from the read are caught inside, so Wait does not throw for them.
				var result = Task.Run(async () =>
				{
					try
					{
						var json = await responseMessage.Data.Content.ReadAsStringAsync();

						RawServerResponse = json;
					}
					catch (Exception ex)
					{
						IsSuccessful = false;
						ErrorMessage = "[Result] Failed to read response because " + ex.Message;
					}

				});

				result.Wait();

				// For a non-success status this message overwrites any earlier read error; for
				// example, status 404 gives "(404)" followed by the code's ToName text.
				if (!responseMessage.Data.IsSuccessStatusCode)
				{
					ErrorMessage = $"[Result] response was ({(int)responseMessage.Data.StatusCode}) {responseMessage.Data.StatusCode.ToName()}";
				}
			}

			// For a thrown request there is no response, so only this block applies and it copies
			// the exception message.
			if (responseMessage.Exception != null)
			{
				IsSuccessful = false;
				ErrorMessage = responseMessage.ErrorMessage;
			}
		}

		public Result(Request req, HttpStatusCode statusCode, bool isSuccessful) : base(isSuccessful)
		{
			Request = req;
			StatusCode = statusCode;
		}

		public Result(Request req, HttpStatusCode statusCode, string errorMessage, string rawServerResponse) : base(errorMessage)
		{
			Request = req;
			StatusCode = statusCode;
			RawServerResponse = rawServerResponse;
		}

		/// <summary>
		/// Runs the normal processing, then forces failure with the given message.
		/// </summary>
		public Result(Request req, HttpResponseMessageResult responseMessage, string errorMessage) : this(req, responseMessage)
		{
			IsSuccessful = false;
			ErrorMessage = errorMessage;
		}

		public HttpResponseMessage ResponseMessage { get; }
		public string RawServerResponse { get; set; }
		public HttpStatusCode StatusCode { get; set; }
		public Request Request { get; set; }
		/// <summary>
		/// Set by an OnResult override to ask GetResponse&lt;T&gt; for one resend.
		/// </summary>
		public bool Retry { get; set; }


		/// <summary>
		/// Logs RawServerResponse, not ErrorMessage. The category is the runtime type name, so a
		/// typed result logs under "Result`1".
		/// </summary>
		public Task LogError()
		{
			if (IsLogged)
			{
				return Task.CompletedTask;
			}

			IsLogged = true;

			this.Log(RawServerResponse);
			return Task.CompletedTask;
		}

	}

	public enum Methods
	{
		Get,
		Post,
		Put,
		Patch,
		Delete
	}

	public class Result<T> : Result
	{
		public T Data { get; protected set; }

		internal Result(string errorMessage) : base(errorMessage)
		{

		}

		/// <summary>
		/// Stops after an exception. An empty body is a failure, and so is a null or unparsable
		/// body on a success status.
		/// </summary>
		public Result(Request req, HttpResponseMessageResult responseMessage, Func<string, T> deserializer)
			: base(req, responseMessage)
		{
			if (responseMessage.Exception != null)
			{
				return;
			}

			if (RawServerResponse.IsEmpty())
			{
				IsSuccessful = false;
				// responseMessage.HttpStatusCode is set only for non-success replies, so a
				// successful empty reply produces a message starting with "[0]".
				if (responseMessage.HttpStatusCode == HttpStatusCode.NotFound)
				{
					ErrorMessage = $"[{responseMessage.HttpStatusCode}] [Result<{typeof(T).FullName}>] The server said that this item doesn't exist.";
				}
				else
				{
					ErrorMessage = $"[{responseMessage.HttpStatusCode}] [Result<{typeof(T).FullName}>] The server did not return any response.";
				}
				this.Log(ErrorMessage);
				return;
			}

			// A non-success reply that has a body keeps the failure set by the base and leaves
			// Data unset.
			if (responseMessage.Data != null && responseMessage.Data.IsSuccessStatusCode)
			{
				try
				{
					Data = deserializer(RawServerResponse);
					// A body of just "null" parses without error but gives null, and that is
					// treated as failure.
					if (Data == null)
					{
						IsSuccessful = false;
						ErrorMessage = "[Result<" + typeof(T).FullName + ">] Data is null after RawServerResponse deserialization";
						this.Log(ErrorMessage);
					}
				}
				catch (Exception ex)
				{
					IsSuccessful = false;
					ErrorMessage = "[Result<" + typeof(T).FullName + ">] Failed to deserialize response because " + ex.Message;
					this.Log(ErrorMessage);
					this.Log(RawServerResponse);
				}
			}
		}

		internal Result(Request req, HttpResponseMessageResult responseMessage, string errorMessage) : base(req, responseMessage, errorMessage)
		{
			IsSuccessful = false;
			ErrorMessage = errorMessage;
			this.Log(ErrorMessage);
		}

		/// <summary>
		/// Uses status NotExtended (510) as a marker and stores the exception's full text as the
		/// raw response.
		/// </summary>
		internal Result(Request req, string errorMessage, Exception ex) : base(req, HttpStatusCode.NotExtended, errorMessage, ex.ToString())
		{
		}

		/// <summary>
		/// Copies the request, status, message, raw body and success flag, but not Data,
		/// ResponseMessage or Retry. The connection-failure paths use this to turn IsConnected's
		/// Result into a Result&lt;T&gt;.
		/// </summary>
		internal Result(Result result) : base(result.Request, result.StatusCode, result.ErrorMessage, result.RawServerResponse)
		{
			IsSuccessful = result.IsSuccessful;
		}

		internal Result(Result result, string errorMessage) : this(result)
		{
			ErrorMessage = errorMessage;
			this.Log(ErrorMessage);
		}

		internal Result(Result result, T data) : this(result)
		{
			IsSuccessful = true;
			Data = data;
		}

		internal Result(Request req, T data) : base(req, HttpStatusCode.OK, true)
		{
			Data = data;
		}

		/// <summary>
		/// A success carries Data; otherwise only ErrorMessage is passed on.
		/// </summary>
		public AsyncResult<T> ToAsyncResult()
		{
			if (IsSuccessful)
			{
				return new AsyncResult<T>(Data);
			}

			return new AsyncResult<T>(ErrorMessage);
		}
	}
}
