/*
 * Manages the account and the user's movie and people collections through the API. Every
 * collection call takes the session token. UpdatePreferences, IsAuthenticated and Logout are
 * synchronous and handle local state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MyMoviesCollectionMobile.Core.Entities;

namespace MyMoviesCollectionMobile.Core.Services
{
    public interface IUserService
    {
        Task<User> Register(string name, string email, string password, string facebookId);

        Task<User> LoginByForm(string email, string password);

        Task<User> LoginByFacebook(string name, string email, string facebookId);

        Task<User> FindByToken(string token);

        Task<List<MyMovie>> ListUserMovies(string token);

        Task<MyMovie> FindUserMovie(string token, int tmdbId);

        /// <summary>
        /// Adds or removes a movie in one call and returns an int result. The title, paths and vote
        /// average are sent along so the server can store them.
        /// </summary>
        Task<int> ToggleUserMovie(string token, int tmdbId, string title, string originalTitle, string backdropPath, string posterPath, double voteAverage);

        Task<bool> EditUserMovieRating(string token, int tmdbId, decimal rating, bool isFavorite, int watchedTimes);

        /// <summary>
        /// Sends every storage and quality flag on each call, not only the changed ones.
        /// </summary>
        Task<bool> EditUserMovieStorage(string token, int tmdbId, bool hasDvdStorage, bool hasBluRayStorage,
                                                      bool hasDigitalCopyStorage, bool hasSdQuality, bool hasHdQuality,
                                                      bool hasFullHdQuality, bool hasUltraHdQuality);

        Task<bool> EditUserMovieObservations(string token, int tmdbId, string observations);

        Task<List<MyPerson>> ListUserMoviesPeople(string token);

        /// <summary>
        /// Same toggle pattern as for movies, for a person.
        /// </summary>
        Task<int> ToggleUserMoviesPerson(string token, int tmdbId, string name, string profilePath);

        Task<bool> EditUserMoviesPersonObservations(string token, int tmdbId, string observations);

        /// <summary>
        /// Takes the User returned by login or register.
        /// </summary>
        void UpdatePreferences(User user);

        /// <summary>
        /// Returns the signed-in state synchronously, without calling the API.
        /// </summary>
        bool IsAuthenticated();

        void Logout();
    }
}
