/*
 * Wraps the app's REST endpoints for accounts, the user's movies and the user's people, and stores
 * the login session in device settings. Each remote method builds a fresh RestParameters and
 * awaits a GET or POST on a named endpoint, which returns the deserialized result type. Callers
 * pass the session token into each remote call; those methods never read it from settings.
 * UpdatePreferences writes the session after a login or registration returns a User,
 * IsAuthenticated reads its flag, and Logout deletes the same five keys.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using MyMoviesCollectionMobile.Core.Entities;
using Plugin.Settings.Abstractions;
using Plugin.Settings;
using EShyMedia.ClientApi.SimpleRestClient;
using System.Globalization;

namespace MyMoviesCollectionMobile.Core.Services
{
	public class UserService : IUserService
	{
		private readonly IRestService _restService;
		/// <summary>
		/// Taken from the CrossSettings singleton rather than injected, so every instance shares
		/// the same settings store.
		/// </summary>
		private readonly ISettings _settings;

		public UserService(IRestService restService)
		{
			_restService = restService;
			_settings = CrossSettings.Current;
		}

		public async Task<User> Register(string name, string email, string password, string facebookId)
		{
			var restParameters = new RestParameters();

			restParameters.AddParameter("name", name);
			restParameters.AddParameter("email", email);
			restParameters.AddParameter("password", password);

			// Facebook id is sent only when it has non-whitespace text, so a form registration
			// omits the parameter entirely.
			if (!string.IsNullOrWhiteSpace(facebookId))
				restParameters.AddParameter("facebookId", facebookId);

			return await _restService.MakePostRequestAsync<User>("register", restParameters);
		}

		public async Task<User> LoginByForm(string email, string password)
		{
			var restParameters = new RestParameters();

			restParameters.AddParameter("email", email);
			restParameters.AddParameter("password", password);

			return await _restService.MakePostRequestAsync<User>("login-by-form", restParameters);
		}

		public async Task<User> LoginByFacebook(string name, string email, string facebookId)
		{
			var restParameters = new RestParameters();

			restParameters.AddParameter("name", name);
			restParameters.AddParameter("email", email);
			restParameters.AddParameter("facebookId", facebookId);

			return await _restService.MakePostRequestAsync<User>("login-by-facebook", restParameters);
		}

		/// <summary>
		/// Fetches the account behind a token, so a stored token can be checked or its user
		/// restored.
		/// </summary>
		public async Task<User> FindByToken(string token)
		{
			var restParameters = new RestParameters();

			restParameters.AddParameter("token", token);

			return await _restService.MakeGetRequestAsync<User>("user-details", restParameters);
		}

		public async Task<List<MyMovie>> ListUserMovies(string token)
		{
			var restParameters = new RestParameters();

			restParameters.AddParameter("token", token);

			return await _restService.MakeGetRequestAsync<List<MyMovie>>("list-user-movies", restParameters);
		}

		public async Task<MyMovie> FindUserMovie(string token, int tmdbId)
		{
			var restParameters = new RestParameters();

			restParameters.AddParameter("token", token);
			restParameters.AddParameter("tmdbId", tmdbId);

			return await _restService.MakeGetRequestAsync<MyMovie>("user-movie-details", restParameters);
		}

		/// <summary>
		/// Sends the full TMDb display data along with the id, so the server can store the movie
		/// without looking it up. The int result is returned as the server gives it.
		/// </summary>
		public async Task<int> ToggleUserMovie(
			string token, int tmdbId, 
			string title, string originalTitle, 
			string backdropPath, string posterPath, double voteAverage)
		{
			var restParameters = new RestParameters();

			restParameters.AddParameter("token", token);
			restParameters.AddParameter("tmdbId", tmdbId);
			restParameters.AddParameter("title", title);
			restParameters.AddParameter("originalTitle", originalTitle);
			restParameters.AddParameter("backdropPath", backdropPath);
			restParameters.AddParameter("posterPath", posterPath);
			// Always uses pt-BR, so the value is sent with one decimal and a comma whatever the
			// device culture. For example, 6.8 is sent as "6,8".
			restParameters.AddParameter("voteAverage", string.Format(new CultureInfo("pt-BR"), "{0:0.0}", voteAverage));

			return await _restService.MakePostRequestAsync<int>("toggle-user-movie", restParameters);
		}

		public async Task<bool> EditUserMovieRating(string token, int tmdbId, decimal rating, bool isFavorite, int watchedTimes)
		{
			var restParameters = new RestParameters();

			restParameters.AddParameter("token", token);
			restParameters.AddParameter("tmdbId", tmdbId);
			// Uses the same fixed pt-BR format as voteAverage. For example, 3.5m is sent as "3,5".
			restParameters.AddParameter("rating", string.Format(new CultureInfo("pt-BR"), "{0:0.0}", rating));
			restParameters.AddParameter("isFavorite", isFavorite);
			restParameters.AddParameter("watchedTimes", watchedTimes);

			return await _restService.MakePostRequestAsync<bool>("edit-user-movie-rating", restParameters);
		}

		/// <summary>
		/// Sends every storage and quality flag on each call, so the request carries the movie's
		/// full state rather than only the changed fields.
		/// </summary>
		public async Task<bool> EditUserMovieStorage(string token, int tmdbId, bool hasDvdStorage, bool hasBluRayStorage, bool hasDigitalCopyStorage, bool hasSdQuality, bool hasHdQuality, bool hasFullHdQuality, bool hasUltraHdQuality)
		{
			var restParameters = new RestParameters();

			restParameters.AddParameter("token", token);
			restParameters.AddParameter("tmdbId", tmdbId);
			restParameters.AddParameter("hasDvdStorage", hasDvdStorage);
			restParameters.AddParameter("hasBluRayStorage", hasBluRayStorage);
			restParameters.AddParameter("hasDigitalCopyStorage", hasDigitalCopyStorage);
			restParameters.AddParameter("hasSdQuality", hasSdQuality);
			restParameters.AddParameter("hasHdQuality", hasHdQuality);
			restParameters.AddParameter("hasFullHdQuality", hasFullHdQuality);
			restParameters.AddParameter("hasUltraHdQuality", hasUltraHdQuality);

			return await _restService.MakePostRequestAsync<bool>("edit-user-movie-storage", restParameters);
		}

		public async Task<bool> EditUserMovieObservations(string token, int tmdbId, string observations)
		{
			var restParameters = new RestParameters();

			restParameters.AddParameter("token", token);
			restParameters.AddParameter("tmdbId", tmdbId);
			restParameters.AddParameter("observations", observations);

			return await _restService.MakePostRequestAsync<bool>("edit-user-movie-observations", restParameters);
		}

		public async Task<List<MyPerson>> ListUserMoviesPeople(string token)
		{
			var restParameters = new RestParameters();

			restParameters.AddParameter("token", token);

			return await _restService.MakeGetRequestAsync<List<MyPerson>>("list-user-movies-people", restParameters);
		}

		/// <summary>
		/// Works like ToggleUserMovie, but for a person. It sends name and profile path, and the
		/// server's int result is passed through.
		/// </summary>
		public async Task<int> ToggleUserMoviesPerson(string token, int tmdbId, string name, string profilePath)
		{
			var restParameters = new RestParameters();

			restParameters.AddParameter("token", token);
			restParameters.AddParameter("tmdbId", tmdbId);
			restParameters.AddParameter("name", name);
			restParameters.AddParameter("profilePath", profilePath);

			return await _restService.MakePostRequestAsync<int>("toggle-user-movies-person", restParameters);
		}

		public async Task<bool> EditUserMoviesPersonObservations(string token, int tmdbId, string observations)
		{
			var restParameters = new RestParameters();

			restParameters.AddParameter("token", token);
			restParameters.AddParameter("tmdbId", tmdbId);
			restParameters.AddParameter("observations", observations);

			return await _restService.MakePostRequestAsync<bool>("edit-user-movies-person-observations", restParameters);
		}

		/// <summary>
		/// Expects the User returned by a successful login or registration. These five keys must
		/// match the ones Logout removes.
		/// </summary>
		public void UpdatePreferences(User user)
		{
			_settings.AddOrUpdateValue("IsLogged", true);
			_settings.AddOrUpdateValue("Name", user.Name);
			_settings.AddOrUpdateValue("Email", user.Email);
			_settings.AddOrUpdateValue("Token", user.Token);
			_settings.AddOrUpdateValue("FacebookId", user.FacebookId);
		}

		/// <summary>
		/// When the key is missing, for example after Logout or on first run, this returns
		/// SettingsKeys.IsLoggedDefault.
		/// </summary>
		public bool IsAuthenticated()
		{
			return _settings.GetValueOrDefault("IsLogged", SettingsKeys.IsLoggedDefault);
		}

		/// <summary>
		/// Removes exactly the keys UpdatePreferences writes. Any key added there must also be
		/// removed here, or it outlives the session.
		/// </summary>
		public void Logout()
		{
			_settings.Remove("IsLogged");
			_settings.Remove("Name");
			_settings.Remove("Email");
			_settings.Remove("Token");
			_settings.Remove("FacebookId");
		}

	}
}
