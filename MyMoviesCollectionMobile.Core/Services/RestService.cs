/*
 * Sends GET and POST requests to the web service and turns each JSON reply into the caller's type.
 * Both methods put the base address before the relative url and differ only in where the
 * parameters go: the query string for GET, a form body for POST. Both hand the response to
 * ReadAsync.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using EShyMedia.ClientApi.SimpleRestClient;
using MyMoviesCollectionMobile.Core.Entities;
using Newtonsoft.Json;

namespace MyMoviesCollectionMobile.Core.Services
{
	/// <summary>
	/// Calls the web service at Endpoints.BaseUrl, or at the address in the MYMOVIES_API_URL
	/// environment variable when it is set.
	/// </summary>
	public class RestService : IRestService
	{
		/// <summary>
		/// Static, so all instances share one HttpClient and its connections instead of opening new
		/// ones per request.
		/// </summary>
		private static readonly HttpClient HttpClient = new HttpClient();
		private readonly string _baseUrl = Environment.GetEnvironmentVariable("MYMOVIES_API_URL") ?? Endpoints.BaseUrl;

		public async Task<T> MakeGetRequestAsync<T>(string url, RestParameters restParameters)
		{
			// Keys and values are escaped so that a & or = inside a value can't split the query;
			// for example a key q with the value "a b" gives q=a%20b. With no parameters the url
			// ends in a bare ?.
			var query = string.Join("&", restParameters.Parameters.Select(x => Uri.EscapeDataString(x.Key) + "=" + Uri.EscapeDataString(x.Value)));

			return await ReadAsync<T>(await HttpClient.GetAsync(_baseUrl + url + "?" + query));
		}

		public async Task<T> MakePostRequestAsync<T>(string url, RestParameters restParameters)
		{
			return await ReadAsync<T>(await HttpClient.PostAsync(_baseUrl + url, new FormUrlEncodedContent(restParameters.Parameters)));
		}

		private static async Task<T> ReadAsync<T>(HttpResponseMessage response)
		{
			// A non-success status throws HttpRequestException here, so callers get an exception,
			// never a body deserialized from an error reply.
			response.EnsureSuccessStatusCode();

			return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
		}
	}
}
