/*
 * A JSON envelope with status, message and, in the generic form, data; the property names are
 * written the same as the JSON keys.
 */
using Newtonsoft.Json;

namespace Selmelio.Core.SolriVanAPIServer;

public interface ISolriVanResponse
{
	string status { get; set; }
	string message { get; set; }
}

public interface ISolriVanResponse<T> : ISolriVanResponse where T : class
{
	T data { get; set; }
}

public class SolriVanResponse<T> : SolriVanResponse, ISolriVanResponse<T> where T : class
{
	public SolriVanResponse() { }

	public SolriVanResponse(T _data)
	{
		this.data = _data;
	}

	public SolriVanResponse(string errorMessage) : base(errorMessage)
	{

	}

	public T data { get; set; }
}

public class SolriVanResponse : iSerializable, ISolriVanResponse
{
	public SolriVanResponse() { }

	/// <summary>
	/// Marks the envelope as an error with status "ERROR" and places the text in message; data is
	/// left null.
	/// </summary>
	public SolriVanResponse(string errorMessage)
	{
		status = "ERROR";
		message = errorMessage;
	}

	public string status { get; set; }

	/// <summary>
	/// Also used as the error message
	/// </summary>
	public string message { get; set; }

	/// <summary>
	/// use this to de-serialize any response
	/// </summary>
	public static bool Deserialize<TResponse>(string json, out TResponse response, out string errorMessage) where TResponse : SolriVanResponse
	{
		try
		{
			response = JsonConvert.DeserializeObject<TResponse>(json);
			errorMessage = null;
			return true;
		}
		catch (Exception ex)
		{
			errorMessage = ex.Message;
			response = null;
			return false;
		}
	}
}
