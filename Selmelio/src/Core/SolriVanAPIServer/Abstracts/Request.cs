/*
 * Base request types: each request holds an IServer that is left out of JSON. Typed requests send
 * themselves through the adapter installed by HttpClientAdapter.Use, and ToResponse wraps data in
 * Response<T>.
 */
using Selmelio.Core.SolriVanAPIServer;
using Newtonsoft.Json;

namespace Selmelio.Core.SolriVanAPIServer.Abstracts;

public abstract class Request : iSerializable
{
	public Request() { }
	public Request(IServer server)
	{
		this.Server = server;
	}

	[JsonIgnore]
	public IServer Server { get; set; }
}

public abstract class Request<T> : Request where T : class, new()
{
	protected Request(IServer server) : base(server)
	{

	}

	public virtual Response<T> ToResponse(T data)
	{
		return new Response<T>(data);
	}


	public virtual Task<AsyncResult<T>> Send()
	{
		return HttpClientAdapter._Execute(this);
	}
}
