/*
 * Checks that the request has a server, URL, API key and action, then posts it through a
 * SolriVanAPIRequest whose Send returns through out parameters. Every outcome is wrapped in an
 * already completed task.
 */
using Selmelio.Core.SolriVanAPIServer.Abstracts;
using static Selmelio.Core.Curl;

namespace Selmelio.Core.SolriVanAPIServer;

public class CurlClientAdapter : HttpClientAdapter
{
	protected override Task<AsyncResult<SolriVanResponse<T>>> GetResponse<T>(Request<T> req)
	{
		if (req.Server == null)
		{
			return Task.FromResult(new AsyncResult<SolriVanResponse<T>>("no server defined in request"));
		}
		if (req.Server.Url.IsEmpty())
		{
			return Task.FromResult(new AsyncResult<SolriVanResponse<T>>("no server url defined in request"));
		}
		if (req.Server.APIKey.IsEmpty())
		{
			return Task.FromResult(new AsyncResult<SolriVanResponse<T>>("no apikey defined in request"));
		}
		// The action is checked only here; the base ExecuteAsync checks just the server, URL and
		// API key.
		if (req.Server.Action.IsEmpty())
		{
			return Task.FromResult(new AsyncResult<SolriVanResponse<T>>("no action defined in request"));
		}

		SolriVanAPIRequest<Response<T>> apiReq = new SolriVanAPIRequest<Response<T>>(req.Server.Url, req.Server.APIKey, req.Server.Action, req);
		apiReq.Method = Methods.Post;
		if (!apiReq.Send(out Response<T> response, out var errorMessage))
		{
			return Task.FromResult(new AsyncResult<SolriVanResponse<T>>(errorMessage));
		}

		// Response<T> derives from SolriVanResponse<T>, so the whole parsed envelope becomes the
		// result's data.
		return Task.FromResult(new AsyncResult<SolriVanResponse<T>>(response));
	}

	/// <summary>
	/// Installs a new CurlClientAdapter, so a caller need not build one.
	/// </summary>
	public static void Use()
	{
		Use(new CurlClientAdapter());
	}
}
