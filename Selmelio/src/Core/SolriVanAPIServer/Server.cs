/*
 * Describes an API endpoint as a URL, API key and action, implemented with read-only properties
 * set by a primary constructor.
 */
namespace Selmelio.Core.SolriVanAPIServer;

public interface IServer
{
	string Url { get; }
	string APIKey { get; }
	string Action { get; }
}

public class Server(string url, string apiKey, string action) : IServer
{
	public string Url { get; } = url;
	public string APIKey { get; } = apiKey;
	public string Action { get; } = action;
}
