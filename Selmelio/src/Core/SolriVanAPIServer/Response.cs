/*
 * Response types for the API server built on SolriVanResponse; the generic one adds a constructor
 * that takes data.
 */
namespace Selmelio.Core.SolriVanAPIServer;

public abstract class Response : SolriVanResponse
{
	protected Response() { }
}

public class Response<T> : SolriVanResponse<T> where T : class
{
	public Response() { }
	public Response(T data) : base(data) { }
}
