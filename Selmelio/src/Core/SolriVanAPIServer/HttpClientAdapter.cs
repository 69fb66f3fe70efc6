/*
 * Holds one process-wide adapter. _Execute fails with a setup message until Use installs one.
 * After that, ExecuteAsync checks the server, URL and API key, asks the subclass's GetResponse for
 * the response envelope, and unwraps its data field into AsyncResult<T>.
 */
using Selmelio.Core;
using Selmelio.Core.SolriVanAPIServer.Abstracts;

namespace Selmelio.Core.SolriVanAPIServer;

public abstract class HttpClientAdapter
{
	/// <summary>
	/// Each Use call replaces this for every later request.
	/// </summary>
	static HttpClientAdapter Current;

	protected abstract Task<AsyncResult<SolriVanResponse<T>>> GetResponse<T>(Request<T> req) where T : class, new();

	internal async Task<AsyncResult<T>> ExecuteAsync<T>(Request<T> req) where T : class, new()
	{
		if (req.Server == null)
		{
			return new AsyncResult<T>("server is not configured in request");
		}
		if (req.Server.Url.IsEmpty())
		{
			return new AsyncResult<T>("server url is not configured in request");
		}
		if (req.Server.APIKey.IsEmpty())
		{
			return new AsyncResult<T>("server apikey is not configured in request");
		}

		AsyncResult<SolriVanResponse<T>> result = await GetResponse(req);
		if (!result)
		{
			return new AsyncResult<T>(result.ErrorMessage);
		}

		// A successful envelope without data still counts as failure; for example, under
		// CurlClientAdapter the message reads "[CurlClientAdapter] no data found in response."
		if (result.Data.data == null)
		{
			return new AsyncResult<T>("[" + GetType().Name + "] no data found in response.");
		}

		return new AsyncResult<T>(result.Data.data);
	}

	public static void Use(HttpClientAdapter adapter)
	{
		Current = adapter;
	}

	internal static Task<AsyncResult<T>> _Execute<T>(Request<T> req) where T : class, new()
	{
		if (Current == null)
		{
			return Task.FromResult(new AsyncResult<T>("You must configure the HttpClientAdapter by calling HttpClientAdapter.Use(HttpClientAdapter adapter)"));
		}

		return Current.ExecuteAsync(req);
	}
}
