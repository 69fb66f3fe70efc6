/*
 * Wraps an HttpResponseMessage. For non-binary replies, New reads the body into Text and copies
 * StatusCode. For binary ones, Text stays null and StatusCode keeps its default of 0, and callers
 * read the body through GetBytes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http.Headers;

namespace Selmelio.Core
{
	public class CurlResponse
	{
		internal static async Task<CurlResponse> New(HttpResponseMessage message, bool isBinary)
		{
			var r = new CurlResponse(message);
			if(isBinary == false) 
				await r.Fill();
			return r;
		}

		private HttpResponseMessage Response { get; }
		private CurlResponse(HttpResponseMessage response)
		{
			Response = response;
		}

		private async Task Fill()
		{
			try
			{
				// If reading fails, Text stays null, but StatusCode is still set below.
				Text = await Response.Content.ReadAsStringAsync();
			}
			catch
			{
				//this allows us to get other properties and won't throw an error
			}

			StatusCode = Response.StatusCode;
		}

		#region primary properties

		public string Text { get; private set; }
		public HttpStatusCode StatusCode { get; private set; }

		public List<Exception> Exceptions { get; private set; }

		#endregion

		public Task<byte[]> GetBytes()
		{
			return Response.Content.ReadAsByteArrayAsync();
		}
	}
}
