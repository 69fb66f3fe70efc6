using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Selmelio.Core
{
	/// <summary>
	/// Generic Typing for API responses.
	/// </summary>
	/// <typeparam name="T">The type to return.</typeparam>
	public class SolriVanAPIRequest<T> : SolriVanAPIRequest where T : class, iSerializable
	{
		public SolriVanAPIRequest(string serverUrl, string apiKey, string action) : base(serverUrl, apiKey, action)
		{
			// Ignored.
		}

		public SolriVanAPIRequest(string serverUrl, string apiKey, string action, iSerializable data) : base(serverUrl, apiKey, action, data)
		{
			// Ignored.
		}

		/// <summary>
		/// Sends the request and resolves the response JSON.
		/// </summary>
		/// <param name="data">Null on error, otherwise the un-boxed object of type T is filled-out.</param>
		/// <param name="errorMessage">Should be null if successful, otherwise it will contain details about the error.</param>
		/// <returns>True on success, or False on error.</returns>
		public virtual bool Send(out T data, out string errorMessage)
		{
			// When setup fails, nothing is sent and errorMessage holds the setup reason.
			if (!PreFab(out Curl curl, out errorMessage))
			{
				data = null;
				return false;
			}

			// Storage:
			List<string> errors = [];

			// Write logs here.
			curl.Log = (i) =>
			{
				// Each call makes its own list, so log lines never carry over between sends.
				errors.Add(i);
			};

			// On a transport failure, errorMessage comes from curl alone, and the logged lines are
			// not joined into it.
			if (!curl.Execute(out CurlResponse _response, out errorMessage))
			{
				data = default;
				return false;
			}

			// Collect all exceptions from the toolkit, just in-case.
			if (_response.Exceptions != null)
			{
				// Collected log lines and exceptions reach errorMessage only when the reply text
				// is empty. Otherwise Deserialize sets the message.
				errors.AddRange(from e in _response.Exceptions select e.ToString());
			}

			// Null-check:
			if (_response.Text.IsEmpty())
			{
				errors.Add("JSON response was empty.");
				errorMessage = errors.Join(Environment.NewLine);
				data = default;
				return false;
			}

			// All done.
			return SolriVanAPIResponse<T>.Deserialize(_response.Text, out data, out errorMessage);
		}

		/// <summary>
		/// Automates the tedious process of uploading a file.
		/// </summary>
		/// <param name="file">The file to open and streamline through cURL.</param>
		/// <param name="data">Null on error, otherwise the un-boxed object of type T is filled-out.</param>
		/// <param name="errorMessage">Should be null if successful, otherwise it will contain details about the error.</param>
		/// <returns>True on success, or False on error.</returns>
		public bool Upload(System.IO.FileInfo file, out T data, out string errorMessage)
		{
			// The whole file is read into memory, and only its name and extension are sent as the
			// filename.
			return Upload(file.ReadBinary(), file.Name, out data, out errorMessage);
		}

		/// <summary>
		/// Sends the request and resolves the response JSON.
		/// </summary>
		/// <param name="file">The binary file simulation of the upload, as it is to read.</param>
		/// <param name="filename">The name of the file being uploaded. Note this doesn't have to be valid for structural purposes, as long as it's the FILENAME and EXTENSION.</param>
		/// <param name="data">Null on error, otherwise the un-boxed object of type T is filled-out.</param>
		/// <param name="errorMessage">Should be null if successful, otherwise it will contain details about the error.</param>
		/// <returns>True on success, or False on error.</returns>
		public bool Upload(byte[] file, string filename, out T data, out string errorMessage)
		{
			if (!PreFab(out Curl curl, out errorMessage))
			{
				data = null;
				return false;
			}

			// Storage:
			List<string> errors = [];

			// Write logs here.
			curl.Log = (i) =>
			{
				errors.Add(i);
			};

			// Failure handling follows the same path as Send.
			if (!curl.Upload(file, filename, out CurlResponse _response, out errorMessage))
			{
				data = default;
				return false;
			}

			// Collect all exceptions from the toolkit, just in-case.
			if (_response.Exceptions != null)
			{
				errors.AddRange(from e in _response.Exceptions select e.ToString());
			}

			// Null-check:
			if (_response.Text.IsEmpty())
			{
				errors.Add("JSON response was empty.");
				errorMessage = errors.Join(Environment.NewLine);
				data = default;
				return false;
			}

			// All done.
			return SolriVanAPIResponse<T>.Deserialize(_response.Text, out data, out errorMessage);
		}

		/// <summary>
		/// Checks ServerUrl and APIKey before any request is built, and gives a null curl with a
		/// message if either is empty. The URL has the form ServerUrl + "/apiv1/?action=" + Action.
		/// </summary>
		private bool PreFab(out Curl curl, out string errorMessage)
		{
			// Null-check:
			if (ServerUrl.IsEmpty())
			{
				errorMessage = "The ServerUrl specified is empty.";
				curl = null;
				return false;
			}

			// Null-check:
			if (APIKey.IsEmpty())
			{
				errorMessage = "APIKey being sent is empty.";
				curl = null;
				return false;
			}

			// Build the request:
			curl = new Curl(ServerUrl + "/apiv1/?action=" + Action)
			{
				Method = Method,
				Retries = 1,
			};

			// Authorization header:
			curl.AddHeader("X-Authorization", APIKey);

			// Post and querystring data:
			if (Post != null)
			{
				foreach (var _pv in Post)
				{
					curl.AddPostVariable(_pv.Key, _pv.Value, false);
				}
			}
			if (QueryString != null)
			{
				// The action already sits in the URL, so a query value with the key "action" is
				// skipped to avoid sending it twice.
				foreach (var _qs in QueryString.Where(i => i.Key != "action"))
				{
					curl.AddGetVariable(_qs.Key, _qs.Value, false);
				}
			}

			// All done.
			errorMessage = null;
			return true;
		}
	}
}
